/*
 * Checks launcher start-up and sign-in when the service is unreachable, page switching on the GUI
 * test bench, the debug console's log, collapse, scroll and pages, and the alert queue's buttons.
 * Each test builds and disposes its own TestHost. The console and alert tests register scene 9
 * holding only the component under test and load it directly.
 */
using System.Linq;
using Forge;
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void LauncherShowsVersionLoaderAndSignInForm()
    {
        using var host = new TestHost();
        // Two frames are needed before the launcher draws its version label.
        Engine.Frame();
        Engine.Frame();
        Assert.Contains("v " + Global.BuildSettings.Version, TestHost.Screen);
        // The resources are loaded once per process: queue more so the loader runs in this test too.
        for (var i = 0; i < 45; i++) new DynamicResource<Texture>("Tests/Texture" + i, null);
        // While loading, the loader shows the name of a queued resource.
        Assert.True(TestHost.Until(() => TestHost.Shows("Tests/Texture")));
        Assert.True(TestHost.Until(() => DynamicResourcesLoader.IsDone));
        // The sign-in form appears only after the loader is done.
        Assert.True(TestHost.Until(() => TestHost.Shows("Регистрация") && TestHost.Shows("Войти")));
    }

    [Fact]
    public void FailedAccountRequestShowsTheErrorWindowAndRestartAsksAgain()
    {
        using var host = new TestHost(loadScene: false);
        var account = host.Server.CreateAccount("Launcher", "secret1");
        // A saved session makes the launcher request the account at start-up.
        Secure.SaveSession(account.ID, account.Token);
        // The port is kept so the server can be restarted at the same address the launcher uses.
        var port = host.Server.Port;
        // Stopping the server before the launcher scene loads makes the account request fail.
        host.Server.Stop();
        Engine.LoadSceneNow(App.LauncherScene);

        Assert.True(TestHost.Until(() => TestHost.Shows("Ошибка получения данных")));
        Assert.False(Global.isGameReady);

        host.Server.Start(port);
        // "Перезапуск" repeats the request, which now succeeds with the saved session.
        TestHost.Click("Перезапуск");
        Assert.True(TestHost.Until(() => Global.isGameReady));
        Assert.Equal("Launcher", Global.User.Nickname);
    }

    [Fact]
    public void SignUpAndSocialSignInGoOnAfterTheServiceIsUnreachable()
    {
        using var host = new TestHost();
        // Stopping the server before sign-up makes the "Создать" request fail.
        host.Server.Stop();
        TestHost.Click("Регистрация");
        // The three fields are the nickname, the password and its confirmation.
        TestHost.TypeInto(0, "Builder");
        TestHost.TypeInto(1, "secret");
        TestHost.TypeInto(2, "secret");
        TestHost.Click("Создать");
        Assert.True(TestHost.Until(() => TestHost.Shows("Ошибка")));
        TestHost.Click("Назад");
        // "Назад" returns from the error to the sign-up form.
        Assert.True(TestHost.Shows("Придумайте ник"));

        // The social sign-in keeps asking once a second.
        var polls = 0;
        // Counts each log line for a session sign-in request, one line per poll.
        Application.LogCallback count = (message, stack, type) => { if (message == "Called API method: account.loginWithSession") polls++; };
        Application.logMessageReceived += count;
        try
        {
            TestHost.Click("Войти через ВКонтакте");
            // Three polls within the wait show that polling continues after the first request
            // fails.
            Assert.True(TestHost.Until(() => polls == 3, 300));
        }
        finally { Application.logMessageReceived -= count; }
    }
}

public class TestBenchTests
{
    [Fact]
    public void BottomButtonsSwitchPagesAndPageControlsAnswer()
    {
        using var host = new TestHost(App.TestScene);
        var bench = Object.FindObjectOfType<FGUITest>();
        Engine.Frame();
        Assert.Contains("Orange - ModernFill", TestHost.Screen);

        TestHost.Click("WindowWithMenuItems");
        // The bottom buttons set Section, and a menu item inside the window sets WSection.
        Assert.Equal(FGUITest.TestSection.WindowWithMenuItems, bench.Section);
        TestHost.Click("Wow! #2");
        Assert.Equal(FGUITest.WinSection.Wow2, bench.WSection);

        TestHost.Click("LegacyWindow");
        Assert.True(TestHost.Until(() => TestHost.Shows("Legacy Window")));
        TestHost.Click("Window");
        Assert.Equal(FGUITest.TestSection.Window, bench.Section);
        Assert.Contains("Test Window", TestHost.Screen);
        Assert.Contains("456", TestHost.Screen);

        TestHost.Click("Main");
        Assert.Equal(FGUITest.TestSection.Main, bench.Section);
    }
}

public class DebugConsoleTests
{
    /// <summary>
    /// Matches labels that contain the text, so log rows that carry a prefix still count.
    /// </summary>
    private static bool Listed(string text) => GUI.Screen.Any(c => c.Kind == "Label" && c.Text.Contains(text));

    /// <summary>A scene that holds the debug console alone, one frame run.</summary>
    private static TestHost Console()
    {
        var host = new TestHost(App.TestScene, loadScene: false);
        // Scene 9 holds only a DebugConsole, so no other component adds log rows or GUI.
        Engine.RegisterScene(9, () => new GameObject("DebugConsole").AddComponent<DebugConsole>());
        Engine.LoadSceneNow(9);
        // One frame lets the console start before the test logs anything.
        Engine.Frame();
        return host;
    }

    [Fact]
    public void F4OpensTheLogClearEmptiesItAndBackquoteClosesIt()
    {
        using var host = Console();
        Debug.Log("first line");
        Debug.LogWarning("a warning");
        TimeMachine.Start("nap");
        // Sleeps 30 ms between start and pause so the dumped time is above zero.
        System.Threading.Thread.Sleep(30);
        TimeMachine.Pause("nap");
        TimeMachine.Dump("nap");

        TestHost.Press(KeyCode.F4);
        Assert.True(TestHost.Until(() => Listed("first line") && Listed("a warning")));
        var nap = System.Text.RegularExpressions.Regex.Match(GUI.Screen.First(c => c.Text.Contains("nap:")).Text, @"(\d+) μs \| (\d+) ms");
        // The dumped milliseconds must equal the microseconds divided by 1000, rounded down. For
        // example, 30512 μs gives 30 ms.
        Assert.Equal(long.Parse(nap.Groups[2].Value), long.Parse(nap.Groups[1].Value) / 1000);

        TestHost.Click("Clear");
        Assert.False(Listed("first line"));

        TestHost.Press(KeyCode.BackQuote);
        Assert.False(TestHost.Shows("Console"));
    }

    [Fact]
    public void CollapseFoldsRepeatsAndAClickedRowShowsItsStackTrace()
    {
        using var host = Console();
        TestHost.Press(KeyCode.F4);
        // Clear removes rows from earlier start-up, so only the three lines below are counted.
        TestHost.Click("Clear");
        Debug.Log("again");
        Debug.Log("again");
        Debug.Log("other");
        Engine.Frame();
        // Before collapsing, each repeat is a separate row.
        Assert.Equal(2, GUI.Screen.Count(c => c.Kind == "Label" && c.Text.EndsWith("again")));

        TestHost.Click("Collapse");
        Assert.Equal(1, GUI.Screen.Count(c => c.Kind == "Label" && c.Text.EndsWith("again")));

        // Clicking a row selects it and shows that row's stack trace.
        TestHost.Click("other");
        Assert.True(Listed("Stack trace:"));

        TestHost.Click("Test Page");
        // A page that doesn't override Draw shows this message instead of content.
        Assert.True(Listed("Test Page: TestConsolePage.Draw(Window) is not overriden!"));
        TestHost.Click("Log");
        Assert.True(Listed("other"));
        TestHost.Press(KeyCode.F4);
    }

    [Fact]
    public void ANewLineScrollsTheLogToItsEndUnlessOlderLinesAreBeingRead()
    {
        using var host = Console();
        TestHost.Press(KeyCode.F4);
        TestHost.Click("Clear");
        for (var i = 1; i <= 100; i++) Debug.Log("line " + i);
        // Three frames let the log add the new rows and scroll to the end.
        Engine.Frames(3);
        Assert.True(Listed("line 100"));
        Debug.Log("line 101");
        Engine.Frames(3);
        Assert.True(Listed("line 101"));

        Input.mousePosition = new Vector3(Screen.width / 2, Screen.height / 2, 0);
        // With the mouse over the log, scrolling up by 1000 reaches the first lines.
        Input.ScrollBy(-1000); // up to the first lines
        Engine.Frame();
        Debug.Log("line 102");
        Engine.Frames(3);
        Assert.Contains(GUI.Screen, c => c.Kind == "Label" && c.Text.EndsWith("line 1"));
        // While older lines are being read, a new line doesn't pull the view down to it.
        Assert.False(Listed("line 102"));
        TestHost.Press(KeyCode.F4);
    }

    [Fact]
    public void TwoPagesOfOneTypeAreOneKeyInAHashSet()
    {
        // Two instances of the same page type count as one element in a HashSet.
        Assert.Single(new System.Collections.Generic.HashSet<DebugConsolePage> { new TestConsolePage(), new TestConsolePage() });
    }
}

public class AlertTests
{
    [Fact]
    public void QueuedAlertShowsItsButtonsAndEachRunsItsCallbackAndCloses()
    {
        using var host = new TestHost(App.TestScene, loadScene: false);
        AlertHost alerts = null;
        // Scene 9 holds only the alert host; alerts is captured when the scene is built.
        Engine.RegisterScene(9, () => alerts = new GameObject("Alerts").AddComponent<AlertHost>());
        Engine.LoadSceneNow(9);
        var ran = "";
        // Four alerts are queued, and only the first is drawn.
        alerts.Create(new AlertInfo("Заголовок", "Текст", AlertButtons.OK | AlertButtons.Quit, () => ran += "ok", null, () => ran += "quit"));
        alerts.Create(new AlertInfo("Удаление", "Точно?", AlertButtons.YesNo, () => ran += "no"));
        alerts.Create(new AlertInfo("Удаление", "Точно?", AlertButtons.YesNo, () => ran += "yes"));
        alerts.Create(new AlertInfo("Ошибка", "Ещё раз?", AlertButtons.Retry, () => ran += "retry"));
        Engine.Frame();
        Assert.Contains("Заголовок", TestHost.Screen);
        Assert.Contains("Текст", TestHost.Screen);

        TestHost.Click("Выйти");
        // "Выйти" runs only the quit callback and closes its alert, so the next alert, without an
        // OK button, is shown.
        Assert.Equal("quit", ran);
        Assert.Contains("Точно?", TestHost.Screen);
        Assert.DoesNotContain("OK", GUI.Screen.Select(c => c.Text));

        TestHost.Click("Нет"); // only closes
        // The YesNo alert's callback runs on "Да", which is why the second alert adds nothing and
        // the third adds "yes".
        TestHost.Click("Да");
        TestHost.Click("Повторить");
        Assert.Equal("quityesretry", ran);
        // Each button closes its alert, so the queue ends empty.
        Assert.Empty(alerts.Alerts);
    }
}
