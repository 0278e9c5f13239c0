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
        System.Console.WriteLine("Commands: click <text>, type <text>, key <KeyCode>, hold <KeyCode>, frames <n>, screen, quit");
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

    /// <summary>Every control with text, one a line; text fields are numbered ("Field 1") so they can be clicked when empty.</summary>
    public static string ScreenText()
    {
        var field = 0;
        return string.Join("\n", GUI.Screen.Where(c => IsField(c) || !string.IsNullOrWhiteSpace(c.Text))
            .Select(c => IsField(c) ? $"Field {++field} ({c.Kind}): {c.Text}" : $"{c.Kind}: {c.Text}"));
    }

    /// <summary>Clicks "Field n", else the last drawn control whose text or texture name is the given text (else contains it).</summary>
    public static bool Click(string text)
    {
        var number = System.Text.RegularExpressions.Regex.Match(text, @"^Field (\d+)$");
        if (number.Success)
        {
            var fields = GUI.Screen.Where(IsField).ToList();
            var n = int.Parse(number.Groups[1].Value, CultureInfo.InvariantCulture);
            if (n < 1 || n > fields.Count) return false;
            Input.ClickAt(fields[n - 1].Rect.center);
            return true;
        }
        var controls = GUI.Screen.Where(c => c.Enabled && c.Kind != "Label" && c.Kind != "Texture" && c.Kind != "Box").ToList();
        var hit = controls.LastOrDefault(c => string.Equals(c.Text, text, StringComparison.OrdinalIgnoreCase))
            ?? controls.LastOrDefault(c => c.Text.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0)
            ?? GUI.Screen.LastOrDefault(c => c.Text.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0);
        if (hit == null) return false;
        Input.ClickAt(hit.Rect.center);
        return true;
    }
}
