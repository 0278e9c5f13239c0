using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Photon.Pun;
using UnityEngine;
using WebService;

/// <summary>
/// Starts the program as the example does: a fresh engine, the scenes registered, the web service
/// stand-in in-process on a free loopback port, a fresh data folder; then runs frames and clicks.
/// </summary>
public sealed class TestHost : IDisposable
{
    public readonly GameServer Server = new GameServer();
    public readonly string DataFolder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

    public TestHost(int scene = App.LauncherScene, bool loadScene = true)
    {
        Engine.Reset();
        PhotonNetwork.Reset();
        // The reset ended any request's coroutine before it could clear the busy flag.
        typeof(Web).GetProperty("IsBusy").SetValue(null, false);
        Engine.ThrowErrors = true;
        Application.platform = RuntimePlatform.LinuxPlayer;
        Application.persistentDataPath = Path.Combine(DataFolder, "Persistent");
        Application.dataPath = Path.Combine(DataFolder, "Data");
        PlayerPrefs.Reload();
        Server.Start(0);
        Global.BuildSettings.Domain = "localhost:" + Server.Port;
        Global.isGameReady = Global.isGameError = false;
        Secure.ID = Secure.Token = "";
        Authorization.Enabled = false;
        Scenes.Register();
        WarmUp();
        if (loadScene) Engine.LoadSceneNow(scene);
    }

    private static bool _warm;

    /// <summary>
    /// The game loads its resources and composes its block atlas once per process, in statics that
    /// outlive a scene; a test that reset the engine halfway would leave them stuck. So the first
    /// host lets them finish, as the launcher does before the menu.
    /// </summary>
    public static void WarmUp()
    {
        if (_warm) return;
        Scenes.Register();
        Core.Start();
        if (!Engine.FramesUntil(() => Forge.DynamicResourcesLoader.IsDone && TexturePacker.Tiles != null, 100000))
            throw new Exception("the resources did not load");
        Authorization.Enabled = false;
        _warm = true;
    }

    public void Dispose()
    {
        Engine.ThrowErrors = false;
        Engine.Reset();
        Server.Stop();
        try { Directory.Delete(DataFolder, true); } catch (IOException) { }
    }

    /// <summary>Calls a method of the service as the game's form would, for the account (null: no session).</summary>
    public string Call(string method, Account account, params string[] fields)
    {
        var form = new Dictionary<string, string> { ["method"] = method, ["ID"] = account?.ID ?? "", ["Token"] = account?.Token ?? "" };
        for (var i = 0; i < fields.Length; i += 2) form[fields[i]] = fields[i + 1];
        return Server.Call(form);
    }

    /// <summary>Runs frames (with a short sleep, so replies of the service come in) until the condition holds.</summary>
    public static bool Until(Func<bool> condition, int frames = 1500) => Engine.FramesUntil(condition, frames, 2);

    public static string Screen => Host.ScreenText();

    public static bool Shows(string text) => GUI.Screen.Any(c => c.Text.Contains(text));

    /// <summary>Waits for a control with this text, clicks it and runs the frames of the button's press and release.</summary>
    public static void Click(string text)
    {
        // Waits until the control stands still, so a window's opening animation does not move it under the click.
        Rect? last = null;
        bool Still()
        {
            var rect = GUI.Screen.LastOrDefault(c => c.Text.Contains(text))?.Rect;
            var still = rect != null && rect == last;
            last = rect;
            return still;
        }
        // A request still under way would drop the one the click makes (the game allows one at a time).
        if (!Until(() => !Web.IsBusy && Still(), 600)) throw new Exception($"no control \"{text}\" on the screen:\n{Screen}");
        Host.Click(text);
        Engine.Frame();
        Engine.Frame();
    }

    /// <summary>Clicks the field drawn at the given index among the text fields, then types into it.</summary>
    public static void TypeInto(int fieldIndex, string text)
    {
        var field = GUI.Screen.Where(c => c.Kind == "TextField" || c.Kind == "PasswordField" || c.Kind == "TextArea").ElementAt(fieldIndex);
        Input.ClickAt(field.Rect.center);
        Engine.Frame();
        Input.Type(text);
        Engine.Frame();
    }

    public static void Press(KeyCode key)
    {
        Input.Press(key);
        Engine.Frame();
        Engine.Frame();
    }
}
