/*
 * Runs the multiplayer flow on one simulated client. Helpers reset the network statics, create
 * accounts and maps on the test server, sign in to the menu scene, and then either create a room
 * (Play) or join one (Join). What this client sends is checked in PhotonNetwork.Sent. What other
 * clients send is simulated by calling the NetworkGame and NetworkPlayers RPC methods directly,
 * with a PhotonMessageInfo that names the other Player. Each test starts with Fresh. The "Engine"
 * collection keeps these tests from running in parallel with others that share the same statics.
 */
using System.Collections.Generic;
using System.Linq;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using WebService;
using Xunit;

/// <summary>
/// Multiplayer through the game's code: the menu scene's NetworkMenu and the network window, the game
/// scene's NetworkGame, NetworkPlayers and GameIO, on the Photon stand-in (one client: what goes to
/// the others is read from PhotonNetwork.Sent; the others' messages are the [PunRPC] methods called
/// with their Player as sender).
/// </summary>
[Collection("Engine")]
public class NetworkTests
{
    /// <summary>
    /// The two server app IDs, in the order sign-in lists them. A room added under App2 appears on
    /// server #2 in the scan results.
    /// </summary>
    private const string App1 = "00000000-0000-4000-8000-000000000001", App2 = "00000000-0000-4000-8000-000000000002";

    // ---- helpers ----

    /// <summary>A test host on no scene, with the network statics the process would start with.</summary>
    private static TestHost Fresh()
    {
        // No scene is loaded, so each test decides which scene loads and when.
        var host = new TestHost(loadScene: false);
        // These values are static and outlive the previous test, so they are reset here. Clearing
        // ServersList makes the next scan start from an empty list.
        NetworkEngine.ServersList.Clear();
        NetworkEngine.SelectServer("");
        NetworkMenu.needCreateRoom = NetworkMenu.isNetworkStarted = false;
        // Puts the room size back to its maximum, so a room size chosen in one test doesn't carry
        // into the next room.
        NetworkMenu.PlayersInRoom = NetworkMenu.MaxPlayersInRoom;
        NetworkMenu.ErrorDialog = "";
        // No map is chosen; Join sets map 1 explicitly before joining.
        Global.MapID = 0;
        Global.CurrentMap = null;
        return host;
    }

    private static Account Account(TestHost host, string nick, string map = null)
    {
        // Every account uses the same password. A map is created only when a title is given;
        // maps.create returns the map as JSON, which SavedMap reads for its ID.
        var a = host.Server.CreateAccount(nick, "secret1");
        if (map != null) host.Call("maps.create", a, "Title", map, "Color", "");
        return a;
    }

    /// <summary>Signs in (with one map of one's own) and loads the menu scene.</summary>
    private static Account SignIn(TestHost host, string nick = "alice", string map = "Замок", System.Action<Account> setup = null)
    {
        var a = Account(host, nick, map);
        // Edits the server-side account before the session is set, so the sign-in below already
        // sees the change.
        if (setup != null) host.Server.EditAccount(a.ID, setup);
        // The session must be set before the menu loads, because the menu signs in with it.
        Secure.SetClientData(a.ID, a.Token);
        Engine.LoadSceneNow(App.MenuScene);
        Assert.True(TestHost.Until(() => Global.isGameReady));
        return a;
    }

    /// <summary>Closes the day's bonus and opens Maps' network window.</summary>
    private static void OpenNetworkWindow()
    {
        // The daily bonus dialog appears after sign-in and covers the menu, so it must be closed
        // before "Играть" can be clicked.
        Assert.True(TestHost.Until(() => TestHost.Shows("Ежедневный бонус")));
        TestHost.Click("CloseDark");
        TestHost.Click("Играть");
        TestHost.Click("Сетевая игра");
    }

    /// <summary>Signs in, plays one's map online (a new room) and creates its world.</summary>
    private static GameIO Play(TestHost host, System.Action<Account> setup = null)
    {
        SignIn(host, setup: setup);
        // Global.Maps[0] is the map that SignIn created for this account.
        Maps.PlayOnline(Global.Maps[0]);
        TestHost.Click("64");
        TestHost.Click("СОЗДАТЬ");
        var io = Object.FindObjectOfType<GameIO>();
        // Waiting for Web to be idle as well as for generation lets the map sends and service
        // calls made during setup finish first.
        Assert.True(TestHost.Until(() => io.World.IsGenerated && !Web.IsBusy));
        return io;
    }

    /// <summary>A map of the account with a stored world: small, flat, of cubes.</summary>
    private static void SavedMap(TestHost host, Account a, string title)
    {
        // Parses the ID from the JSON that maps.create returns, so the save below targets this new
        // map.
        var id = JsonUtility.FromJson<Map>(host.Call("maps.create", a, "Title", title, "Color", "")).ID;
        var k = new KeySet();
        k.SetInt("WorldSeed", 7);
        k.SetInt("WorldWidth", 4);
        k.SetInt("WorldLandscapeType", 2);
        k.SetBool("WorldCubicFlag", true);
        foreach (var flag in new[] { "GenerateWaterFlag", "GenerateTreesFlag", "GenerateCavesFlag" }) k.SetBool(flag, false);
        k.Set("WorldData", "");
        // Serializes the settings with '¡' as the separator. The save carries the SHA256 of
        // exactly this string, and the test expects the service to answer "1".
        var data = k.ToString('¡');
        Assert.Equal("1", host.Call("maps.save", a, "MapID", id.ToString(), "Data", data, "Hash", Secure.SHA256(data)));
    }

    /// <summary>From the menu: connects and joins another client's room on map 1 (as the window's "Играть" does).</summary>
    private static GameIO Join(string roomName, params Player[] players)
    {
        // The room is placed on App1 with 10 slots and the given players already in it. It must
        // exist before connecting so the lobby lists it.
        PhotonNetwork.AddRoom(App1, roomName, 10, players);
        NetworkMenu.Connect();
        // Joining is only allowed once the client is in the lobby and no server switch is in
        // progress.
        Assert.True(TestHost.Until(() => NetworkEngine.ServerConnected && PhotonNetwork.InLobby && !NetworkEngine.InProcess));
        Global.MapID = 1;
        PhotonNetwork.JoinRoom(roomName);
        // Joining loads the game scene and asks for the map exactly once. Waiting for that request
        // means the GameIO found next is the new scene's.
        Assert.True(TestHost.Until(() => SentArgs(nameof(NetworkGame.ReceiveMapRequest)).Length == 1));
        return Object.FindObjectOfType<GameIO>();
    }

    /// <summary>
    /// Tags an RPC call as coming from p; the receivers compare this sender with the master and
    /// with the local player.
    /// </summary>
    private static PhotonMessageInfo From(Player p) => new PhotonMessageInfo(p);

    /// <summary>
    /// Returns the argument arrays of every recorded send of one RPC, in send order.
    /// </summary>
    private static object[][] SentArgs(string method) => PhotonNetwork.Sent.Where(s => s.Method == method).Select(s => s.Args).ToArray();

    // ---- jobs ----

    [Fact]
    public void ScanVisitsEachListedServerCountsPlayersAndRoomsAndConnectsToTheBusiest()
    {
        using var host = Fresh();
        // Added before sign-in so the scan finds two players on server #2.
        PhotonNetwork.AddRoom(App2, "Башня*7*std_9", 10, new Player("bob"), new Player("eve"));
        SignIn(host);
        Assert.Equal(new[] { App1, App2 }, Global.Servers.Select(s => s.Key));

        OpenNetworkWindow();
        Assert.True(TestHost.Until(() => NetworkEngine.ServerConnected && PhotonNetwork.InLobby));
        // Each entry is ID:Online:Rooms:MaxOnline. Server 1 counts 1 (this client) and server 2
        // counts 3 (the room's two players plus this client), so server 2 is the busiest.
        Assert.Equal("1:1:0:100 2:3:1:100", string.Join(" ", NetworkEngine.ServersList.Select(s => $"{s.ID}:{s.Online}:{s.Rooms}:{s.MaxOnline}")));
        Assert.Equal(App2, NetworkEngine.CurrentServer.AppID);
        Assert.Equal(App2, PhotonNetwork.PhotonServerSettings.AppSettings.AppIdRealtime);
        Assert.False(NetworkEngine.InProcess);

        // The server fills after the scan: it is taken as full and the next one is chosen.
        PhotonNetwork.MaxCcu[App2] = 2;
        // With MaxCcu 2 and three online, server 2 counts as full, so rescanning falls back to
        // server 1.
        NetworkEngine.ConnectBest();
        Assert.True(TestHost.Until(() => NetworkEngine.ServerConnected && PhotonNetwork.PhotonServerSettings.AppSettings.AppIdRealtime == App1, 100));
    }

    [Fact]
    public void NetworkWindowSwitchesServersListsRoomsAndPlayJoinsOne()
    {
        using var host = Fresh();
        var bob = Account(host, "bob", "Башня");
        // Room names take the form title*map ID*owner account ID, as the room created in the next
        // test shows.
        PhotonNetwork.AddRoom(App1, "Башня*1*" + bob.ID, 4, new Player("bob"));
        SignIn(host);
        OpenNetworkWindow();
        Assert.True(TestHost.Until(() => TestHost.Shows("Башня") && TestHost.Shows("Карты онлайн")));
        Assert.Contains("1/4", TestHost.Screen);
        Assert.Contains("Сервер #1</color>\n  Онлайн: 1 (2)\n  Карты: 1", TestHost.Screen);

        TestHost.Click("Серверы");
        Assert.Contains("Сервер #2", TestHost.Screen);
        // Exactly one server row is marked connected.
        Assert.Single(GUI.Screen, c => c.Text == "Подключено");
        TestHost.Click("Подключиться");
        // Server 2 has no rooms, so its list shows "Карт нет".
        Assert.True(TestHost.Until(() => NetworkEngine.CurrentServer?.ID == 2 && TestHost.Shows("Карт нет")));

        TestHost.Click("Серверы");
        TestHost.Click("Подключиться");
        Assert.True(TestHost.Until(() => NetworkEngine.CurrentServer?.ID == 1 && TestHost.Shows("Башня")));
        TestHost.Click("Играть");
        Assert.True(TestHost.Until(() => Object.FindObjectOfType<GameIO>() != null));
        // Play joins the listed room, takes its map ID, and leaves bob as master because he was in
        // the room first.
        Assert.Equal("Башня*1*" + bob.ID, PhotonNetwork.CurrentRoom.Name);
        Assert.Equal(1, Global.MapID);
        Assert.Equal(new[] { "alice", "bob" }, PhotonNetwork.PlayerList.Select(p => p.NickName).Order());
        Assert.Equal("bob", PhotonNetwork.MasterClient.NickName);
    }

    [Fact]
    public void CreatingARoomFromAMapLoadsTheGameAndTheFirstPlayerGetsTheMapFromTheService()
    {
        using var host = Fresh();
        var alice = SignIn(host);
        Assert.True(TestHost.Until(() => TestHost.Shows("Ежедневный бонус")));
        TestHost.Click("CloseDark");
        TestHost.Click("Играть");
        // "Multiplayer" opens the room creation dialog, which shows the limit that Fresh reset.
        TestHost.Click("Multiplayer");
        Assert.Contains("Максимальное количество игроков: 10", TestHost.Screen);
        TestHost.Click("СОЗДАТЬ");

        Assert.True(TestHost.Until(() => PhotonNetwork.InRoom && Object.FindObjectOfType<GameIO>() != null));
        // The creator's room is named after its map title, map ID 1 and the creator's own account
        // ID.
        Assert.Equal("Замок*1*" + alice.ID, PhotonNetwork.CurrentRoom.Name);
        Assert.Equal(10, PhotonNetwork.CurrentRoom.MaxPlayers);
        Assert.True(PhotonNetwork.IsMasterClient);
        Assert.True(TestHost.Until(() => TestHost.Shows("Создание мира")));
        // As the first player, this client has no master to ask, so it takes the map from the
        // service.
        Assert.Equal((1, "Замок", "alice"), (Global.CurrentMap.ID, Global.CurrentMap.Title, Global.CurrentMap.OwnerNickname));
    }

    [Fact]
    public void ChangesFromAnotherPlayerReachThisWorld()
    {
        using var host = Fresh();
        var io = Play(host);
        var net = io.NetworkGame;
        var world = io.World;
        var bob = From(new Player("bob"));

        // A block with ID 7 and shape 6 arrives from another player and is applied directly to
        // this world.
        net.ReceiveBlock(3, 70, 3, 7, 0, 1, 0, 6, bob);
        net.ReceiveRotateBlock(3, 70, 3, 3, 0, 0, bob);
        var block = world.GetBlock(3, 70, 3);
        Assert.Equal((7, 6, 4), (block.ID, block.Shape, block.Rotation));
        // A rotate message with zero values resets the rotation to 0.
        net.ReceiveRotateBlock(3, 70, 3, 0, 0, 0, bob);
        Assert.Equal(0, world.GetBlock(3, 70, 3).Rotation);
        // Fills the box from (0,60,0) to (2,62,2) with ID 5. The count below walks all 27 cells:
        // for i = 13, x = 13 % 3 = 1, y = 60 + 13 / 9 = 61, z = 13 / 3 % 3 = 1.
        net.ApplyEditorSync(0, 60, 0, 2, 62, 2, "Cube", "Solid", 5, 0, bob);
        Assert.Equal(27, Enumerable.Range(0, 27).Count(i => world.GetBlock(i % 3, 60 + i / 9, i / 3 % 3).ID == 5));

        // Creates object prototype 1 at the given point and gives it the ID 77 chosen by the
        // sender, so later messages can find it by that ID.
        net.ReceiveObject(1, 5.5f, 70f, 5.5f, 0f, "", 77, bob);
        var bed = io.ObjectMachine.FindObjectByID(77);
        Assert.Equal(new Vector3(5.5f, 70f, 5.5f), bed.transform.position);
        net.ReceiveObjectRotation(77, 90f, bob);
        net.ReceiveObjectState(77, "1", bob);
        Assert.Equal((90f, "1"), (Mathf.Round(bed.transform.eulerAngles.y), bed.State));
        net.ReceiveObjectDestroy(77, bob);
        Assert.Null(io.ObjectMachine.FindObjectByID(77));

        // Places a block near the explosion point so the test can see the explosion remove it.
        world.SetBlock(10, 72, 10, 7, new GeoEngine.Offset3());
        net.ReceiveObject(67, 20.5f, 72f, 20.5f, 0f, "", 78, bob);
        // One frame lets the new explosive object start before it is detonated.
        Engine.Frame();
        net.ReceiveObjectExplosion(78, 10.5f, 72f, 10.5f, bob);
        Assert.Equal(0, world.GetBlock(10, 72, 10).ID);
        Assert.True(TestHost.Until(() => io.ObjectMachine.FindObjectByID(78) == null));
        // An explosion received from another player is applied here but not sent again.
        Assert.Empty(SentArgs(nameof(NetworkGame.ReceiveObjectExplosion)));

        net.ReceiveSkyState(0.25f, 2, bob);
        Assert.Equal((0.25f, 2), (SkyEngine.Sky.Timer, SkyEngine.Sky.WeatherID));
        net.ReceiveChatMessage("привет", bob);
        // A frame is needed for the chat line to be drawn; it is prefixed with the sender's
        // nickname.
        Engine.Frame();
        Assert.Contains("bob: привет", TestHost.Screen);
    }

    [Fact]
    public void TheMasterSendsTheLiveMapInChunksAndAJoiningPlayerLoadsIt()
    {
        using var host = Fresh();
        var io = Play(host);
        // World setup sent the world it made to whoever asked during the setup.
        Assert.Contains("WorldData", string.Concat(SentArgs(nameof(NetworkGame.ReceiveMap)).Select(a => (string)a[0])));
        // Clearing the recorded sends keeps only the transfer made for bob.
        PhotonNetwork.Sent.Clear();
        // Writes 3000 distinct blocks: x = i % 60 - 30 spans -30..29, y = 70 + i / 600 spans
        // 70..74, and z = i / 60 % 10 spans 0..9. For i = 2999 that is (29, 74, 9), the corner
        // checked at the end.
        for (var i = 0; i < 3000; i++) io.World.SetBlock(i % 60 - 30, 70 + i / 600, i / 60 % 10, 7, new GeoEngine.Offset3());
        var bob = new Player("bob");
        // bob must be in the room before his request so the chunks can be addressed to him.
        PhotonNetwork.CurrentRoom.AddPlayer(bob);
        io.NetworkGame.ReceiveMapRequest(From(bob));
        // The third argument of each chunk is the total chunk count, so the wait ends once every
        // chunk has been sent.
        Assert.True(TestHost.Until(() => SentArgs(nameof(NetworkGame.ReceiveMap)).Length == (int)SentArgs(nameof(NetworkGame.ReceiveMap))[0][2]));
        var chunks = PhotonNetwork.Sent.Where(s => s.Method == nameof(NetworkGame.ReceiveMap)).ToList();
        Assert.True(chunks.Count > 1);
        // Every chunk goes only to the player who asked, not to the whole room.
        Assert.All(chunks, c => Assert.Same(bob, c.To));

        // Now as a player joining bob's room on this map: the master's chunks come in.
        io.LoadMenuScene();
        Assert.True(TestHost.Until(() => Object.FindObjectOfType<NetworkMenu>() != null && !PhotonNetwork.IsConnected));
        // Joins as a new client in bob's room. bob was there first, so he is the master whose
        // chunks are accepted.
        io = Join("Замок*1*std_1", bob);
        Assert.False(io.World.IsStarted);
        // Replays the recorded chunks in their original order, as if bob had sent them.
        foreach (var c in chunks) io.NetworkGame.ReceiveMap((string)c.Args[0], (int)c.Args[1], (int)c.Args[2], (int)c.Args[3], From(bob));
        Assert.True(TestHost.Until(() => io.World.IsStarted));
        Assert.Equal(7, io.World.GetBlock(-30, 70, 0).ID);
        Assert.Equal(7, io.World.GetBlock(29, 74, 9).ID);
    }

    [Fact]
    public void PlayersListKicksAndSetsBuildExplosivesAndCheatsAccess()
    {
        using var host = Fresh();
        Play(host);
        var bob = new Player("bob");
        var room = PhotonNetwork.CurrentRoom;
        room.AddPlayer(bob);
        // The master grants a newly arrived player build access without any click.
        Assert.True(TestHost.Until(() => bob.CustomProperties.ContainsKey("BuildAccess")));
        Assert.True((bool)bob.CustomProperties["BuildAccess"]);

        // Tab opens the players list, which counts this client and bob out of 10 slots.
        TestHost.Press(KeyCode.Tab);
        Assert.Contains("Игроки 2/10", TestHost.Screen);
        TestHost.Click("Разрешено строить");
        Assert.True(TestHost.Until(() => TestHost.Shows("Запрещено строить")));
        Assert.False((bool)bob.CustomProperties["BuildAccess"]);
        TestHost.Click("Разрешать взрывчатку");
        TestHost.Click("Разрешать полёт и быстрый бег");
        // Both toggles go out as room properties; the wait ends when CheatsAccess has been set to
        // false.
        Assert.True(TestHost.Until(() => room.CustomProperties.ContainsKey("CheatsAccess") && !(bool)room.CustomProperties["CheatsAccess"], 20));
        Assert.False((bool)room.CustomProperties["ExplosivesAccess"]);

        TestHost.Click("Выгнать");
        // The kick is broadcast with the kicked player's nickname as its only argument.
        Assert.Equal("bob", SentArgs(nameof(NetworkGame.ReceivePlayerKick)).Single()[0]);
        TestHost.Press(KeyCode.Tab);
        Assert.Contains("Вы выгнали игрока bob", TestHost.Screen);
    }

    [Fact]
    public void OtherPlayersAvatarsMoveAnimateLightUpAndShowTheirNicknames()
    {
        using var host = Fresh();
        var io = Play(host);
        var bob = new Player("bob");
        PhotonNetwork.CurrentRoom.AddPlayer(bob);
        Assert.True(TestHost.Until(() => GameObject.Find("Player_bob") != null));

        // What this player sends: place, turn, animation (1 walking), flashlight, send rate.
        TestHost.Press(KeyCode.Q);
        // Clears the sends so the frames below record only the movement updates.
        PhotonNetwork.Sent.Clear();
        Input.SetAxis("Vertical", 1);
        // Holds forward for ten frames, then releases, so the last update comes from a walking
        // state.
        Engine.Frames(10);
        Input.SetAxis("Vertical", 0);
        var sent = SentArgs(nameof(NetworkPlayers.ReceivePlayerData)).Last();
        // Arguments from index 3 on are yaw, animation (1 while walking), flashlight state and
        // send interval.
        Assert.Equal(new object[] { io.transform.eulerAngles.y, 1, true, 0.15f }, sent[3..]);
        // The sent z lies between 0.5 and the current position, so it reflects forward movement
        // during these frames.
        Assert.InRange((float)sent[2], 0.5f, io.transform.position.z);

        // What bob sends: his avatar moves there in the send time, runs, lights up; P shows his name tag.
        var camera = io.Player.PlayerCamera.transform;
        // Puts the target 6 units in front of the camera so the avatar ends up in view and its
        // nickname label is drawn.
        var target = camera.position + camera.forward * 6;
        io.NetworkGame.NetworkPlayers.ReceivePlayerData(target.x, target.y - 1, target.z, 90f, 2, true, 0.3f, From(bob));
        var avatar = GameObject.Find("Player_bob").GetComponent<NetworkMember>();
        var way = new Vector3(target.x, target.y - 1, target.z) - avatar.transform.position;
        Engine.Frames(12);
        // After 12 frames the avatar must be within a ten-thousandth of the distance it had to
        // cover.
        Assert.InRange((new Vector3(target.x, target.y - 1, target.z) - avatar.transform.position).magnitude, 0f, way.magnitude * 0.0001f);
        Assert.InRange(avatar.transform.eulerAngles.y, 89.99f, 90.01f);
        // Animation 2 from the sender maps to the Running state.
        Assert.Equal(CharacterState.Running, avatar.ThirdPerson.GetComponent<ThirdPersonController>().CharacterState);
        Assert.True(avatar.FlashLight.enabled);
        Assert.Contains(GUI.Screen, c => c.Kind == "Label" && c.Text == "bob");
        var tag = avatar.transform.Find("PlayerName");
        Assert.Equal("bob", tag.GetComponent<TextMesh>().text);
        // The name tag above the avatar stays hidden until P is held.
        Assert.False(tag.GetComponent<MeshRenderer>().enabled);
        Input.Hold(KeyCode.P, true);
        Engine.Frame();
        Assert.True(tag.GetComponent<MeshRenderer>().enabled);

        io.NetworkGame.NetworkPlayers.ReceivePlayerQuit(From(bob));
        Engine.Frame();
        Assert.Null(GameObject.Find("Player_bob"));
        Assert.Contains("Игрок 'bob' вышел", TestHost.Screen);
    }

    [Fact]
    public void MasterPassesToTheMapOwnerAndLeavingTheRoomReturnsToTheMenu()
    {
        using var host = Fresh();
        // bob owns the saved map "Башня", which gets ID 1. alice signs in without a map of her
        // own.
        SavedMap(host, Account(host, "bob"), "Башня");
        SignIn(host, map: null);
        // alice opens the room and is master at first, because she is its only player.
        Maps.PlayOnline(new Map { ID = 1, Title = "Башня" });
        Assert.True(TestHost.Until(() => Object.FindObjectOfType<GameIO>()?.World?.IsGenerated == true));
        Assert.True(PhotonNetwork.IsMasterClient);

        var bob = new Player("bob");
        PhotonNetwork.CurrentRoom.AddPlayer(bob);
        // When the map's owner joins, the master role passes to him.
        Assert.True(TestHost.Until(() => TestHost.Shows("Игрок 'bob' теперь мастер")));
        Assert.Same(bob, PhotonNetwork.MasterClient);

        PhotonNetwork.CurrentRoom.RemovePlayer(bob);
        // When the owner leaves, the master role returns to this client.
        Assert.True(TestHost.Until(() => TestHost.Shows("Вы теперь мастер")));

        TestHost.Press(KeyCode.M);
        TestHost.Click("Primitives/Quit");
        Assert.True(TestHost.Until(() => Object.FindObjectOfType<MenuIO>() != null && !PhotonNetwork.InRoom));
    }

    // ---- rules and error paths ----

    [Fact]
    public void RightsTheMasterRefusesStopBuildingFlyingAndExplosives()
    {
        using var host = Fresh();
        // Edits the account's "fly" purchase before sign-in, so the flight refusal checked below
        // doesn't depend on what the account starts with.
        var io = Play(host, a => a.Purchases["fly"] = 0);
        var bob = new Player("bob");
        var room = PhotonNetwork.CurrentRoom;
        room.AddPlayer(bob);
        // One frame lets bob's arrival be handled before the rights change.
        Engine.Frame();
        // bob's client, master now, refuses this player's rights.
        PhotonNetwork.SetMasterClient(bob);
        room.SetCustomProperties(new ExitGames.Client.Photon.Hashtable { ["ExplosivesAccess"] = false, ["CheatsAccess"] = false });
        PhotonNetwork.LocalPlayer.SetCustomProperties(new ExitGames.Client.Photon.Hashtable { ["BuildAccess"] = false });
        Engine.Frames(2);

        // Scans down from y = 90 to the first solid block at (0, 1), then stands the player two
        // blocks above it, facing +z and looking 45° down at the block in front.
        var y = 90;
        while (io.World.GetBlock(0, y, 1).ID == 0) y--;
        io.transform.position = new Vector3(0.5f, y + 2, 0.5f);
        io.transform.rotation = Quaternion.identity;
        io.Player.PlayerCamera.transform.localRotation = Quaternion.Euler(45, 0, 0);
        Engine.Frames(2);
        // F tries to place a block. Building is refused, so the cell above the ground stays empty.
        TestHost.Press(KeyCode.F);
        Assert.Equal(0, io.World.GetBlock(0, y + 1, 1).ID);
        Assert.Contains("У вас нет разрешения на строительство", TestHost.Screen);

        TestHost.Press(KeyCode.N);
        Assert.False(io.Player.FlyEnabled);
        Assert.Contains("На данной карте запрещено использовать полёт и быстрый бег", TestHost.Screen);

        var tnt = io.ObjectMachine.CreateObject(ObjectMachine.GetObjectPrototype(67), new Vector3(3.5f, y + 1, 3.5f), 0);
        Engine.Frame();
        // Wakes the TNT explicitly, then gives it 120 frames in which it would normally explode.
        // With explosives refused it stays in the world.
        tnt.GetComponent<ExplosiveObj>().WakeUp();
        Engine.Frames(120);
        Assert.NotNull(io.ObjectMachine.FindObjectByID(tnt.ID));
        Assert.Contains("Взрывчатка запрещена на данной карте", TestHost.Screen);
    }

    [Fact]
    public void MapChunksOfAnotherSenderOrTransferAreIgnoredAndTheRequestTimesOut()
    {
        using var host = Fresh();
        SavedMap(host, Account(host, "bob"), "Башня");
        SignIn(host, map: null);
        var bob = new Player("bob");
        var eve = new Player("eve");
        var io = Join("Башня*1*std_1", bob, eve);
        // A chunk from eve and a lone chunk from bob are not enough to start a world; the game
        // stays loading.
        io.NetworkGame.ReceiveMap("a", 0, 2, 5, From(eve));
        io.NetworkGame.ReceiveMap("b", 1, 2, 6, From(eve));
        io.NetworkGame.ReceiveMap("c", 1, 2, 5, From(bob));
        Assert.False(io.World.IsStarted);
        Assert.Equal(GameState.Loading, io.Router.State);

        var step = Engine.FrameStep;
        // One-second frames let the map request time out within 70 waits. The finally block
        // restores the step so later tests run at normal speed.
        Engine.FrameStep = 1f;
        try { Assert.True(TestHost.Until(() => TestHost.Shows("Невозможно получить карту"), 70)); }
        finally { Engine.FrameStep = step; }
        // The timeout is also reported to the service as a bug report carrying the same message.
        Assert.True(TestHost.Until(() => host.Server.BugReports.Any(b => b.Message.Contains("Невозможно получить карту"))));
        TestHost.Click("Повторить");
        // "Повторить" sends a second map request.
        Assert.True(TestHost.Until(() => SentArgs(nameof(NetworkGame.ReceiveMapRequest)).Length == 2));
    }

    [Fact]
    public void OwnMessagesAreNotAppliedTwiceAKickCountsOnlyFromTheMasterAndAKickedPlayerLeavesWithAnAlert()
    {
        using var host = Fresh();
        var io = Play(host);
        // Messages from the local player are already applied locally, so receiving them again must
        // change nothing.
        var me = From(PhotonNetwork.LocalPlayer);
        io.NetworkGame.ReceiveBlock(3, 70, 3, 7, 0, 0, 0, 0, me);
        io.NetworkGame.ReceiveObject(1, 5.5f, 70f, 5.5f, 0f, "", 77, me);
        io.NetworkGame.ReceivePlayerKick("alice", me);
        Assert.Equal(0, io.World.GetBlock(3, 70, 3).ID);
        Assert.Null(io.ObjectMachine.FindObjectByID(77));
        Assert.True(PhotonNetwork.InRoom);

        var bob = new Player("bob");
        PhotonNetwork.CurrentRoom.AddPlayer(bob);
        // A kick from a player who is not master is ignored, even when it names this client.
        io.NetworkGame.ReceivePlayerKick("alice", From(bob));
        Engine.Frames(2);
        Assert.True(PhotonNetwork.InRoom);
        PhotonNetwork.SetMasterClient(bob);
        io.NetworkGame.ReceivePlayerKick("eve", From(bob));
        Engine.Frame();
        // A master kicking someone else only shows a notice here.
        Assert.Contains("bob выгнал игрока eve", TestHost.Screen);
        io.NetworkGame.ReceivePlayerKick("alice", From(bob));
        // Being kicked by the master returns this client to the menu with the "Вас выгнали" alert.
        Assert.True(TestHost.Until(() => Object.FindObjectOfType<MenuIO>() != null && TestHost.Shows("Вас выгнали")));
        Assert.False(PhotonNetwork.InRoom);
    }

    [Fact]
    public void AnUnplannedDisconnectAlertsAndKeepsTheSceneUntilTheOwnerLeaves()
    {
        using var host = Fresh();
        var io = Play(host);
        // Simulates a connection drop with ServerTimeout as the cause; the alert shows that cause
        // in brackets.
        PhotonNetwork.Drop(DisconnectCause.ServerTimeout);
        Assert.True(TestHost.Until(() => TestHost.Shows("Сетевая ошибка")));
        Assert.True(io.NetworkGame.hasNetworkError);
        Engine.Frames(5);
        // Five frames later the game scene is still the same one, so the world is not lost on an
        // unplanned disconnect.
        Assert.Same(io, Object.FindObjectOfType<GameIO>());
        Assert.Contains("Отключен от сервера (ServerTimeout)", TestHost.Screen);
        // The owner's quit goes through the save dialog.
        TestHost.Click("Выйти");
        TestHost.Click("Выйти без сохранения");
        Assert.True(TestHost.Until(() => Object.FindObjectOfType<MenuIO>() != null));
    }

    [Fact]
    public void AFullServerIsSkippedAndAFullRoomCannotBeJoined()
    {
        using var host = Fresh();
        // A two-slot room with two players is full.
        PhotonNetwork.AddRoom(App1, "Башня*1*std_9", 2, new Player("bob"), new Player("eve"));
        PhotonNetwork.AddRoom(App2, "Остров*1*std_9", 10, new Player("joe"), new Player("ann"), new Player("tom"));
        // Server 2's three players reach its MaxCcu of 3, so it counts as full.
        PhotonNetwork.MaxCcu[App2] = 3;
        SignIn(host);
        OpenNetworkWindow();
        Assert.True(TestHost.Until(() => NetworkEngine.ServerConnected && TestHost.Shows("Башня") && TestHost.Shows("Карты онлайн")));
        // The full server shows 100 online, and server 1 (3 online) is chosen instead.
        Assert.Equal("1:3 2:100", string.Join(" ", NetworkEngine.ServersList.Select(s => $"{s.ID}:{s.Online}")));
        Assert.Equal(1, NetworkEngine.CurrentServer.ID);
        Assert.Contains("2/2", TestHost.Screen);
        // "Играть" is disabled because the listed room is full.
        Assert.False(GUI.Screen.Single(c => c.Text == "Играть" && c.Kind == "Button").Enabled);
    }
}
