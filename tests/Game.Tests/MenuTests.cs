/*
 * These tests drive the launcher and menu scenes frame by frame through the engine loop, while a
 * TestHost runs the web service that the client calls. Controls are clicked by label or texture
 * path, and text fields are addressed by their index. Start resets statics left over from earlier
 * tests, Menu signs in through a saved session, and Wait runs frames until a condition holds. The
 * checks read both the client's globals and the server's account records. The tests also edit
 * those records directly, and each test builds its own accounts on a new host.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using WebService;
using Xunit;

/// <summary>The account and the main menu (scenes 0 and 1) against the web service stand-in.</summary>
[Collection("Engine")]
public class MenuTests
{
    /// <summary>
    /// This is the dark close button that dismisses windows. The top bar's sign-out button uses the
    /// plain Close texture instead.
    /// </summary>
    const string Close = "GUI/Textures/Primitives/CloseDark";
    /// <summary>A TestHost on the launcher (or no scene), after resetting the statics that outlive a test.</summary>
    static TestHost Start(bool launcher = true)
    {
        // With loadScene false, the statics below are reset before any scene's code can read them.
        var host = new TestHost(loadScene: false);
        // Statics that outlive a test: "user data loaded once per run", the updater's answer.
        typeof(Core).GetProperty("isUserLoaded").SetValue(null, false);
        typeof(UpdaterCore).GetProperty("VersionInfo").SetValue(null, null);
        Global.User = new UserEntity();
        // The recorded external calls are cleared so that assertions on them see only this test's
        // calls.
        Application.ExternalCalls.Clear();
        // Start(false) loads no scene, for tests that reach the menu through Menu or load a scene
        // themselves.
        if (launcher) Engine.LoadSceneNow(App.LauncherScene);
        return host;
    }

    /// <summary>An account with a saved session; the menu scene signs in with it. The daily bonus window is closed.</summary>
    static Account Menu(TestHost host, string nick = "Builder", bool closeBonus = true)
    {
        var a = host.Server.CreateAccount(nick, "secret");
        // The saved session lets the menu scene sign in without the launcher form.
        Secure.SaveSession(a.ID, a.Token);
        Engine.LoadSceneNow(App.MenuScene);
        // The menu counts as usable only once isGameReady is set and the play button is drawn.
        Wait(() => Global.isGameReady && TestHost.Shows("Играть"));
        // The check that the bonus window is gone keeps later clicks from landing on it.
        if (closeBonus) { TestHost.Click(Close); Assert.False(TestHost.Shows("Ежедневный бонус")); }
        return a;
    }

    /// <summary>
    /// The callback only keeps the matching account and changes nothing. found stays null when no
    /// account matches.
    /// </summary>
    static Account Find(TestHost host, string idOrNick) { Account found = null; host.Server.EditAccount(idOrNick, a => found = a); return found; }

    /// <summary>A click at a point; the next frame takes the button's release (what UI.Click answers to).</summary>
    static void ClickAt(Vector2 p) { Input.ClickAt(p); Engine.Frame(); Engine.Frame(); }
    /// <summary>Clicks the last label with this text once its window has grown to its size.</summary>
    static void ClickLabel(string text) { Engine.Frames(40); Wait(() => GUI.Screen.Any(c => c.Text == text)); ClickAt(Control(text).Rect.center); }
    /// <summary>
    /// Enumerable.Last takes the final match in GUI.Screen and throws when there is none.
    /// </summary>
    static GUIControl Control(string text) => GUI.Screen.Last(c => c.Text == text);
    /// <summary>Runs frames until the condition holds; fails with the screen otherwise.</summary>
    static void Wait(Func<bool> condition) { if (!TestHost.Until(condition)) Assert.Fail(TestHost.Screen); }
    /// <summary>The next start of the program: the saved session, nothing in memory, the menu scene.</summary>
    static void NextStart()
    {
        // This clears what a new process would not hold in memory. The session is still saved, so
        // the menu scene signs in from it.
        Secure.ID = Secure.Token = "";
        Global.isGameReady = false;
        typeof(Core).GetProperty("isUserLoaded").SetValue(null, false);
        Engine.LoadSceneNow(App.MenuScene);
    }
    /// <summary>
    /// The 40 frames give a window that is opening time to reach its size. field is the text
    /// field's index on screen.
    /// </summary>
    static void Type(int field, string text) { Engine.Frames(40); TestHost.TypeInto(field, text); }
    /// <summary>
    /// Sixty backspaces first erase any current text of up to 60 characters, such as a suggested
    /// map title.
    /// </summary>
    static void Retype(int field, string text) => Type(field, new string('\b', 60) + text);

    // ---------------- jobs ----------------

    [Fact]
    public void SignUpFromTheLauncherFormOpensTheMenu()
    {
        using var host = Start();
        TestHost.Click("Регистрация");
        Type(0, "Builder");
        Type(1, "secret");
        Type(2, "secret");
        TestHost.Click("Создать");
        Wait(() => Helpers.CurrentScene == App.MenuScene && TestHost.Shows("Ежедневный бонус"));
        // Accounts made by the form get IDs starting with std_. The saved ID must match the
        // server's record for that nickname.
        Assert.StartsWith("std_", Secure.ID);
        Assert.Equal("Builder", Global.User.Nickname);
        Assert.Equal(Secure.ID, Find(host, "Builder").ID);
    }

    [Fact]
    public void SignInWithAWrongPasswordShowsItsMessageAndTheFormStaysUsable()
    {
        using var host = Start();
        host.Server.CreateAccount("Builder", "secret");
        TestHost.Click("Войти");
        Type(0, "Builder");
        Type(1, "wrong");
        TestHost.Click("Войти");
        Wait(() => TestHost.Shows("Неверный пароль или ник"));
        // After the error window is dismissed, only the password is retyped, so the nickname field
        // must have kept its text.
        TestHost.Click("Назад");
        Retype(1, "secret");
        TestHost.Click("Войти");
        Wait(() => Helpers.CurrentScene == App.MenuScene && TestHost.Shows("Играть"));
        Assert.Equal("Builder", Global.User.Nickname);
    }

    [Fact]
    public void ASavedSessionGoesStraightToTheMenuAndLogoutClearsIt()
    {
        // Start(false) means the launcher loads only below, after Menu has saved a session.
        using var host = Start(false);
        var a = Menu(host);
        // The next start: nothing in memory, the session in PlayerPrefs.
        Secure.ID = Secure.Token = "";
        Global.isGameReady = false;
        // With the in-memory ID empty but the session still saved, the launcher goes straight on
        // to the menu.
        Engine.LoadSceneNow(App.LauncherScene);
        Wait(() => Helpers.CurrentScene == App.MenuScene && TestHost.Shows("Играть"));
        Assert.Equal(a.ID, Secure.ID);

        // The plain Close button in the top bar signs out, after which the saved session reads
        // back as two empty strings.
        TestHost.Click("GUI/Textures/Primitives/Close");
        Wait(() => Helpers.CurrentScene == App.LauncherScene && TestHost.Shows("Регистрация"));
        string id = "", token = "";
        Secure.GetSession(ref id, ref token);
        Assert.Equal(("", ""), (id, token));
    }

    [Fact]
    public void TheMenuShowsTheAccountTheDailyBonusAndOpensEveryScreen()
    {
        using var host = Start(false);
        Menu(host, closeBonus: false);
        // The first sign-in grants the bonus. The top bar then shows the nickname, 500 + 20 = 520
        // coins and 10 emeralds.
        Assert.True(TestHost.Shows("Вы получили бонус: 20 монет!"));
        TestHost.Click(Close);
        Assert.Contains("Label: Builder", TestHost.Screen);
        Assert.Contains("Label: 520", TestHost.Screen); // 500 at sign-up and the bonus
        Assert.Contains("Label: 10", TestHost.Screen);
        // Each pair is a button, given by label or texture path, and a text that its screen shows
        // once it is open.
        foreach (var (button, title) in new[] { ("Играть", "Карты"), ("Магазин", "Доступные"), ("Топ карт", "Основной топ"),
            ("Топ игроков", "Кланы"), ("GUI/Textures/Primitives/Bug", "Отчёт о баге"), ("Инфо", "История версий"),
            ("Настройки", "Геймплей"), ("Банк", "Обмен валюты") })
        {
            TestHost.Click(button);
            Wait(() => TestHost.Shows(title));
        }
    }

    [Fact]
    public void ChangeTheNicknameColourAndPassword()
    {
        using var host = Start(false);
        var a = Menu(host);
        TestHost.Click("GUI/Textures/Primitives/Edit");
        Assert.True(TestHost.Shows("Ваш ник в игре"));
        Engine.Frames(60); // the window has grown to its size
        var field = GUI.Screen.Last(c => c.Kind == "TextField");
        // The colour swatches sit 25 pixels apart, below and to the right of the field's corner.
        // An offset of 2 * 25 + 10 across and 60 down lands on the third swatch, whose colour is
        // #f39c11.
        ClickAt(field.Rect.position + new Vector2(2 * 25 + 10, 60)); // the third swatch
        Retype(0, "Mason");
        TestHost.Click("СОХРАНИТЬ");
        Wait(() => !TestHost.Shows("Ваш ник в игре"));
        // The server's account record is checked here, not only the client's copy.
        Assert.Equal(("Mason", "#f39c11"), (a.Nickname, a.Color));
        Assert.Equal("Mason", Global.User.Nickname);

        TestHost.Click("GUI/Textures/Primitives/Lock");
        Type(0, "better");
        Type(1, "better");
        TestHost.Click("Сохранить");
        Wait(() => !TestHost.Shows("Смена пароля"));
        // A sign-in through the service with the new nickname and password returns a token, which
        // shows that both changes reached the server.
        Assert.Contains("Token", host.Call("account.signIn", null, "Login", "Mason", "Password", "better"));
    }

    [Fact]
    public void MyMapsCreateRenamePublishDescribeSelectAndDelete()
    {
        using var host = Start(false);
        Menu(host, "admin");
        TestHost.Click("Играть");
        TestHost.Click("Создать карту");
        Assert.StartsWith("Новая карта", GUI.Screen.Last(c => c.Kind == "TextField").Text);
        Retype(0, "Castle");
        TestHost.Click("Создать");
        // The create dialog has closed once no text field remains on screen.
        Wait(() => Global.Maps.Count == 1 && !GUI.Screen.Any(c => c.Kind == "TextField"));
        var map = Global.Maps.Single();

        TestHost.Click("GUI/Textures/Primitives/Params");
        TestHost.Click("Переименовать");
        Retype(0, "Fortress");
        TestHost.Click("Переименовать");
        Wait(() => map.Title == "Fortress" && TestHost.Shows("Опубликовать в топе"));
        TestHost.Click("Опубликовать в топе");
        Wait(() => TestHost.Shows("Убрать из топа"));
        TestHost.Click("GUI/Textures/Primitives/Official");
        // The Official control sets the map's Selection. The server later reports Selection 2 with
        // Published false, so the selection survives unpublishing.
        Wait(() => map.Selection == MapSelection.Official);
        TestHost.Click("Убрать из топа");
        Wait(() => TestHost.Shows("Опубликовать в топе"));
        Assert.Contains("\"Published\":false,", host.Call("maps.get", null, "MapID", map.ID.ToString()));
        Assert.Contains("\"Selection\":2,", host.Call("maps.get", null, "MapID", map.ID.ToString()));

        // The map's label opens its own view, which starts with no description.
        ClickLabel("Fortress"); // the map's own view
        Wait(() => TestHost.Shows("Нет описания"));
        TestHost.Click("GUI/Textures/Primitives/EditDark");
        Type(0, "A stone castle");
        TestHost.Click("GUI/Textures/Primitives/On");
        Wait(() => host.Call("maps.get", null, "MapID", map.ID.ToString()).Contains("\"Description\":\"A stone castle\""));
        // Closing the map view returns to the map list, where the same row still shows its Delete
        // button.
        TestHost.Click(Close); // back to my maps, the row still open
        TestHost.Click("Удалить");
        // Answering Нет leaves the map in place.
        TestHost.Click("Нет");
        Assert.Equal("Fortress", Global.Maps.Single().Title);
        TestHost.Click("Удалить");
        TestHost.Click("Да");
        Wait(() => Global.Maps.Count == 0 && TestHost.Shows("Создать карту"));
        // maps.get answers "0" for a map that no longer exists.
        Assert.Equal("0", host.Call("maps.get", null, "MapID", map.ID.ToString()));
    }

    [Fact]
    public void AProfilesMapMenuDeletesTheMapOfItsRow()
    {
        using var host = Start(false);
        var me = Menu(host);
        // The maps are created and published through the service behind the running menu, so
        // NextStart is needed for the client to list them.
        var ids = new[] { "Alpha", "Beta" }.Select(title => JsonUtility.FromJson<Map>(host.Call("maps.create", me, "Title", title, "Color", "")).ID.ToString()).ToList();
        foreach (var id in ids) host.Call("maps.publish", me, "MapID", id);
        NextStart(); // "Мои карты" (Global.Maps) holds both maps
        Wait(() => Global.isGameReady && Global.Maps.Count == 2 && TestHost.Shows("Играть"));
        ClickAt(GUI.Screen.First(c => c.Text == "Builder").Rect.center); // own profile: its maps
        Wait(() => TestHost.Shows("Beta"));
        Engine.Frames(40); // the window has grown to its size
        var row = Control("Beta").Rect;
        // Each row has its own Params button. The one whose centre is vertically nearest the Beta
        // row belongs to that row.
        ClickAt(GUI.Screen.Where(c => c.Text == UIResources.Params.Path).OrderBy(c => Math.Abs(c.Rect.center.y - row.center.y)).First().Rect.center);
        TestHost.Click("Удалить");
        TestHost.Click("Да");
        // The delete is checked on the server first, then in the client's own map list.
        Wait(() => host.Call("maps.get", null, "MapID", ids[1]) == "0");
        Assert.Contains("Alpha", host.Call("maps.get", null, "MapID", ids[0]));
        Wait(() => Global.Maps.Count == 1); // gone from "Мои карты" too
        Assert.Equal("Alpha", Global.Maps[0].Title);
    }

    /// <summary>Another player with a published map.</summary>
    static Account Author(TestHost host, string nick, string title)
    {
        var a = host.Server.CreateAccount(nick, "pw1234");
        // Author works only through the service, so its map is already published when the
        // signed-in player opens the top.
        var id = System.Text.Json.JsonDocument.Parse(host.Call("maps.create", a, "Title", title, "Color", "")).RootElement.GetProperty("ID").GetInt32().ToString();
        host.Call("maps.publish", a, "MapID", id);
        return a;
    }

    [Fact]
    public void TopMapsCategoriesSearchVoteAndAMapsView()
    {
        using var host = Start(false);
        Author(host, "Alice", "Lighthouse");
        Author(host, "Bob", "Harbour");
        Menu(host);
        TestHost.Click("Топ карт");
        Wait(() => TestHost.Shows("Lighthouse") && TestHost.Shows("Harbour"));
        TestHost.Click(Close);
        // Reopening the top must show the first page again, not whatever was left before it
        // closed.
        TestHost.Click("Топ карт"); // opened again: the first page again
        Wait(() => TestHost.Shows("Lighthouse") && TestHost.Shows("Harbour"));
        TestHost.Click("Неделя");
        Wait(() => TestHost.Shows("Lighthouse"));
        TestHost.Click("Поиск");
        // The lower-case query finds only the map by the author "Bob", so the search covers
        // authors' nicknames and ignores case.
        Type(0, "bob");
        var search = GUI.Screen.First(c => c.Kind == "TextField").Rect;
        // The search button has no label. It is reached at half a field height to the right of the
        // field's right edge, level with the field's centre.
        ClickAt(new Vector2(search.xMax + search.height / 2, search.center.y)); // the button beside the field
        Wait(() => TestHost.Shows("Harbour") && !TestHost.Shows("Lighthouse"));

        TestHost.Click("GUI/Textures/Primitives/Top"); // vote
        Wait(() => Global.VotedMaps.Count == 1);
        // A single vote is expected to raise the map's server rating to 1.
        Assert.Contains("\"Rating\":1", host.Call("maps.get", null, "MapID", Global.VotedMaps[0].ToString()));

        ClickLabel("Harbour");
        Wait(() => TestHost.Shows("Нет описания") && TestHost.Shows("Bob"));
    }

    [Fact]
    public void TopPlayersProfilesBioTopClansAndAClansView()
    {
        using var host = Start(false);
        var alice = host.Server.CreateAccount("Alice", "pw1234");
        // The clan is created for the other player before sign-in, so the short title MSN appears
        // on that player's profile.
        var clan = host.Call("clans.create", alice, "title", "Masons", "short_title", "MSN", "description", "", "color", "");
        Assert.Contains("Masons", clan);
        var me = Menu(host);
        host.Call("clans.create", me, "title", "Builders", "short_title", "BLD", "description", "", "color", "");

        TestHost.Click("Топ игроков");
        Wait(() => TestHost.Shows("Alice"));
        Engine.Frames(40);
        // On the line between two rows the pointer is over a cell of each: their tooltips go when it leaves.
        var time = Control("0 мс").Rect;
        // Unity's mouse coordinates count up from the bottom of the screen, so the cell's top edge
        // yMin becomes Screen.height - yMin.
        Input.mousePosition = new Vector3(time.center.x, Screen.height - time.yMin, 0);
        Engine.Frames(5);
        // "0 ч" is the tooltip text of the time cell.
        Assert.True(TestHost.Shows("0 ч"));
        Input.mousePosition = Vector3.zero;
        Engine.Frame();
        Assert.False(TestHost.Shows("0 ч"));
        ClickLabel("Alice");
        Wait(() => TestHost.Shows("Клан MSN"));
        TestHost.Click(Close);

        // First picks the top bar's copy of the nickname over any label further down the screen.
        ClickAt(GUI.Screen.First(c => c.Text == "Builder").Rect.center); // own nickname in the top bar
        Wait(() => TestHost.Shows("Статистика"));
        TestHost.Click("Информация");
        TestHost.Click("GUI/Textures/Primitives/EditDark");
        Type(0, "I build castles");
        TestHost.Click("GUI/Textures/Primitives/On");
        // The bio is checked on the server's account record.
        Wait(() => me.Bio == "I build castles");
        TestHost.Click(Close);

        TestHost.Click("Топ игроков");
        TestHost.Click("Кланы");
        Wait(() => TestHost.Shows("Masons") && TestHost.Shows("Builders"));
        ClickLabel("Builders [BLD]");
        Wait(() => TestHost.Shows("Члены"));
        TestHost.Click("Информация");
        TestHost.Click("GUI/Textures/Primitives/EditDark");
        Type(0, "Only builders");
        TestHost.Click("GUI/Textures/Primitives/On");
        // Builders is the second clan created, so it is fetched with clan_id 2.
        Wait(() => host.Call("clans.get", null, "clan_id", "2").Contains("Only builders"));
    }

    [Fact]
    public void TheStoreSellsForCoinsAndShowsOwnedItems()
    {
        using var host = Start(false);
        var a = Menu(host);
        TestHost.Click("Магазин");
        var item = Prototypes.StoreItems.First(i => i.ID == "roofs");
        ClickLabel(item.Title);
        Wait(() => TestHost.Shows("Навсегда"));
        TestHost.Click("Навсегда");
        // Coins fall from 520 to 370, so the permanent purchase of roofs costs 150 coins.
        Wait(() => a.Purchases.ContainsKey("roofs") && Global.User.Coins == 370);
        // The store marks owned items as bought.
        Wait(() => TestHost.Shows("Куплено ("));
        TestHost.Click(Close);
        Assert.Contains(GUI.Screen, c => c.Text == "GUI/Textures/Primitives/On");
    }

    [Fact]
    public void TheBankExchangesEmeraldsAndLeavesRealMoneyUnpaid()
    {
        using var host = Start(false);
        var a = Menu(host);
        TestHost.Click("Банк");
        TestHost.Click("Купить");
        // A real-money purchase only asks the page, through an external call, to show its order
        // box.
        Assert.Contains(Application.ExternalCalls, c => c.StartsWith("showOrderBox("));
        TestHost.Click("Обмен валюты");
        TestHost.Click("Обменять"); // the last row: 50 emeralds, more than there are
        Wait(() => !Web.IsBusy);
        // The refused exchange leaves the balances at 10 emeralds and 520 coins.
        Assert.Equal((10, 520), (Global.User.Emeralds, Global.User.Coins));
        // The first Обменять button is the one-emerald row. It takes emeralds from 10 to 9 and
        // coins from 520 to 530, so one emerald buys 10 coins.
        ClickAt(GUI.Screen.First(c => c.Text == "Обменять").Rect.center); // 1 emerald
        Wait(() => Global.User.Emeralds == 9 && Global.User.Coins == 530);
        Assert.Equal((9, 530), (a.Emeralds, a.Coins));

        Application.platform = RuntimePlatform.LinuxEditor; // the premium offer shows on VK and in the editor
        // Reloading the menu makes the new platform take effect.
        Engine.LoadSceneNow(App.MenuScene);
        TestHost.Click("Премиум");
        TestHost.Click("Оформить");
        Assert.Contains(Application.ExternalCalls, c => c.StartsWith("showSubscriptionBox(create, premium_"));
        NextStart();
        Wait(() => Global.isGameReady && TestHost.Shows("Играть"));
        // After a new sign-in no subscription is active and the balances are unchanged, so opening
        // the subscription box charged nothing.
        Assert.Empty(Global.ActiveSubscriptions);
        Assert.Equal((9, 530), (a.Emeralds, a.Coins));
    }

    [Fact]
    public void SettingsAreSavedAndComeBackWithTheNextAccountGet()
    {
        using var host = Start(false);
        var a = Menu(host);
        // Each pair is a gameplay option label and the DestroyType value that option sets.
        foreach (var (choice, type) in new[] { ("Один клик", 2), ("Быстро", 1) })
        {
            TestHost.Click("Настройки");
            TestHost.Click("Геймплей");
            TestHost.Click(choice);
            Assert.Equal(type, Settings.DestroyType);
            // Closing the window saves the settings into the account's GameData on the server.
            // Comparing against the earlier value waits for that write.
            var saved = a.GameData;
            TestHost.Click(Close);
            Wait(() => a.GameData != saved);

            // DestroyType is reset locally, so only the server's saved copy can bring the chosen
            // value back after NextStart.
            Settings.DestroyType = 0;
            NextStart();
            Wait(() => Global.isGameReady && Settings.DestroyType == type);
        }
    }

    [Fact]
    public void InfoShowsControlsChangeLogAndCreditsAndABugReportIsSent()
    {
        using var host = Start(false);
        Menu(host);
        TestHost.Click("Инфо");
        Wait(() => TestHost.Shows("Инвентарь")); // the controls
        TestHost.Click("История версий");
        Wait(() => TestHost.Shows("v 1.0.0 / Сборка без движка"));
        TestHost.Click("О приложении");
        Wait(() => TestHost.Shows("Версия сервера"));
        TestHost.Click(Close);

        TestHost.Click("GUI/Textures/Primitives/Bug");
        Type(0, "Blocks vanish");
        Type(1, "After saving a map the roof blocks are gone.");
        TestHost.Click("ОТПРАВИТЬ");
        // The report counts as sent once the server holds one and the report window has closed.
        Wait(() => host.Server.BugReports.Count == 1 && !TestHost.Shows("Отчёт о баге"));
        Assert.Contains("Blocks vanish", host.Server.BugReports[0].Message);
    }

    [Fact]
    public void TheUpdaterOnTheWindowsPlayerDownloadsTheNewerVersion()
    {
        using var host = Start(false);
        // The platform is set before Menu, so the menu scene already sees a Windows player when it
        // loads.
        Application.platform = RuntimePlatform.WindowsPlayer;
        Menu(host);
        Wait(() => TestHost.Shows("Обновление"));
        // The server offers version 1.0.1.
        Assert.Contains("(1.0.1)", TestHost.Screen);
        TestHost.Click("Обновить");
        // The installer is saved, named after its version, in a Downloads folder inside the parent
        // of Application.dataPath.
        var file = Path.Combine(Path.GetDirectoryName(Application.dataPath), "Downloads", "setup-1.0.1.exe");
        Wait(() => File.Exists(file));
        Assert.Contains("1.0.1", File.ReadAllText(file));
    }

    [Fact]
    public void ASaleDayShowsItsWindowAndTheHardwareReportIsSentOnce()
    {
        using var host = Start(false);
        // Adding today's date, in the yyyy-MM-dd form the catalogue holds, makes today a sale day.
        host.Server.Catalogue.SaleDates.Add(DateTimeOffset.Now.ToString("yyyy-MM-dd"));
        var a = Menu(host);
        Wait(() => TestHost.Shows("Sale Day"));
        // The hardware report arrives as a non-empty Hardware value on the server account.
        Wait(() => a.Hardware != "");
        TestHost.Click(UIResources.SaleDayBanner.Path); // leads to the store and stays hidden
        Wait(() => TestHost.Shows("Магазин") && !TestHost.Shows("Sale Day"));
        a.Hardware = "";
        Global.isGameReady = false;
        Secure.ID = Secure.Token = ""; // signs in again from the saved session, the same run
        Engine.LoadSceneNow(App.MenuScene);
        // The sale window shows again on the second sign-in, so the banner click hid it only for
        // that menu load.
        Wait(() => Global.isGameReady && TestHost.Shows("Sale Day"));
        Engine.Frames(50);
        // After 50 more frames Hardware is still empty, so a second sign-in in the same run sends
        // no report.
        Assert.Equal("", a.Hardware);
        TestHost.Click(Close);
        Wait(() => !TestHost.Shows("Sale Day"));
    }

    // ---------------- rules and error paths ----------------

    [Fact]
    public void TheSignUpFormSendsNoEmptyFieldAndAnswersAnInvalidOrTakenNickname()
    {
        using var host = Start();
        host.Server.CreateAccount("Taken", "pw1234");
        TestHost.Click("Регистрация");
        TestHost.Click("Создать");
        // Create was pressed with every field empty. Only the nickname prompt is expected, and
        // nothing is sent.
        Engine.Frames(20);
        Assert.True(TestHost.Shows("Придумайте ник"));
        Type(1, "secret");
        Assert.False(Control("Создать").Enabled); // the passwords differ
        Type(2, "secret");
        // "ab" is shorter than the 3-40 range. "taken" differs from the existing "Taken" only in
        // case, and the form still refuses it as taken.
        foreach (var (nick, answer) in new[] { ("ab", "Ник должен быть в пределах 3-40 символов"), ("taken", "Этот ник уже занят") })
        {
            Retype(0, nick);
            TestHost.Click("Создать");
            Wait(() => TestHost.Shows(answer));
            TestHost.Click("Назад");
        }
        Assert.True(TestHost.Shows("Придумайте ник"));
        // Neither attempt created an account or saved a session.
        Assert.Null(Find(host, "ab"));
        Assert.Equal("", Secure.ID);
    }

    [Fact]
    public void SignInShowsATransportErrorAndSignsInAgainOnceTheServiceAnswers()
    {
        using var host = Start();
        host.Server.CreateAccount("Builder", "secret");
        TestHost.Click("Войти");
        Type(0, "Builder");
        Type(1, "secret");
        // With the server stopped, sign-in fails in transport rather than getting a wrong-password
        // answer.
        host.Server.Stop();
        TestHost.Click("Войти");
        Wait(() => TestHost.Shows("Ошибка"));
        Assert.False(Global.isGameReady);
        // Restarting on the same port lets the unchanged client reach the server again.
        host.Server.Start(host.Server.Port);
        TestHost.Click("Назад");
        TestHost.Click("Войти");
        Wait(() => Helpers.CurrentScene == App.MenuScene && Global.User.Nickname == "Builder");
    }

    [Fact]
    public void AnInvalidNicknameIsWarnedAboutAndRenamingRefusesInvalidAndTakenNames()
    {
        using var host = Start(false);
        host.Server.CreateAccount("Taken", "pw1234");
        var a = host.Server.CreateAccount("Bad", "secret");
        // The nickname is changed directly on the server, bypassing the rules, so the client
        // receives one that fails its format check.
        host.Server.EditAccount(a.ID, x => x.Nickname = "Bad name!");
        Secure.SaveSession(a.ID, a.Token);
        Engine.LoadSceneNow(App.MenuScene);
        Wait(() => TestHost.Shows("Ежедневный бонус"));
        TestHost.Click(Close);
        // The warning appears once the bonus window is closed, and its OK opens the rename window.
        Wait(() => TestHost.Shows("Ваш ник имеет невереный формат"));
        TestHost.Click("OK");
        Wait(() => TestHost.Shows("Ваш ник в игре"));
        // "x" breaks the format rule, and "TAKEN" matches an existing nickname apart from case.
        // Both are refused, and the server keeps the old nickname.
        foreach (var (nick, answer) in new[] { ("x", "Ник должен состоять из букв"), ("TAKEN", "Этот ник уже кем-то занят") })
        {
            Retype(0, nick);
            TestHost.Click("СОХРАНИТЬ");
            Wait(() => TestHost.Shows(answer));
            TestHost.Click("OK");
        }
        Assert.Equal("Bad name!", a.Nickname);
        Assert.True(TestHost.Shows("Ваш ник в игре"));
    }

    [Fact]
    public void APurchaseIsRefusedWhenTheBalanceIsShort()
    {
        using var host = Start(false);
        var a = Menu(host);
        TestHost.Click("Магазин");
        var item = Prototypes.StoreItems.First(i => i.ID == "car5"); // 15 emeralds, 10 on the account
        TestHost.Click("Предметы");
        Wait(() => TestHost.Shows(item.Title));
        ClickLabel(item.Title);
        TestHost.Click("Навсегда");
        Wait(() => TestHost.Shows("У вас недостаточно валюты"));
        Assert.Empty(a.Purchases);
        // A refused purchase leaves both balances as they were.
        Assert.Equal((520, 10), (Global.User.Coins, Global.User.Emeralds));
        TestHost.Click("Отмена");
        Wait(() => TestHost.Shows("Обмен валюты")); // the alert leads to the bank
    }

    [Fact]
    public void TheSixthMapIsRefusedWithoutTheUnlimitedMapsItem()
    {
        using var host = Start(false);
        var a = host.Server.CreateAccount("Builder", "secret");
        for (int i = 1; i <= 5; i++) host.Call("maps.create", a, "Title", "Map " + i, "Color", "");
        // The first five creates fill the limit, and the service answers "0" to the sixth, so the
        // server enforces the cap itself.
        Assert.Equal("0", host.Call("maps.create", a, "Title", "Map 6", "Color", ""));
        Secure.SaveSession(a.ID, a.Token);
        Engine.LoadSceneNow(App.MenuScene);
        Wait(() => TestHost.Shows("Ежедневный бонус"));
        TestHost.Click(Close);
        TestHost.Click("Играть");
        TestHost.Click("Создать карту");
        // The client refuses as well and shows the limit of 5 before leading on to the store.
        Wait(() => TestHost.Shows("Превышен лимит на создание карт (5)"));
        TestHost.Click("OK");
        Wait(() => TestHost.Shows("Доступные")); // on to the store
    }
}
