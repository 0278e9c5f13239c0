// The host's part: starts the service stand-in, registers the scenes, loads scene 0 (or the scene given
// as the first argument), runs frames, prints the screen's text when it changes and takes commands.
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Linq;
using System.Threading;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        Application.LogSink = (message, type) => { if (type != LogType.Log) System.Console.Error.WriteLine($"[{type}] {message}"); };
        var port = int.Parse(Global.BuildSettings.Domain.Split(':')[1], CultureInfo.InvariantCulture);
        using var service = new WebService.GameServer();
        service.Start(port);
        Scenes.Register();
        Engine.LoadSceneNow(args.Length > 0 ? int.Parse(args[0], CultureInfo.InvariantCulture) : App.LauncherScene);

        var lines = new BlockingCollection<string>();
        new Thread(() =>
        {
            string line;
            while ((line = System.Console.ReadLine()) != null) lines.Add(line);
            lines.CompleteAdding();
        }) { IsBackground = true }.Start();

        var shown = "";
        void Settle(int minFrames)
        {
            var still = 0;
            for (var i = 0; i < 600 && (i < minFrames || still < 15); i++)
            {
                Engine.Frame();
                Thread.Sleep(10);
                var text = Host.ScreenText();
                if (text == shown) { still++; continue; }
                still = 0;
                shown = text;
                System.Console.WriteLine("----- screen -----");
                System.Console.WriteLine(text);
            }
        }

        Settle(1);
        System.Console.WriteLine("Commands: click <text> [#n], type <text>, key <KeyCode>, hold <KeyCode>, axis <name> <value>, scroll <dy> [<text>], frames <n>, screen, quit");
        foreach (var line in lines.GetConsumingEnumerable())
        {
            var parts = line.Trim().Split(' ', 2);
            var arg = parts.Length > 1 ? parts[1] : "";
            switch (parts[0])
            {
                case "quit": return 0;
                case "screen": System.Console.WriteLine(Host.ScreenText()); continue;
                case "frames": Settle(int.Parse(arg, CultureInfo.InvariantCulture)); continue;
                case "click":
                    if (!Host.Click(arg)) { System.Console.WriteLine("no control: " + arg); continue; }
                    break;
                case "type": Input.Type(arg); break;
                case "axis":
                    var space = arg.LastIndexOf(' ');
                    Input.SetAxis(arg.Substring(0, Math.Max(0, space)), float.Parse(arg.Substring(space + 1), CultureInfo.InvariantCulture));
                    break;
                case "scroll":
                    var scroll = arg.Split(' ', 2);
                    if (scroll.Length > 1 && !Host.Point(scroll[1])) { System.Console.WriteLine("no control: " + scroll[1]); continue; }
                    Input.ScrollBy(float.Parse(scroll[0], CultureInfo.InvariantCulture));
                    break;
                case "key":
                case "hold":
                    if (!Enum.TryParse<KeyCode>(arg, true, out var key)) { System.Console.WriteLine("no key: " + arg); continue; }
                    if (parts[0] == "key") Input.Press(key); else Input.Hold(key, true);
                    break;
                case "": continue;
                default: System.Console.WriteLine("unknown command: " + parts[0]); continue;
            }
            Settle(2);
        }
        return 0;
    }
}

/// <summary>Reads the screen the last frame drew and clicks its controls.</summary>
public static class Host
{
    private static bool IsField(GUIControl c) => c.Kind == "TextField" || c.Kind == "PasswordField" || c.Kind == "TextArea";
    private static bool IsBlank(GUIControl c) => c.Kind.EndsWith("Button") && string.IsNullOrWhiteSpace(c.Text);

    /// <summary>Every control with text, one a line; text fields and buttons without text are numbered ("Field 1", "Button 1") so they can be clicked.</summary>
    public static string ScreenText()
    {
        int field = 0, button = 0;
        return string.Join("\n", GUI.Screen.Where(c => IsField(c) || IsBlank(c) || !string.IsNullOrWhiteSpace(c.Text))
            .Select(c => IsField(c) ? $"Field {++field} ({c.Kind}): {c.Text}" : IsBlank(c) ? $"Button {++button} ({c.Kind})" : $"{c.Kind}: {c.Text}"));
    }

    /// <summary>Clicks "Field n" or "Button n", else the last drawn control whose text or texture name is the given text (else contains it); "text #n" takes the n-th such control in drawing order.</summary>
    public static bool Click(string text)
    {
        var hit = Find(text);
        if (hit != null) Input.ClickAt(hit.Rect.center);
        return hit != null;
    }

    /// <summary>Moves the pointer over the control that Click would click.</summary>
    public static bool Point(string text)
    {
        var hit = Find(text);
        if (hit != null) Input.mousePosition = new Vector3(hit.Rect.center.x, Screen.height - hit.Rect.center.y, 0);
        return hit != null;
    }

    private static GUIControl Find(string text)
    {
        var number = System.Text.RegularExpressions.Regex.Match(text, @"^(Field|Button) (\d+)$");
        if (number.Success)
        {
            var numbered = GUI.Screen.Where(number.Groups[1].Value == "Field" ? IsField : IsBlank).ToList();
            var n = int.Parse(number.Groups[2].Value, CultureInfo.InvariantCulture);
            return n < 1 || n > numbered.Count ? null : numbered[n - 1];
        }
        var nth = System.Text.RegularExpressions.Regex.Match(text, @"^(.*) #(\d+)$");
        var same = Matches(text);
        if (same.Count > 0 || !nth.Success) return same.LastOrDefault();
        same = Matches(nth.Groups[1].Value);
        var index = int.Parse(nth.Groups[2].Value, CultureInfo.InvariantCulture);
        return index < 1 || index > same.Count ? null : same[index - 1];
    }

    /// <summary>The enabled controls whose text or texture name is the text, else those that contain it, else any drawn thing that is it, else contains it; in drawing order.</summary>
    private static System.Collections.Generic.List<GUIControl> Matches(string text)
    {
        var controls = GUI.Screen.Where(c => c.Enabled && c.Kind != "Label" && c.Kind != "Texture" && c.Kind != "Box").ToList();
        var same = controls.Where(c => string.Equals(c.Text, text, StringComparison.OrdinalIgnoreCase)).ToList();
        if (same.Count == 0) same = controls.Where(c => c.Text.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0).ToList();
        if (same.Count == 0) same = GUI.Screen.Where(c => string.Equals(c.Text, text, StringComparison.OrdinalIgnoreCase)).ToList();
        if (same.Count == 0) same = GUI.Screen.Where(c => c.Text.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0).ToList();
        return same;
    }
}
