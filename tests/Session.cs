// Test helpers: one game per test, started as the README starts it (the start's scenes, the frame driver),
// against the server stand-in run in-process on a free loopback port, with its own saved-data file.
using System;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class Session : IDisposable
{
    static GameServer.Server server;
    public static GameServer.Server Server => server ??= StartServer();
    public readonly string Prefs;

    static GameServer.Server StartServer()
    {
        var s = new GameServer.Server(0);
        s.Start();
        return s;
    }

    // A new player (a new saved-data file, so a new device), at the entry scene; or a returning one.
    public Session(string prefs = null, string serverUrl = null)
    {
        Prefs = prefs ?? Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N") + ".prefs");
        EngineDriver.Reset();
        PlayerPrefs.FilePath = Prefs;
        GameStart.ServerUrl = serverUrl ?? Server.Url;
        GameStart.Register();
        SceneManager.LoadScene(0);
        Frames(3);
    }

    public void Dispose() => EngineDriver.Reset();

    public void Frames(int n, float dt = 0.05f) { for (int i = 0; i < n; i++) EngineDriver.Frame(dt); }

    // Runs frames (game time dt each) until the condition holds; the server answers in real time.
    public void Until(Func<bool> done, float dt = 0.05f, int seconds = 15)
    {
        var end = DateTime.UtcNow.AddSeconds(seconds);
        while (!done())
        {
            Assert.True(DateTime.UtcNow < end, "timed out waiting for the game");
            EngineDriver.Frame(dt);
            Thread.Sleep(2);
        }
    }

    public string Scene => SceneManager.GetActiveScene().name;

    public static GameObject Find(string name) =>
        UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).FirstOrDefault(g => g.name == name);

    public static bool Active(string name) => Find(name) != null;

    public void Click(string name)
    {
        var g = Find(name);
        Assert.True(g != null, "no active " + name);
        g.GetComponent<Button>().onClick.Invoke();
        Frames(1);
    }

    public void Type(string name, string text)
    {
        var field = Find(name).GetComponent<InputField>();
        field.text = text;
        field.onEndEdit.Invoke(text);
    }

    public void Toggle(string name, bool on) => Find(name).GetComponent<UnityEngine.UI.Toggle>().isOn = on;

    public static Vector2 ScreenPoint(string name)
    {
        Vector3 s = Camera.main.WorldToScreenPoint(Find(name).transform.position);
        return new Vector2(s.x, s.y);
    }

    public void Tap(string name)
    {
        var p = ScreenPoint(name);
        EngineDriver.PointerDown(p);
        Frames(1);
        EngineDriver.PointerUp(p);
        Frames(1);
    }

    public void Drag(string from, string to) => EngineDriver.Drag(ScreenPoint(from), ScreenPoint(to));

    public static string TextOf(string name) => Find(name).GetComponent<Text>().text;

    // Signs a new player up through the entry scene and waits for main.
    public void SignUp(string nickname = "Tester")
    {
        Type("nicknameField", nickname);
        Toggle("termsToggle", true);
        Click("registerButton");
        Until(() => Scene == "main");
        Frames(5);
    }
}
