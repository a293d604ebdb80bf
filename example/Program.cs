// The player: the host's part. Loads scene 0 through the engine stand-in, runs frames in real time
// (~30 fps) and turns commands read from standard input into the engine's input:
//   click NAME | type NAME TEXT | toggle NAME on|off | select NAME N | tap NAME | drag NAME NAME
//   key escape|space | pause | resume | wait SECONDS | screen | state | quit
// NAME is an active object's name, or a path ending in it ("Parent/Child"); quote it if it has spaces.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

static class Program
{
    const float FrameTime = 1f / 30f;
    /// <summary>
    /// Filled only by the reader thread started in Main and drained only by Main's loop, so the
    /// queue has to be safe across those two threads.
    /// </summary>
    static readonly ConcurrentQueue<string> commands = new ConcurrentQueue<string>();
    /// <summary>
    /// Set by the reader thread once standard input closes; volatile so the loop sees the write.
    /// Main stops only when this is set and the queue is empty, so lines read before the close
    /// still run.
    /// </summary>
    static volatile bool inputEnded;
    static readonly Stopwatch clock = Stopwatch.StartNew();
    /// <summary>
    /// Clock time in seconds at the start of the last frame; NextFrame takes the frame delta from
    /// it.
    /// </summary>
    static double lastFrame;

    static int Main(string[] args)
    {
        PlayerPrefs.FilePath = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("GAME_PREFS") ?? "game.prefs";
        EngineDriver.Output = Console.WriteLine;
        // ReadLine blocks, so it runs on its own thread and frames keep going between commands; as
        // a background thread it does not keep the process alive after Main returns.
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) commands.Enqueue(line);
            inputEnded = true;
        }) { IsBackground = true }.Start();

        GameStart.Register();
        SceneManager.LoadScene(0);
        // Starting from now keeps scene loading out of the first frame's delta.
        lastFrame = clock.Elapsed.TotalSeconds;
        double waitUntil = 0;
        while (!EngineDriver.QuitRequested)
        {
            // While a wait is running, frames go on but no command is taken. For example, "wait 2"
            // read at 10 s sets waitUntil to 12 s, and the next line runs at the first pass from
            // 12 s on.
            if (clock.Elapsed.TotalSeconds >= waitUntil)
            {
                if (commands.TryDequeue(out string line))
                {
                    var words = Split(line);
                    // A blank line goes straight back to the loop test without running a frame.
                    if (words.Count == 0) continue;
                    if (words[0] == "quit") break;
                    // The invariant culture makes "0.5" parse the same on every machine locale.
                    if (words[0] == "wait") waitUntil = clock.Elapsed.TotalSeconds + double.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture);
                    else
                    {
                        // Exceptions from a command, such as no matching object from Find or a
                        // missing word, are printed and the loop goes on.
                        try { Run(words, line); }
                        catch (Exception e) { Console.WriteLine("error: " + line + ": " + e.Message); }
                    }
                }
                else if (inputEnded && commands.IsEmpty) break;
            }
            // A frame follows each pass, so at most one command runs per frame.
            NextFrame();
        }
        return 0;
    }

    // Runs one frame with the real time since the last one, then sleeps to hold ~30 fps.
    static void NextFrame()
    {
        double now = clock.Elapsed.TotalSeconds;
        // The delta is held at 1 ms or more, so the engine never gets a zero or negative time
        // step.
        EngineDriver.Frame((float)Math.Max(now - lastFrame, 0.001));
        lastFrame = now;
        // The sleep is measured from this frame's start, so the engine's own work time is taken
        // off. For example, if the frame took 10 ms, the sleep is (33.3 − 10) ms, truncated to 23
        // ms. A frame longer than FrameTime gets no sleep.
        int sleep = (int)((lastFrame + FrameTime - clock.Elapsed.TotalSeconds) * 1000);
        if (sleep > 0) Thread.Sleep(sleep);
    }

    /// <summary>
    /// w[0] is the verb and w[1], w[2] its arguments. A missing argument throws, and Main reports
    /// it.
    /// </summary>
    static void Run(List<string> w, string line)
    {
        switch (w[0])
        {
            case "click":
                var button = Find(w[1]).GetComponent<Button>();
                // A button that is not interactable is not invoked, the same as a player finds it.
                if (button.interactable) button.onClick.Invoke();
                else Console.WriteLine(w[1] + " is off");
                break;
            case "type":
                var field = Find(w[1]).GetComponent<InputField>();
                // The words after the name are joined with single spaces, so "type f a   b" types
                // "a b"; quoting the text keeps its own spacing.
                string text = string.Join(" ", w.GetRange(2, w.Count - 2));
                field.text = text;
                // Assigning text does not end an edit, so the end-edit handlers are called here
                // with the same text.
                field.onEndEdit.Invoke(text);
                break;
            // Any word other than "on" turns the toggle off.
            case "toggle": Find(w[1]).GetComponent<Toggle>().isOn = w[2] == "on"; break;
            case "select": Find(w[1]).GetComponent<Dropdown>().value = int.Parse(w[2]); break;
            case "tap":
                // tap presses, runs one full frame, then releases at the same screen point, so the
                // engine sees down and up in separate frames.
                var p = ScreenPoint(Find(w[1]));
                EngineDriver.PointerDown(p);
                NextFrame();
                EngineDriver.PointerUp(p);
                break;
            case "drag": EngineDriver.Drag(ScreenPoint(Find(w[1])), ScreenPoint(Find(w[2]))); break;
            // Any key word other than "space" sends Escape.
            case "key": EngineDriver.KeyDown(w[1] == "space" ? KeyCode.Space : KeyCode.Escape); break;
            case "pause": EngineDriver.Pause(true); break;
            case "resume": EngineDriver.Pause(false); EngineDriver.Focus(true); break;
            case "state": Console.WriteLine(LocalDB.PlayerGameInfo); break;
            case "screen":
                // Only root transforms start a tree; Print walks their children.
                foreach (var t in UnityEngine.Object.FindObjectsOfType<Transform>())
                    if (t.parent == null) Print(t, 0);
                break;
            default: Console.WriteLine("unknown command: " + line); break;
        }
    }

    static Vector2 ScreenPoint(GameObject go)
    {
        Vector3 s = Camera.main.WorldToScreenPoint(go.transform.position);
        return new Vector2(s.x, s.y);
    }

    // The first active object with this name, or whose path ends in "A/B".
    static GameObject Find(string name)
    {
        // Matching runs from the last path part upward through parents. For "Panels/CarShopPanel",
        // an object named CarShopPanel whose parent is Panels brings i to −1 and is returned;
        // higher ancestors are not checked.
        var parts = name.Split('/');
        foreach (var t in UnityEngine.Object.FindObjectsOfType<Transform>())
        {
            Transform cur = t;
            int i = parts.Length - 1;
            while (i >= 0 && cur != null && cur.gameObject.name == parts[i]) { cur = cur.parent; i--; }
            if (i < 0) return t.gameObject;
        }
        throw new Exception("no active object " + name);
    }

    static void Print(Transform t, int depth)
    {
        var go = t.gameObject;
        // Each depth level indents two spaces.
        var s = new System.Text.StringBuilder(new string(' ', depth * 2) + go.name);
        var text = go.GetComponent<Text>();
        if (text != null) s.Append(" \"" + Flat(text.text) + "\"");
        var mesh = go.GetComponent<TextMesh>();
        if (mesh != null) s.Append(" \"" + Flat(mesh.text) + "\"");
        var input = go.GetComponent<InputField>();
        if (input != null) s.Append(" input:\"" + Flat(input.text) + "\"");
        var image = go.GetComponent<Image>();
        if (image != null && image.sprite != null) s.Append(" sprite:" + image.sprite.name);
        Color32 c = image != null ? image.color : Color.white;
        // Only a colour that is not fully white and opaque is printed. For example, red
        // (255,0,0,255) sums to 765, which is below 1020, and prints " color:ff0000ff". Objects
        // without an Image default to white and print none.
        if (c.r + c.g + c.b + c.a < 4 * 255) s.Append($" color:{c.r:x2}{c.g:x2}{c.b:x2}{c.a:x2}");
        var sr = go.GetComponent<SpriteRenderer>();
        if (sr != null && sr.sprite != null) s.Append(" sprite:" + sr.sprite.name);
        var toggle = go.GetComponent<Toggle>();
        if (toggle != null) s.Append(toggle.isOn ? " toggle:on" : " toggle:off");
        var slider = go.GetComponent<Slider>();
        if (slider != null) s.Append(" slider:" + slider.value.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture));
        var dropdown = go.GetComponent<Dropdown>();
        if (dropdown != null) s.Append(" dropdown:" + dropdown.value);
        var button = go.GetComponent<Button>();
        if (button != null) s.Append(button.interactable ? " [button]" : " [button off]");
        Console.WriteLine(s.ToString());
        // Only children that are active themselves are printed, so an inactive object hides its
        // whole subtree.
        for (int i = 0; i < t.childCount; i++)
            if (t.GetChild(i).gameObject.activeSelf) Print(t.GetChild(i), depth + 1);
    }

    /// <summary>
    /// Null becomes empty, CR is dropped and LF becomes " / ", so every object stays on one output
    /// line.
    /// </summary>
    static string Flat(string s) => (s ?? "").Replace("\r", "").Replace("\n", " / ");

    // Words split on spaces; "double quoted" words may hold spaces.
    static List<string> Split(string line)
    {
        var words = new List<string>();
        var cur = new System.Text.StringBuilder();
        // any marks that a word has begun, so a pair of quotes with nothing between them gives an
        // empty word, while runs of spaces give none.
        bool quoted = false, any = false;
        foreach (char c in line.Trim())
        {
            // The quote characters themselves are dropped; an unclosed quote runs to the end of
            // the line.
            if (c == '"') { quoted = !quoted; any = true; }
            else if (c == ' ' && !quoted) { if (any) words.Add(cur.ToString()); cur.Clear(); any = false; }
            else { cur.Append(c); any = true; }
        }
        if (any) words.Add(cur.ToString());
        return words;
    }
}
