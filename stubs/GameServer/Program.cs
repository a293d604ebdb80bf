/*
 * Runs the stand-in for the game's server (Server.cs) on 127.0.0.1 until the process is killed.
 * Port: args[0], else the environment variable GAME_SERVER_PORT, else 5080.
 */
using System;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string port = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("GAME_SERVER_PORT");
            var server = new Server(string.IsNullOrEmpty(port) ? 5080 : int.Parse(port));
            server.Start();
            Console.WriteLine(server.Url);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
