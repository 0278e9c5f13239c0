// The host's part: builds the objects each scene of the game holds, with their inspector fields set,
// as the engine would load them from the scene files, and registers the object prefabs.
using Forge;
using GeoEngine;
using Photon.Pun;
using UnityEngine;

public static class Scenes
{
    /// <summary>Registers the builders of scenes 0 to 3 and the prefabs.</summary>
    public static void Register()
    {
        Engine.RegisterScene(App.LauncherScene, Launcher);
        Engine.RegisterScene(App.MenuScene, Menu);
        Engine.RegisterScene(App.GameScene, Game);
        Engine.RegisterScene(App.TestScene, TestBench);
        Prefabs();
    }

    private static GameObject Camera(string name, Transform parent = null)
    {
        var go = new GameObject(name) { tag = "MainCamera" };
        go.AddComponent<Camera>();
        go.AddComponent<AudioListener>();
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }

    private static void Console() => new GameObject("DebugConsole").AddComponent<DebugConsole>();

    public static void Launcher()
    {
        Camera("Main Camera");
        new GameObject("Launcher").AddComponent<LauncherIO>();
        Console();
    }

    public static void Menu()
    {
        Camera("Main Camera").AddComponent<MenuCameraRotation>();
        var menu = new GameObject("Menu");
        menu.AddComponent<PhotonView>();
        menu.AddComponent<NetworkMenu>();
        menu.AddComponent<MenuIO>();
        Console();
    }

    public static void Game()
    {
        var world = new GameObject("GeoEngine").AddComponent<World>();
        world._chunkPrefab = Resources.Load<GameObject>("Chunk");

        var sky = new GameObject("SkyEngine");
        var skyScript = sky.AddComponent<SkyEngine.Sky>();
        skyScript.World = world;
        foreach (var name in new[] { "Stars", "GiantCenter", "MoonCenter", "SunCenter" })
            new GameObject(name).transform.SetParent(sky.transform, false);
        skyScript.Stars = sky.transform.Find("Stars").gameObject;
        skyScript.GiantCenter = sky.transform.Find("GiantCenter").gameObject;
        skyScript.MoonCenter = sky.transform.Find("MoonCenter").gameObject;
        skyScript.SunCenter = sky.transform.Find("SunCenter").gameObject;
        skyScript.Giant = Child(skyScript.GiantCenter, "Giant");
        skyScript.Moon = Child(skyScript.MoonCenter, "Moon");
        skyScript.Sun = Child(skyScript.SunCenter, "Sun");
        skyScript.Sun.AddComponent<Light>().type = LightType.Directional;
        foreach (var m in new[] { "SkyBlend", "Clouds", "Glow", "StarsBlend", "Cover", "BlendedSky" })
            typeof(SkyEngine.Sky).GetField(m).SetValue(skyScript, new Material { name = m });

        var player = new GameObject("Player") { tag = "Player" };
        player.transform.position = new Vector3(0, 80, 0);
        player.AddComponent<CharacterController>();
        player.AddComponent<CharacterMotor>();
        var unit = player.AddComponent<PlayerUnit>();
        unit.PlayerCamera = Camera("PlayerCamera", player.transform).GetComponent<Camera>();
        unit.FreeCamera = Camera("FreeCamera").GetComponent<Camera>();
        unit.FreeCamera.gameObject.AddComponent<MouseOrbit>();
        unit.FreeCamera.enabled = false;
        unit.PreviewCamera = Camera("PreviewCamera").GetComponent<Camera>();
        unit.PreviewCamera.enabled = false;
        unit.WeaponPivot = Child(unit.PlayerCamera.gameObject, "WeaponPivot");
        unit.FlashLight = Child(unit.PlayerCamera.gameObject, "FlashLight").AddComponent<Light>();
        unit.UnderWaterSound = player.AddComponent<AudioSource>();
        unit.StairsSound = player.AddComponent<AudioSource>();
        player.AddComponent<FPS>();
        var game = player.AddComponent<GameIO>();
        game.Selector = new GameObject("Selector");
        game.SelectorBody = Child(game.Selector, "SelectorBody");
        game.SelectorBody.AddComponent<MeshRenderer>();
        game.AddSelector = new GameObject("AddSelector");
        game.EditorSelector = new GameObject("EditorSelector");
        game.GreenSelector = new Material { name = "GreenSelector" };
        game.RedSelector = new Material { name = "RedSelector" };

        var network = new GameObject("NetworkGame");
        network.AddComponent<PhotonView>();
        var net = network.AddComponent<NetworkGame>();
        net.Player = player;
        net.GameIO = game;
        net.Member = Resources.Load<GameObject>("Member");
        Console();
    }

    public static void TestBench()
    {
        Camera("Main Camera");
        new GameObject("FGUITest").AddComponent<FGUITest>();
    }

    private static GameObject Child(GameObject parent, string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    private static void Prefabs()
    {
        Engine.RegisterPrefab("Chunk", go => go.AddComponent<Chunk>());
        Engine.RegisterPrefab("Member", go => go.AddComponent<NetworkMember>());
        Engine.RegisterPrefab("Objects/Default", go => go.AddComponent<ObjectBehaviour>());
    }
}
