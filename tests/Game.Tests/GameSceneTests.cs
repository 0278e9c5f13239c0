/*
 * Runs the game scene end to end against a TestHost: each test signs a fresh account in with the
 * test server, stores a map through the service calls, starts play as the menu does, and then acts
 * only through simulated keys, mouse buttons, axes and GUI clicks. The checks read world blocks,
 * the router's game state, what the screen shows and records on the server. The static accessors
 * read the live GameIO found on the Player object, so they only work once the scene is loaded.
 * Stand puts the player in a fixed pose whose view ray hits a known cell, and the block, object
 * and editor checks build on that cell. Each test disposes its host through using.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GeoEngine;
using Photon.Pun;
using UnityEngine;
using WebService;
using Xunit;

/// <summary>
/// Scene 2 (GameIO) as the example builds it, reached as the menu's play button reaches it:
/// a signed-in account, a map of the service, Global.MapID set and the scene loaded.
/// </summary>
[Collection("Engine")]
public class GameSceneTests
{
    /// <summary>
    /// This is looked up by name on each access, so it is null until the game scene has loaded. The
    /// three accessors below dereference it without a check, so they are only used after a wait on
    /// Game has passed.
    /// </summary>
    private static GameIO Game => GameObject.Find("Player")?.GetComponent<GameIO>();
    private static GameState State => Game.Router.State;
    private static World World => Game.World;
    private static Transform PlayerCamera => Game.Player.PlayerCamera.transform;

    /// <summary>A stored map: a small flat world of cubes, the sky at dawn in the rain, the player's place.</summary>
    private static string FlatMap(Action<KeySet> more = null)
    {
        // Builds the settings of a stored map: a cubic world 4 wide with landscape type 2, with
        // water, trees and caves off, and the player at (3.5, 60, 4.5). The caller's action may
        // add or overwrite keys before the set is serialised with '¡' as its separator.
        var k = new KeySet();
        k.SetInt("WorldSeed", 7);
        k.SetInt("WorldWidth", 4);
        k.SetInt("WorldLandscapeType", 2);
        k.SetBool("WorldCubicFlag", true);
        k.SetBool("GenerateWaterFlag", false);
        k.SetBool("GenerateTreesFlag", false);
        k.SetBool("GenerateCavesFlag", false);
        k.Set("WorldData", "");
        k.SetFloat("SkyTime", 0.3f);
        k.SetInt("SkyWeatherID", 1);
        k.SetFloat("PlayerX", 3.5f);
        k.SetFloat("PlayerY", 60f);
        k.SetFloat("PlayerZ", 4.5f);
        more?.Invoke(k);
        return k.ToString('¡');
    }

    private static Account SignIn(TestHost host, Action<Account> setup = null)
    {
        // Creates an account named Builder on the test server. The optional setup edits it on the
        // server side, for example to grant purchases, before the client gets its ID and token.
        // The method then waits for the menu scene, which the later steps start from.
        var acc = host.Server.CreateAccount("Builder", "secret1");
        if (setup != null) host.Server.EditAccount(acc.ID, setup);
        Secure.SetClientData(acc.ID, acc.Token);
        Assert.True(TestHost.Until(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex == App.MenuScene, 3000));
        return acc;
    }

    private static int CreateMap(TestHost host, Account a, string data)
    {
        // The map is always created first. With data null it stays unsaved, which is how the
        // new-map test reaches world setup. Otherwise the data is saved with its SHA-256 hash, and
        // the service must answer "1".
        var id = JsonUtility.FromJson<Map>(host.Call("maps.create", a, "Title", "Test map", "Color", "")).ID;
        if (data != null) Assert.Equal("1", host.Call("maps.save", a, "MapID", id.ToString(), "Data", data, "Hash", Secure.SHA256(data)));
        return id;
    }

    /// <summary>Signs in, stores the map and plays it as the menu's play button does (online: in a room of one's own); waits for play.</summary>
    private static (Account acc, int map) Play(TestHost host, string data = null, Action<Account> setup = null, bool online = false)
    {
        var acc = SignIn(host, setup);
        // Play always stores data, FlatMap by default, so the game goes straight to play instead
        // of world setup.
        var id = CreateMap(host, acc, data ?? FlatMap());
        if (online) Maps.PlayOnline(new Map { ID = id, Title = "Test map" });
        else Maps.PlayOffline(id);
        // Play counts as ready only once the GameIO exists, its state is Main, the world is
        // generated and no web call is pending. On failure, the message names the state reached or
        // says that no game was found.
        Assert.True(TestHost.Until(() => Game?.World != null && State == GameState.Main && World.IsGenerated && !Web.IsBusy, 3000), Game == null ? "no game" : State.ToString());
        // Training is switched off once play has started; the hints test sets it back on itself.
        Settings.Training = false;
        return (acc, id);
    }

    /// <summary>The top solid block of the column.</summary>
    private static int Ground(int x, int z)
    {
        // Scans down from the top of the world to the first block whose ID is not 0; an empty
        // column gives 0.
        var y = World.MAX_BLOCK_HEIGHT;
        while (y > 0 && World.GetBlock(x, y, z).ID == 0) y--;
        return y;
    }

    /// <summary>Stands the player on the column (0, 0) looking 45° down along +z: the ray meets the ground of (0, 1).</summary>
    private static int Stand()
    {
        // The feet are two cells above the ground block and the camera is pitched 45° down along
        // +z, so the target cell is (0, g + 1, 1), the air cell above the ground of (0, 1). The
        // two frames let the pose take effect before keys are pressed. The method returns g, the
        // height the tests add to.
        var g = Ground(0, 0);
        Game.transform.position = new Vector3(0.5f, g + 2, 0.5f);
        Game.transform.rotation = Quaternion.identity;
        PlayerCamera.localRotation = Quaternion.Euler(45, 0, 0);
        Engine.Frames(2);
        return g;
    }

    private static void Key(KeyCode key) => TestHost.Press(key);

    /// <summary>Clicks the n-th control whose text is exactly this (from the end when negative).</summary>
    private static void ClickNth(string text, int n)
    {
        // Controls match on their exact text, which for image controls is the texture path. A
        // negative n counts from the end, so -1 picks all[all.Count - 1], the last match.
        var all = GUI.Screen.Where(x => x.Text == text).ToList();
        var c = all[n < 0 ? all.Count + n : n];
        Input.ClickAt(c.Rect.center);
        Engine.Frame();
    }

    // ---- jobs ----

    [Fact]
    public void PlaysASavedMapRebuildingItsWorldAndPlacingThePlayer()
    {
        using var host = new TestHost();
        var (_, id) = Play(host);

        Assert.Equal(id, Global.CurrentMap.ID);
        Assert.Equal((4, 2), (World.Width, World.LandscapeType));
        // Block (3, 1, 4) lies in the column under the stored player position (3.5, 60, 4.5), so
        // it must be solid once the world is rebuilt.
        Assert.NotEqual(0, World.GetBlock(3, 1, 4).ID);
        Assert.Equal(new Vector2(3.5f, 4.5f), new Vector2(Game.transform.position.x, Game.transform.position.z));
        // One more frame lets the HUD draw before its sight and hint are looked for.
        Engine.Frame();
        Assert.True(TestHost.Shows("GUI/Textures/Primitives/Sight"));
        Assert.True(TestHost.Shows("M - меню"));
    }

    [Fact]
    public void NewMapIsSetUpGeneratedAndPlayed()
    {
        using var host = new TestHost();
        var acc = SignIn(host);
        // A map without stored data opens in world setup, not in play.
        Maps.PlayOffline(CreateMap(host, acc, null));
        Assert.True(TestHost.Until(() => Game != null && State == GameState.WorldSetup));

        TestHost.Click("GUI/WorldTypes/WorldType2");
        TestHost.Click("Кубы");
        TestHost.Click("64");
        // The two options share the same label, so the first and the second match are clicked; the
        // checks after creation show water and trees both off.
        ClickNth("Нет", 0);
        ClickNth("Нет", 1);
        // Eight backspaces clear seed field 0 before the new digits are typed.
        TestHost.TypeInto(0, new string('\b', 8) + "12345");
        TestHost.Click("Предпросмотр");
        // The preview commits the typed seed. The second seed is typed without a preview, and the
        // final check on Generator.Seed shows that it is still the one used.
        Assert.Equal(12345, Game.WorldSetupMenu.Seed);
        Assert.True(TestHost.Until(() => !TestHost.Shows("GUI/Textures/Primitives/Thumbnail")));
        TestHost.TypeInto(0, new string('\b', 8) + "54321"); // typed, and no preview
        TestHost.Click("СОЗДАТЬ");

        // The short bound checks that creation passes through Generation right away, before the
        // long wait for Main.
        Assert.True(TestHost.Until(() => State == GameState.Generation, 50));
        Assert.True(TestHost.Until(() => State == GameState.Main, 3000));
        Assert.Equal((2, 4, true), (World.LandscapeType, World.Width, World.IsCubicLandscape));
        Assert.False(World.GenerateWater || World.GenerateTrees);
        Assert.Equal(54321, GeoEngine.Generator.Seed);
    }

    [Fact]
    public void MouseRayBreaksPlacesRotatesAndPicksBlocks()
    {
        using var host = new TestHost();
        Play(host);
        var g = Stand();

        // The chosen shape; the middle button turns the block, Shift with it picks it.
        Game.BlockID = 7;
        // With block 7 and shape 4 chosen, the right button places the block at the ray's target
        // (0, g + 1, 1). Its rotation is kept to compare after the turn.
        Game.Shape = 4;
        Key(KeyCode.Mouse1);
        Assert.Equal((7, 4), (World.GetBlock(0, g + 1, 1).ID, (int)World.GetBlock(0, g + 1, 1).Shape));
        var turned = World.GetBlock(0, g + 1, 1).Rotation;
        // (Not from the next cell: a block is not turned into the player's cells.)
        Game.transform.position += Vector3.back;
        PlayerCamera.localRotation = Quaternion.Euler(20, 0, 0);
        Engine.Frame();
        Key(KeyCode.Mouse2);
        Assert.NotEqual(turned, World.GetBlock(0, g + 1, 1).Rotation);
        Game.BlockID = 2;
        // Shift held with G picks the targeted block, so BlockID goes from 2 back to the placed
        // block's 7.
        Input.Hold(KeyCode.LeftShift, true);
        Key(KeyCode.G);
        Input.Hold(KeyCode.LeftShift, false);
        Assert.Equal(7, Game.BlockID);

        // Held left button breaks (destroy setting 0: after 0.7 s).
        Stand();
        Input.Hold(KeyCode.Mouse0, true);
        // The bound of 60 leaves room for the 0.7 s break time while the button stays held.
        Assert.True(TestHost.Until(() => World.GetBlock(0, g + 1, 1).ID == 0, 60));
        Input.Hold(KeyCode.Mouse0, false);
        Engine.Frames(2);

        // A block that forces its shape is placed (F) in that shape.
        var forced = Prototypes.Blocks.First(b => b.forcedShape >= 0 && b.forcedShape != 4);
        Game.BlockID = forced.ID;
        Key(KeyCode.F);
        Assert.Equal((forced.ID, forced.forcedShape), (World.GetBlock(0, g + 1, 1).ID, (int)World.GetBlock(0, g + 1, 1).Shape));
    }

    [Fact]
    public void ObjectsArePlacedUsedRotatedAndRemoved()
    {
        using var host = new TestHost();
        Play(host);
        var g = Stand();
        // This is the centre of Stand's target cell, above the ground of (0, 1); the door must
        // land exactly there.
        var spot = new Vector3(0.5f, g + 1.5f, 1.5f);
        Game.Inventory.Section = InventoryState.Objects;

        // A door: placed on the ground by the ray, opened, turned in the object window, broken.
        Game.ObjectID = 9;
        Key(KeyCode.F);
        var door = Game.ObjectMachine.GetObjects().Single().GetComponent<DoorController>();
        Assert.Equal(spot, door.transform.position);
        Engine.Frames(20);
        Key(KeyCode.F);
        // State "1" is the open door with a trigger collider; "" is the closed door with a solid
        // collider. The frames before and after the toggles let the opening run.
        Assert.Equal("1", door.State);
        Assert.True(door.GetComponent<Collider>().isTrigger);
        // Toggled back while it opens, it closes once the opening ends.
        Key(KeyCode.F);
        Engine.Frames(20);
        Assert.Equal("", door.State);
        Assert.False(door.GetComponent<Collider>().isTrigger);
        Key(KeyCode.Mouse2);
        Assert.Equal(GameState.ObjectSelect, State);
        var yaw = door.transform.eulerAngles.y;
        ClickNth("GUI/Textures/Primitives/Left", 0);
        // The left arrow adds 90° to the yaw, compared modulo 360 to two decimals; for example,
        // 270 becomes 0.
        Assert.Equal((yaw + 90) % 360, door.transform.eulerAngles.y, 2);
        TestHost.Click("GUI/Textures/Primitives/Close");
        Assert.Equal(GameState.Main, State);
        // With destroy setting 2, a single click removes the object, with no held button.
        Settings.DestroyType = 2;
        Key(KeyCode.Mouse0);
        Assert.Empty(Game.ObjectMachine.GetObjects());

        ObjectBehaviour Use(int id)
        {
            // Clears every object so that each use starts alone at the spot, creates the prototype
            // there with rotation 0, waits two frames and presses F to use it, then returns it for
            // the checks.
            foreach (var o in Game.ObjectMachine.GetObjects().ToList()) Game.ObjectMachine.DestroyObject(o.gameObject);
            var made = Game.ObjectMachine.CreateObject(ObjectMachine.GetObjectPrototype(id), spot, 0);
            Engine.Frames(2);
            Key(KeyCode.F);
            return made;
        }

        Assert.False(Use(20).GetComponent<LightControl>().IsEnabled);
        Assert.Equal("1", Use(54).State);
        var sign = Use(39).GetComponent<SignObj>();
        Assert.Equal(GameState.SignEdit, State);
        TestHost.TypeInto(0, "Привет");
        TestHost.Click("ОК");
        Assert.Equal("Привет", sign._textMesh.text);
        // The duck is made three cells to the side rather than through Use. Its sound is stopped
        // first, so isPlaying can only come from Interact.
        var duck = Game.ObjectMachine.CreateObject(ObjectMachine.GetObjectPrototype(38), spot + Vector3.right * 3, 0).GetComponent<DuckObj>();
        Engine.Frame();
        duck.AS.Stop();
        duck.Interact();
        Assert.True(duck.AS.isPlaying);

        var flag = Use(88);
        Assert.Equal(GameState.Custom, State);
        TestHost.Click("Flags/Flag2");
        Assert.Equal("2", flag.State);
        Assert.Equal(GameState.Main, State);

        var car = Use(62);
        // Using the car hands control to it: the state changes and GameIO records the car's
        // object.
        Assert.Equal((GameState.CarControl, car.gameObject), (State, Game.ControlledCar));
        Input.SetAxis("Vertical", 1);
        Engine.Frames(10);
        Input.SetAxis("Vertical", 0);
        // Ten frames of forward axis must carry the car more than one cell past the spot in z; E
        // then leaves it, and control returns with ControlledCar cleared.
        Assert.True(car.transform.position.z > spot.z + 1);
        Key(KeyCode.E);
        Engine.Frame();
        Assert.Equal(GameState.Main, State);
        Assert.Null(Game.ControlledCar);
        // Stand puts the player back in the usual pose before the next object is used.
        Stand();

        var bomb = Use(67);
        // Waits until the bomb is destroyed, since a destroyed Unity object compares equal to
        // null, or until it has left the object list. The ground block under its spot, (0, g, 1),
        // must then be gone.
        Assert.True(TestHost.Until(() => bomb == null || !Game.ObjectMachine.GetObjects().Contains(bomb), 200));
        Assert.Equal(0, World.GetBlock(0, g, 1).ID);

        // A saved world's objects load 50 a frame, in every section alike.
        Game.ObjectMachine.CreateObject(ObjectMachine.GetObjectPrototype(1), spot, 0);
        // One object plus 100 more makes 101. After serialising, clearing and loading, 50 appear
        // at once, 100 after one frame and all 101 after the second, hence 50, 100, 101.
        for (var i = 0; i < 100; i++) Game.ObjectMachine.CreateObject(ObjectMachine.GetObjectPrototype(27), spot, 0);
        Game.SerializeMapData();
        foreach (var o in Game.ObjectMachine.GetObjects().ToList()) Game.ObjectMachine.DestroyObject(o.gameObject);
        Game.DeserializeMapData();
        var loaded = new List<int> { Game.ObjectMachine.GetObjects().Count() };
        for (var i = 0; i < 2; i++) { Engine.Frame(); loaded.Add(Game.ObjectMachine.GetObjects().Count()); }
        Assert.Equal(new[] { 50, 100, 101 }, loaded);
    }

    [Fact]
    public void InventoryChoosesBlocksShapesAndObjectsLeadsLockedItemsToTheStoreAndFillsTheQuickBar()
    {
        using var host = new TestHost();
        Play(host);
        Key(KeyCode.E);
        Assert.Equal(GameState.Inventory, State);

        // Shape icon 6 sets the shape. The block is the second purchased one in the first block's
        // category, clicked through the last control that shows its texture.
        TestHost.Click(UIResources.BlockShape6.Path);
        Assert.Equal(6, Game.Shape);
        var block = Prototypes.Blocks.Where(b => b.Category == Prototypes.Blocks[0].Category && b.IsPurchased()).ElementAt(1);
        ClickNth(block.MainTexture.Path, -1);
        Assert.Equal(block.ID, Game.BlockID);

        TestHost.Click(UIResources.Objects.Path);
        Assert.Equal(InventoryState.Objects, Game.Inventory.Section);
        TestHost.Click("Objects/Icons/TableObj");
        // The table icon sets ObjectID 27, which the later click on an unbought item must leave
        // unchanged.
        Assert.Equal(27, Game.ObjectID);
        Key(KeyCode.E);

        // The quick bar of the chosen section: keys 1 to 8 and the wheel.
        Game.Inventory.Section = InventoryState.Blocks;
        var quick = Game.Inventory.QuickBlocks;
        // Key 3 picks index 2 of the quick bar; a wheel step of +1 then moves back to index 1.
        Key(KeyCode.Alpha3);
        Assert.Equal(quick[2].ID, Game.BlockID);
        Input.SetAxis("Mouse ScrollWheel", 1);
        Engine.Frame();
        Input.SetAxis("Mouse ScrollWheel", 0);
        Assert.Equal(quick[1].ID, Game.BlockID);

        Key(KeyCode.E);
        TestHost.Click(UIResources.Params.Path);
        Assert.Equal(InventoryState.Editor, Game.Inventory.Section);
        // From the editor section, clicking the objects tab and then an item not bought opens the
        // game menu at the store instead of choosing the item.
        TestHost.Click(UIResources.Objects.Path);
        TestHost.Click("Objects/Icons/Door2Obj");
        Assert.Equal((GameState.GameMenu, GameMenuState.Store), (State, Game.MenuSection));
        Assert.Equal(27, Game.ObjectID);
    }

    [Fact]
    public void EditorTabSetsSkyPointsAndFillsWithinItsLimit()
    {
        using var host = new TestHost();
        Play(host);
        var g = Stand();
        Key(KeyCode.E);
        TestHost.Click(UIResources.Params.Path);
        TestHost.Click(UIResources.Night.Path);
        TestHost.Click(UIResources.Sunny.Path);
        Assert.InRange(SkyEngine.Sky.Timer, 0.2f, 0.201f);
        Assert.Equal(0, SkyEngine.Sky.WeatherID);
        Key(KeyCode.E);

        Game.BlockID = 7;
        // In the editor section, the left button sets point A at the ray's target and the right
        // button sets point B. B is taken after stepping 3 cells along x and pitching to 60°, so
        // the box spans x 0 to 3 at height g + 1.
        Key(KeyCode.Mouse0);
        Assert.Equal(new Offset3(0, g + 1, 1), Game.Inventory.SelectionA);
        Game.transform.position += new Vector3(3, 0, 0);
        PlayerCamera.localRotation = Quaternion.Euler(60, 0, 0);
        Engine.Frame();
        Key(KeyCode.Mouse1);
        var b = Game.Inventory.SelectionB;
        Assert.Equal((3, g + 1), (b.x, b.y));
        Assert.True(TestHost.Shows("Создана точка B"));

        Key(KeyCode.E);
        TestHost.Click(UIResources.CubeSolid.Path);
        // (2, g + 1, 1) lies inside that box, so the solid fill writes the chosen block 7 there
        // and the clear fill empties it again.
        Assert.Equal(7, World.GetBlock(2, g + 1, 1).ID);
        ClickNth(UIResources.CubeClear.Path, 0);
        Assert.Equal(0, World.GetBlock(2, g + 1, 1).ID);

        // Around the player: the block under the feet is the centre.
        ClickNth(UIResources.CubeSolid.Path, 1);
        Assert.Equal(7, World.GetBlock(3, g + 3, 0).ID);

        // The volume counts every block of the box, both corners' included.
        Game.Inventory.SelectionB = new Offset3(14, g + 15, 15);
        Engine.Frame();
        Assert.True(TestHost.Shows("Объём: 3375 блоков"));
        Assert.True(TestHost.Shows("максимальный объем"));

        // Over 3000 blocks the fills do nothing.
        Game.Inventory.SelectionB = new Offset3(60, 90, 60);
        Engine.Frame();
        Assert.True(TestHost.Shows("максимальный объем"));
        ClickNth(UIResources.CubeClear.Path, 0);
        Assert.Equal(7, World.GetBlock(3, g + 3, 0).ID);
    }

    [Fact]
    public void SavedMapKeepsItsEditsThumbnailAndStatistics()
    {
        using var host = new TestHost();
        var (acc, id) = Play(host);
        // The map is added to Global.Maps so that its card data can be checked after saving.
        Global.Maps.Add(JsonUtility.FromJson<Map>(host.Call("maps.get", acc, "MapID", id.ToString()))); // as account.get lists it
        var g = Stand();
        Game.BlockID = 7;
        Key(KeyCode.Mouse1);

        Key(KeyCode.Escape);
        Assert.Equal(GameState.GameMenu, State);
        TestHost.Click(UIResources.Save.Path);
        TestHost.Click("Сохранить");
        Assert.True(TestHost.Until(() => State == GameState.Main && Game.MenuSection == GameMenuState.Main));
        var stats = 0;
        // Polls the account on the server; EditAccount is used here only to read BlocksCreated,
        // which must reach 1 for the one block placed.
        Assert.True(TestHost.Until(() => { host.Server.EditAccount(acc.ID, a => stats = a.Extra.BlocksCreated); return stats == 1; }, 300));
        var map = JsonUtility.FromJson<Map>(host.Call("maps.get", acc, "MapID", id.ToString(), "WithData", "1"));
        Assert.NotEqual("", map.Thumbnail);
        Assert.Contains("WorldData", map.Data);
        var card = Global.Maps.Single(m => m.ID == id); // "Мои карты" draws this copy
        // The card's size must be the stored data's length in UTF-8 bytes, and its thumbnail the
        // one the game made.
        Assert.Equal((System.Text.Encoding.UTF8.GetByteCount(map.Data), Global.MapThumbnail), (card.MapSize, card.GetThumbnail()));

        Key(KeyCode.Escape);
        TestHost.Click(UIResources.Save.Path);
        TestHost.Click("Сохранить и выйти");
        Assert.True(TestHost.Until(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex == App.MenuScene, 600));

        // Playing the map again rebuilds the world from the saved data, so the block placed before
        // saving must still be at (0, g + 1, 1).
        Maps.PlayOffline(id);
        Assert.True(TestHost.Until(() => Game?.World != null && State == GameState.Main && World.IsGenerated, 3000));
        Assert.Equal(7, World.GetBlock(0, g + 1, 1).ID);
    }

    [Fact]
    public void GameMenuLeadsToItsSections()
    {
        using var host = new TestHost();
        Play(host);
        Key(KeyCode.M);
        Assert.Equal(GameState.GameMenu, State);
        TestHost.Click(UIResources.Play.Path);
        Assert.Equal(GameState.Main, State);

        Key(KeyCode.Escape);
        // Each icon must open its own section; navigating back to Main and one frame reset the
        // menu before the next icon.
        foreach (var (icon, section) in new[] { (UIResources.Store.Path, GameMenuState.Store), (UIResources.Settings.Path, GameMenuState.Settings),
            (UIResources.Info.Path, GameMenuState.Info), (UIResources.Bug.name, GameMenuState.Bug) })
        {
            TestHost.Click(icon);
            Assert.Equal(section, Game.MenuSection);
            Game.Navigate(GameMenuState.Main);
            Engine.Frame();
        }
        TestHost.Click(UIResources.Statistics.Path);
        // The profile is waited for rather than checked at once, until it shows the account name
        // Builder.
        Assert.True(TestHost.Until(() => TestHost.Shows("Профиль") && TestHost.Shows("Builder"), 300));

        Game.Navigate((IEntityView)null);
        Engine.Frame();
        TestHost.Click(UIResources.Save.Path);
        TestHost.Click("Выйти без сохранения");
        Assert.True(TestHost.Until(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex == App.MenuScene, 600));
    }

    [Fact]
    public void InARoomTheOthersGetTheBlockAsPlacedAndAHeldBreakWithoutRightsIsRefusedOnceABreak()
    {
        using var host = new TestHost();
        Play(host, online: true);
        var g = Stand();
        var forced = Prototypes.Blocks.First(b => b.forcedShape >= 0 && b.forcedShape != 4);
        (Game.BlockID, Game.Shape) = (forced.ID, 4);
        Key(KeyCode.F);
        // This is the last ReceiveBlock call sent to the room: argument 3 carries the block ID and
        // argument 7 the shape, which must be the forced shape and not the chosen 4.
        var sent = PhotonNetwork.Sent.Last(s => s.Method == nameof(NetworkGame.ReceiveBlock)).Args;
        Assert.Equal((forced.ID, forced.forcedShape), ((int)sent[3], (int)sent[7]));

        // bob's client, master now, refuses this player's building.
        var bob = new Photon.Realtime.Player("bob");
        PhotonNetwork.CurrentRoom.AddPlayer(bob);
        Engine.Frame();
        // Bob joins and is made master, and the local player's BuildAccess property is set to
        // false before the button is held.
        PhotonNetwork.SetMasterClient(bob);
        PhotonNetwork.LocalPlayer.SetCustomProperties(new ExitGames.Client.Photon.Hashtable { ["BuildAccess"] = false });
        Settings.DestroyType = 0;
        Engine.Frames(2);
        Input.Hold(KeyCode.Mouse0, true);
        Engine.Frames(50); // 1.67 s: two breaks of 0.7 s
        Input.Hold(KeyCode.Mouse0, false);
        Engine.Frame();
        // Both breaks are refused, so the forced block at (0, g + 1, 1) must still be there.
        Assert.Equal(forced.ID, World.GetBlock(0, g + 1, 1).ID);
        // Two lines in the chat, each drawn with an outline of 8 labels.
        Assert.Equal(2 * 9, GUI.Screen.Count(c => c.Kind == "Label" && c.Text == "У вас нет разрешения на строительство"));
    }

    [Fact]
    public void DivingPlaysTheWholeSplashThenTheUnderwaterLoop()
    {
        using var host = new TestHost();
        Play(host);
        var unit = Game.Player;
        (unit.WaterSplash, unit.UnderWater) = (new AudioClip { name = "Splash" }, new AudioClip { name = "UnderWater" });
        // Under water as GameIO finds it each frame after the player's update (the stand-in's ray casts meet back faces, so its own test never does).
        void Dive(int frames) { for (var i = 0; i < frames; i++) { Game.isUnderWater = true; Engine.Frame(); } }
        Dive(3);
        // After a few frames under water, the splash is the clip set and playing.
        Assert.Same(unit.WaterSplash, unit.UnderWaterSound.clip);
        Assert.True(unit.UnderWaterSound.isPlaying);
        unit.UnderWaterSound.Stop(); // the splash ends
        Dive(1);
        // Once the splash has stopped, one more frame switches the same source to the underwater
        // loop.
        Assert.Same(unit.UnderWater, unit.UnderWaterSound.clip);
        Assert.True(unit.UnderWaterSound.isPlaying);
    }

    [Fact]
    public void SkyTimeAndWeatherComeFromTheMapRunWithKAndLAndAreSaved()
    {
        using var host = new TestHost();
        Play(host);
        Assert.Equal(1, SkyEngine.Sky.WeatherID);
        // The map's SkyTime 0.3 and weather 1 must be applied; a timer a little above 0.3 is
        // accepted.
        Assert.InRange(SkyEngine.Sky.Timer, 0.29f, 0.32f);
        Assert.True(SkyEngine.Sky.Morning);

        var t = SkyEngine.Sky.Timer;
        Input.Hold(KeyCode.K, true);
        // At 30 frames a second (50 frames are 1.67 s), holding K for one second must advance the
        // timer by 0.015 to 0.02, and holding L must move it back by as much.
        Engine.Frames(30);
        Input.Hold(KeyCode.K, false);
        Engine.Frame();
        Assert.InRange(SkyEngine.Sky.Timer - t, 0.015f, 0.02f);
        t = SkyEngine.Sky.Timer;
        Input.Hold(KeyCode.L, true);
        Engine.Frames(30);
        Input.Hold(KeyCode.L, false);
        Engine.Frame();
        Assert.InRange(t - SkyEngine.Sky.Timer, 0.015f, 0.02f);

        Game.SerializeMapData();
        // Serialising writes the current timer back to SkyTime, equal to three decimals, and keeps
        // the weather ID.
        Assert.Equal(SkyEngine.Sky.Timer, Global.MapData.GetFloat("SkyTime"), 3);
        Assert.Equal(1, Global.MapData.GetInt("SkyWeatherID"));
    }

    [Fact]
    public void PlayerWalksSprintsFliesAndRunsWithTheStoreItemsUsesTheFlashlightAndRespawns()
    {
        using var host = new TestHost();
        // The account gets both store items, so N and B switch flying and fast running on here,
        // unlike in the test where they are not bought.
        Play(host, setup: a => { a.Purchases["fly"] = 0; a.Purchases["run"] = 0; });
        var motor = Game.GetComponent<CharacterMotor>();
        var start = Game.transform.position;
        Input.SetAxis("Vertical", 1);
        Engine.Frames(10);
        Assert.True(Game.transform.position.z > start.z + 1);
        Input.Hold(KeyCode.LeftShift, true);
        Engine.Frame();
        var sprint = motor.movement.maxForwardSpeed;
        Input.Hold(KeyCode.LeftShift, false);
        Input.SetAxis("Vertical", 0);
        Engine.Frame();
        // Shift multiplies the forward speed by 1.3, so after release it must be back at sprint /
        // 1.3; for example, 13 while sprinting gives 10.
        Assert.Equal(sprint / 1.3f, motor.movement.maxForwardSpeed, 3);

        Key(KeyCode.N);
        Key(KeyCode.B);
        Assert.True(Game.Player.FlyEnabled && Game.Player.FastSprintEnabled);
        // Flying sets gravity to 0, and holding Space for 5 frames must then raise the player.
        Assert.Equal(0, motor.movement.gravity);
        var y = Game.transform.position.y;
        Input.Hold(KeyCode.Space, true);
        Engine.Frames(5);
        Input.Hold(KeyCode.Space, false);
        Assert.True(Game.transform.position.y > y);

        Key(KeyCode.Q);
        Assert.True(Game.Player.FlashLight.enabled);
        Key(KeyCode.R);
        // R respawns the player at (0, 96, 0). After N turns flying off, dropping to y -150 must
        // also bring the player back there within one frame.
        Assert.Equal(new Vector3(0, 96, 0), Game.transform.position);
        Key(KeyCode.N);
        Game.transform.position = new Vector3(1, -150, 1);
        Engine.Frame();
        Assert.Equal(new Vector3(0, 96, 0), Game.transform.position);
    }

    [Fact]
    public void ScreenshotIsSavedAsAPngInTheScreenshotsFolder()
    {
        using var host = new TestHost();
        Play(host);
        Key(KeyCode.P);
        Assert.Equal(GameState.Screenshot, State);
        TestHost.Click("Сохранить");
        Assert.Equal(GameState.Main, State);
        // Exactly one PNG must be in the host's Screenshots folder. Its first four bytes must be
        // the PNG signature, and its size must equal the screen's.
        var file = Directory.GetFiles(Path.Combine(host.DataFolder, "Screenshots"), "*.png").Single();
        var png = File.ReadAllBytes(file);
        Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, png.Take(4));
        var image = new Texture2D(1, 1);
        Assert.True(image.LoadImage(png));
        Assert.Equal((Screen.width, Screen.height), (image.width, image.height));
    }

    [Fact]
    public void ChatShowsASentMessage()
    {
        using var host = new TestHost();
        Play(host);
        Key(KeyCode.T);
        Assert.True(Game.Chat.Extended);
        Input.Type("Всем привет");
        Key(KeyCode.E); // typed, not the inventory's key
        Assert.Equal(GameState.Main, State);
        // Return sends the typed text and folds the chat up; the message must then be drawn on
        // screen.
        Key(KeyCode.Return);
        Engine.Frames(2);
        Assert.False(Game.Chat.Extended);
        Assert.True(TestHost.Shows("Всем привет"));

        for (var i = 1; i <= 40; i++) Game.Chat.Push(new ChatMessage("Line " + i, ChatMessageType.Server));
        Key(KeyCode.T); // opened again, the chat shows its newest lines at the bottom
        Engine.Frame();
        Assert.True(TestHost.Shows("Line 40"));
        Assert.DoesNotContain("Line 1", GUI.Screen.Select(c => c.Text));
    }

    [Fact]
    public void TheMouseTurnsThePlayerAndTiltsTheCameraWhileMouseLookIsOn()
    {
        using var host = new TestHost();
        Play(host);
        Stand();
        Input.SetAxis("Mouse X", 1);
        Input.SetAxis("Mouse Y", 1);
        Engine.Frame();
        Input.SetAxis("Mouse X", 0);
        Input.SetAxis("Mouse Y", 0);
        // One frame of axis 1 turns the body's yaw by 15 × sensitivity and lowers the camera pitch
        // from Stand's 45° by as much; for example, sensitivity 2 gives yaw 30 and pitch 15.
        Assert.Equal(15 * Settings.MouseSensitivity, Game.transform.eulerAngles.y, 2);
        Assert.Equal(45 - 15 * Settings.MouseSensitivity, PlayerCamera.localRotation.eulerAngles.x, 2);

        Key(KeyCode.E); // the inventory turns mouse look off
        Input.SetAxis("Mouse X", 1);
        Engine.Frames(2);
        // With the inventory open, two frames of mouse X leave the yaw where it was.
        Assert.Equal(15 * Settings.MouseSensitivity, Game.transform.eulerAngles.y, 2);
    }

    [Fact]
    public void StartHintsFollowTheKeysWhileTrainingAndF1OrUTogglesTheHud()
    {
        using var host = new TestHost();
        Play(host);
        Settings.Training = true;
        Engine.Frame();
        // With training on, the hint naming W A S D shows first, and the next hint takes its place
        // once W is pressed.
        Assert.True(TestHost.Shows("Жмите W A S D"));
        Key(KeyCode.W);
        Engine.Frame();
        Assert.True(TestHost.Shows("Жмите Пробел"));

        Key(KeyCode.F1);
        // F1 hides the HUD and its sight, and U shows them again.
        Assert.False(Game.HUDEnabled);
        Assert.False(TestHost.Shows("GUI/Textures/Primitives/Sight"));
        Key(KeyCode.U);
        Assert.True(TestHost.Shows("GUI/Textures/Primitives/Sight"));

        Key(KeyCode.Space);
        Input.Hold(KeyCode.LeftShift, true);
        Key(KeyCode.W);
        Input.Hold(KeyCode.LeftShift, false);
        // Pressing the rest of the keys in this order brings the hints to the one about the
        // screenshot key P.
        foreach (var key in new[] { KeyCode.E, KeyCode.Mouse0, KeyCode.E, KeyCode.Mouse1, KeyCode.Mouse0, KeyCode.M, KeyCode.M }) Key(key);
        Assert.True(TestHost.Shows("Нажмите P, чтобы сделать скриншот"));
    }

    // ---- rules and error paths ----

    [Fact]
    public void MissingMapShowsTheLoadErrorAndReportsIt()
    {
        using var host = new TestHost();
        SignIn(host);
        // No map with ID 999 has been created, so loading stops in the Loading state with the
        // not-found message, and a bug report carrying it must reach the server.
        Maps.PlayOffline(999);
        Assert.True(TestHost.Until(() => Game != null && TestHost.Shows("Карта не найдена!"), 600));
        Assert.Equal(GameState.Loading, State);
        Assert.True(TestHost.Until(() => host.Server.BugReports.Any(b => b.Message.Contains("Карта не найдена")), 300));
        TestHost.Click("ВЫХОД");
        Assert.True(TestHost.Until(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex == App.MenuScene, 600));
    }

    [Fact]
    public void FlyAndRunNeedTheirStoreItemsAndABlockIsNotPlacedInThePlayer()
    {
        using var host = new TestHost();
        Play(host);
        Key(KeyCode.N);
        Key(KeyCode.B);
        // Without the store items, both toggles are refused, each with its own notice.
        Assert.False(Game.Player.FlyEnabled || Game.Player.FastSprintEnabled);
        Assert.True(TestHost.Shows("Купите возможность полёта в магазине"));
        Assert.True(TestHost.Shows("Купите возможность быстрого бега в магазине"));

        var g = Stand();
        // Looking straight down targets the player's own cell (0, g + 1, 0). The right button must
        // leave that cell empty, and the selector takes the red material.
        PlayerCamera.localRotation = Quaternion.Euler(90, 0, 0);
        Engine.Frame();
        Key(KeyCode.Mouse1);
        Assert.Equal(0, World.GetBlock(0, g + 1, 0).ID);
        Assert.Same(Game.RedSelector, Game.SelectorBody.GetComponent<Renderer>().sharedMaterial);

        // The default object is a store item as well: not bought, it is not placed.
        Stand();
        Game.Inventory.Section = InventoryState.Objects;
        // F in the objects section with the default object, which is not bought here, places
        // nothing.
        Key(KeyCode.F);
        Assert.Empty(Game.ObjectMachine.GetObjects());
    }

    [Fact]
    public void NotOwnedMapCannotBeSavedAndItsMenuOnlyLeaves()
    {
        using var host = new TestHost();
        // The map belongs to another account: Builder may play it, but the game menu shows no save
        // icon and quitting leads back to the menu scene.
        var owner = host.Server.CreateAccount("Owner", "secret1");
        var id = CreateMap(host, owner, FlatMap());
        SignIn(host);
        Maps.PlayOffline(id);
        Assert.True(TestHost.Until(() => Game?.World != null && State == GameState.Main && World.IsGenerated, 3000));
        Key(KeyCode.Escape);
        Assert.False(TestHost.Shows(UIResources.Save.Path));
        TestHost.Click(UIResources.Quit.Path);
        Assert.True(TestHost.Until(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex == App.MenuScene, 600));
    }
}
