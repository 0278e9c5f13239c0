// The host's part: builds the objects each scene of the game holds, with their inspector fields set,
// as the engine would load them from the scene files, and registers the object prefabs.
using System;
using System.Linq;
using Forge;
using GeoEngine;
using Photon.Pun;
using UnityEngine;

/// <summary>
/// Builds each scene's objects in code and sets their fields by direct assignment, so a field left
/// unset here stays at its default. The prefab paths registered below are the same strings the
/// scenes pass to Resources.Load, such as "Chunk", "Member" and "Sky/Bird".
/// </summary>
public static class Scenes
{
    /// <summary>Registers the builders of scenes 0 to 3 and the prefabs.</summary>
    public static void Register()
    {
        // Each scene number from App is paired with the method that builds it. Program calls
        // Register before its first Engine.LoadSceneNow, so the pairs are registered before any
        // scene is built.
        Engine.RegisterScene(App.LauncherScene, Launcher);
        Engine.RegisterScene(App.MenuScene, Menu);
        Engine.RegisterScene(App.GameScene, Game);
        Engine.RegisterScene(App.TestScene, TestBench);
        Prefabs();
    }

    /// <summary>
    /// Each camera is tagged MainCamera and gets its own AudioListener. With a parent, SetParent's
    /// false keeps the identity local transform, so the camera sits at the parent's origin and
    /// turns with it.
    /// </summary>
    private static GameObject Camera(string name, Transform parent = null)
    {
        var go = new GameObject(name) { tag = "MainCamera" };
        go.AddComponent<Camera>();
        go.AddComponent<AudioListener>();
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }

    /// <summary>
    /// Launcher, Menu and Game each end with this call; the test bench gets no console.
    /// </summary>
    private static void Console() => new GameObject("DebugConsole").AddComponent<DebugConsole>();

    public static void Launcher()
    {
        Camera("Main Camera");
        new GameObject("Launcher").AddComponent<LauncherIO>();
        Console();
    }

    public static void Menu()
    {
        // In the menu, the main camera also carries MenuCameraRotation. One Menu object holds the
        // PhotonView beside NetworkMenu and MenuIO.
        Camera("Main Camera").AddComponent<MenuCameraRotation>();
        var menu = new GameObject("Menu");
        menu.AddComponent<PhotonView>();
        menu.AddComponent<NetworkMenu>();
        menu.AddComponent<MenuIO>();
        Console();
    }

    public static void Game()
    {
        // The prefab is loaded by the name "Chunk", the same name Prefabs registers with a builder
        // that adds the Chunk component.
        var world = new GameObject("GeoEngine").AddComponent<World>();
        world._chunkPrefab = Resources.Load<GameObject>("Chunk");

        var sky = new GameObject("SkyEngine");
        var skyScript = sky.AddComponent<SkyEngine.Sky>();
        skyScript.World = world;
        // The four children are made by name and then found back with transform.Find. A name
        // changed in this array must also change in the Find calls, or Find yields null and
        // .gameObject throws.
        foreach (var name in new[] { "Stars", "GiantCenter", "MoonCenter", "SunCenter" })
            new GameObject(name).transform.SetParent(sky.transform, false);
        skyScript.Stars = sky.transform.Find("Stars").gameObject;
        skyScript.GiantCenter = sky.transform.Find("GiantCenter").gameObject;
        skyScript.MoonCenter = sky.transform.Find("MoonCenter").gameObject;
        skyScript.SunCenter = sky.transform.Find("SunCenter").gameObject;
        // Giant, Moon and Sun each hang under their own centre object rather than directly under
        // the sky.
        skyScript.Giant = Child(skyScript.GiantCenter, "Giant");
        skyScript.Moon = Child(skyScript.MoonCenter, "Moon");
        skyScript.Sun = Child(skyScript.SunCenter, "Sun");
        skyScript.Sun.AddComponent<Light>().type = LightType.Directional;
        // Reflection fills six public fields of Sky by name, each with a new Material named after
        // its field; for example, the field Clouds gets a Material named "Clouds". A name with no
        // public field makes GetField return null, and SetValue then throws.
        foreach (var m in new[] { "SkyBlend", "Clouds", "Glow", "StarsBlend", "Cover", "BlendedSky" })
            typeof(SkyEngine.Sky).GetField(m).SetValue(skyScript, new Material { name = m });
        skyScript.Weather0 = Resources.Load<Texture>("Sky/Weather0");
        skyScript.Weather1 = Resources.Load<Texture>("Sky/Weather1");
        var skyCamera = Child(sky, "SkyCamera");
        skyCamera.AddComponent<Camera>();
        skyCamera.AddComponent<SkyEngine.SkyCamera>();
        // The three spawners load their prefabs from the Sky paths that Prefabs registers;
        // "Sky/Bird" is registered with no builder.
        var environment = Child(sky, "SkyEnvironment");
        environment.AddComponent<SkyEngine.SkyEnvironment>();
        environment.AddComponent<SkyEngine.RainController>();
        environment.AddComponent<SkyEngine.SnowController>();
        environment.AddComponent<SkyEngine.BirdSpawner>().Bird = Resources.Load<GameObject>("Sky/Bird");
        environment.AddComponent<SkyEngine.MeteorSpawner>().Meteor = Resources.Load<GameObject>("Sky/Meteor");
        environment.AddComponent<SkyEngine.LightningSpawner>().Lightning = Resources.Load<GameObject>("Sky/Lightning");

        // The player starts at (0, 80, 0), tagged "Player", with CharacterController and
        // CharacterMotor on the same object as PlayerUnit.
        var player = new GameObject("Player") { tag = "Player" };
        player.transform.position = new Vector3(0, 80, 0);
        player.AddComponent<CharacterController>();
        player.AddComponent<CharacterMotor>();
        var unit = player.AddComponent<PlayerUnit>();
        // Only PlayerCamera is a child of the player and stays enabled. FreeCamera, with
        // MouseOrbit, and PreviewCamera are top-level objects whose Camera components start
        // disabled.
        unit.PlayerCamera = Camera("PlayerCamera", player.transform).GetComponent<Camera>();
        unit.FreeCamera = Camera("FreeCamera").GetComponent<Camera>();
        unit.FreeCamera.gameObject.AddComponent<MouseOrbit>();
        unit.FreeCamera.enabled = false;
        unit.PreviewCamera = Camera("PreviewCamera").GetComponent<Camera>();
        unit.PreviewCamera.enabled = false;
        // WeaponPivot and FlashLight hang under PlayerCamera, so they follow the camera's pitch as
        // well as the player's yaw.
        unit.WeaponPivot = Child(unit.PlayerCamera.gameObject, "WeaponPivot");
        unit.FlashLight = Child(unit.PlayerCamera.gameObject, "FlashLight").AddComponent<Light>();
        // Two separate AudioSources are added to the player object, so each field holds its own
        // source.
        unit.UnderWaterSound = player.AddComponent<AudioSource>();
        unit.StairsSound = player.AddComponent<AudioSource>();
        player.AddComponent<FPS>();
        var game = player.AddComponent<GameIO>();
        // The player body turns on MouseX and its camera on MouseY, which splits yaw from pitch.
        // Both delegates read game.MouseLookEnabled and Settings.MouseSensitivity each time they
        // are invoked, so a later change to either takes effect without rewiring.
        foreach (var (look, axes) in new[] { (player, MouseLook.RotationAxes.MouseX), (unit.PlayerCamera.gameObject, MouseLook.RotationAxes.MouseY) })
        {
            var mouseLook = look.AddComponent<MouseLook>();
            mouseLook.axes = axes;
            mouseLook.Enabled = () => game.MouseLookEnabled;
            mouseLook.Sensitivity = () => Settings.MouseSensitivity;
        }
        // Only Selector gets a child body with a MeshRenderer; AddSelector and EditorSelector are
        // empty top-level objects.
        game.Selector = new GameObject("Selector");
        game.SelectorBody = Child(game.Selector, "SelectorBody");
        game.SelectorBody.AddComponent<MeshRenderer>();
        game.AddSelector = new GameObject("AddSelector");
        game.EditorSelector = new GameObject("EditorSelector");
        game.GreenSelector = new Material { name = "GreenSelector" };
        game.RedSelector = new Material { name = "RedSelector" };

        // NetworkGame receives the player, its GameIO and the "Member" prefab, whose builder in
        // Prefabs adds NetworkMember and its children.
        var network = new GameObject("NetworkGame");
        network.AddComponent<PhotonView>();
        var net = network.AddComponent<NetworkGame>();
        net.Player = player;
        net.GameIO = game;
        net.Member = Resources.Load<GameObject>("Member");
        Console();
    }

    /// <summary>
    /// The test bench has only a camera and FGUITest, without the DebugConsole the other scenes
    /// add.
    /// </summary>
    public static void TestBench()
    {
        Camera("Main Camera");
        new GameObject("FGUITest").AddComponent<FGUITest>();
    }

    /// <summary>
    /// With worldPositionStays false, the child keeps its identity local transform, so it sits at
    /// the parent's origin with the parent's rotation and scale.
    /// </summary>
    private static GameObject Child(GameObject parent, string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    private static void Prefabs()
    {
        Engine.RegisterPrefab("Chunk", go => go.AddComponent<Chunk>());
        Engine.RegisterPrefab("Member", go =>
        {
            // A member gets a ThirdPerson child with its controller, a FlashLight child, and a
            // PlayerName child that carries TextMesh, MeshRenderer and PlayerName together.
            var member = go.AddComponent<NetworkMember>();
            member.ThirdPerson = Child(go, "ThirdPerson");
            member.ThirdPerson.AddComponent<ThirdPersonController>();
            member.FlashLight = Child(go, "FlashLight").AddComponent<Light>();
            var name = Child(go, "PlayerName");
            name.AddComponent<TextMesh>();
            name.AddComponent<MeshRenderer>();
            name.AddComponent<PlayerName>();
        });
        // The default object gets the same body as the named objects, but it is built outside the
        // Objects helper, so it is never set inactive, and it always gets a plain ObjectBehaviour.
        Engine.RegisterPrefab("Objects/Default", go => { Body(go); go.AddComponent<ObjectBehaviour>(); });
        Engine.RegisterPrefab("Sky/Bird", null);
        Engine.RegisterPrefab("Sky/Meteor", go => go.AddComponent<SkyEngine.Meteor>());
        Engine.RegisterPrefab("Sky/Lightning", go =>
        {
            go.AddComponent<Light>();
            go.AddComponent<AudioSource>().clip = new AudioClip { name = "Thunder", length = 3 };
            Child(go, "Body").AddComponent<MeshRenderer>();
            // Find("Body") returns the child that Child created on the line above, so
            // Lightning.Body is that object with the MeshRenderer.
            go.AddComponent<SkyEngine.Lightning>().Body = go.transform.Find("Body").gameObject;
        });
        // Each of the four weapon paths, such as "Weapons/Pistol", gets a builder that adds only a
        // Weapon component.
        foreach (var w in new[] { "Pistol", "AutomaticRifle", "RapidActionRifle", "SniperRifle" })
            Engine.RegisterPrefab("Weapons/" + w, go => go.AddComponent<Weapon>());
        // The named object prefabs are registered last, after the chunk, member, sky and weapon
        // prefabs.
        GameObjects();
    }

    // ---- the object prefabs that ObjectPrototypes names: each tagged with its name (ObjectMachine finds
    // prototypes by tag), a renderer and a box collider the mouse ray hits, and the behaviour its use
    // handler looks for ----

    private static Mesh _box;

    /// <summary>
    /// Every body gets its own Material named after the object, but all bodies share one Box mesh
    /// for MeshFilter and MeshCollider. The mesh is built on the first call, and a change to _box
    /// reaches every object.
    /// </summary>
    private static GameObject Body(GameObject go)
    {
        go.tag = go.name;
        go.AddComponent<MeshRenderer>().sharedMaterial = new Material { name = go.name };
        if (_box == null)
        {
            _box = new Mesh { name = "Box" };
            var v = new Vector3[8];
            // Bits 0, 1 and 2 of i pick the x, y and z corner, each (bit - 0.5) * 0.9, so the box
            // spans -0.45 to 0.45 on every axis; i = 5 (binary 101) gives (0.45, -0.45, 0.45).
            for (var i = 0; i < 8; i++) v[i] = new Vector3((i & 1) - 0.5f, ((i >> 1) & 1) - 0.5f, ((i >> 2) & 1) - 0.5f) * 0.9f;
            _box.vertices = v;
            // Thirty-six indices make twelve triangles, two for each of the cube's six faces.
            _box.triangles = new[] { 0, 1, 3, 0, 3, 2, 4, 6, 7, 4, 7, 5, 0, 4, 5, 0, 5, 1, 2, 3, 7, 2, 7, 6, 0, 2, 6, 0, 6, 4, 1, 5, 7, 1, 7, 3 };
        }
        go.AddComponent<MeshFilter>().sharedMesh = _box;
        go.AddComponent<MeshCollider>().sharedMesh = _box;
        return go;
    }

    /// <summary>
    /// Each name is registered under folder + name, for example "Objects/Prefabs/DoorObj/" +
    /// "Door2Obj". kind may be null for objects with only a body and the default behaviour.
    /// </summary>
    private static void Objects(string folder, Action<GameObject> kind, params string[] names)
    {
        foreach (var name in names)
            Engine.RegisterPrefab(folder + name, go =>
            {
                // Built inactive, so the behaviours wake with their fields set.
                go.SetActive(false);
                Body(go);
                kind?.Invoke(go);
                // GetComponent also finds subclasses, so if kind added a behaviour derived from
                // ObjectBehaviour, no plain one is added beside it.
                if (go.GetComponent<ObjectBehaviour>() == null) go.AddComponent<ObjectBehaviour>();
                go.SetActive(true);
            });
    }

    private static void GameObjects()
    {
        // P and P2 are the two prefab folders. A folder may be passed more than once with
        // different kinds, as LightObj, TreeObj and WindowObj are.
        const string P = "Objects/Prefabs/", P2 = "Objects/Prefabs2/";
        Objects(P + "BedObj/", null, "BedObj", "Bed2Obj");
        Objects(P + "BedtableObj/", null, "BedtableObj", "Bedtable2Obj");
        Objects(P + "ChairObj/", null, "ChairObj", "Chair2Obj");
        Objects(P + "CupboardObj/", null, "CupboardObj", "Cupboard2Obj");
        Objects(P + "DoorObj/", Door, "DoorObj", "Door2Obj", "Door3Obj", "Door4Obj", "Door5Obj", "Door6Obj");
        Objects(P + "NewYear/", null, "Gift1Obj", "Gift2Obj", "Gift3Obj", "Gift4Obj", "SnowmanObj");
        Objects(P + "GrassObj/", go => { go.AddComponent<Grass>(); Child(go, "Blade").AddComponent<GrassController>(); }, "GrassObj");
        Objects(P + "LightObj/", Lamp, "LightObj", "Light2Obj", "Light3Obj");
        Objects(P + "PumpkinObj/", Lamp, "PumpkinObj");
        // FluentLightObj shares the LightObj folder but takes FluentLamp instead of Lamp.
        Objects(P + "LightObj/", FluentLamp, "FluentLightObj");
        Objects(P + "RailingObj/", Railing, "RailingObj", "Railing2Obj");
        Objects(P + "ShelfObj/", null, "ShelfObj");
        Objects(P + "TableObj/", null, "TableObj", "Table2Obj");
        Objects(P + "TreeObj/", null, "TreeObj", "Tree2Obj", "Tree4Obj", "Tree5Obj", "PalmObj");
        // Tree3Obj alone among the trees gets SpruceLamps, with two lamp groups as children.
        Objects(P + "TreeObj/", go =>
        {
            var lamps = go.AddComponent<SpruceLamps>();
            lamps.Lamps0 = Child(go, "Lamps0");
            lamps.Lamps1 = Child(go, "Lamps1");
        }, "Tree3Obj");
        // WindowObj gets the same DoorController setup as the doors; the other windows are plain.
        Objects(P + "WindowObj/", Door, "WindowObj");
        Objects(P + "WindowObj/", null, "Window2Obj", "Window3Obj", "Window4Obj", "Window5Obj", "Window6Obj", "Window7Obj");
        Objects(P + "DuckObj/", go => { go.AddComponent<AudioSource>().clip = new AudioClip { name = "Quack", length = 0.5f }; go.AddComponent<DuckObj>(); }, "DuckObj");
        // Each sign's SignObj._textMesh is a TextMeshPro on its own "Text" child.
        Objects(P + "SignObj/", go => go.AddComponent<SignObj>()._textMesh = Child(go, "Text").AddComponent<TMPro.TextMeshPro>(),
            "SignObj", "Sign2Obj", "Sign3Obj", "Sign4Obj", "Sign5Obj", "Sign6Obj",
            "WallSignObj", "WallSign2Obj", "WallSign3Obj", "WallSign4Obj", "WallSign5Obj", "WallSign6Obj");
        // The stairs' collider, added by Body, is set as a trigger, so stairs do not block bodies
        // the way the other colliders do.
        Objects(P + "StairsObj/", go => { go.GetComponent<MeshCollider>().isTrigger = true; go.AddComponent<StairsObj>(); }, "StairsObj", "Stairs2Obj");
        Objects(P + "Physical/", go => { go.AddComponent<Rigidbody>(); go.AddComponent<PhysicalBehaviour>(); },
            "BoxObj", "FootballObj", "BasketBallObj", "BilliardBallObj", "TennisBallObj");
        Objects(P + "CarObj/", Car, "CarObj", "Car2Obj", "Car3Obj", "Car4Obj", "Car5Obj", "Car6Obj", "Car7Obj", "Car8Obj");
        Objects(P + "SpawnObj/", go => go.AddComponent<SpawnObj>(), "SpawnObj", "SpawnBlueObj", "SpawnRedObj");
        // The radius passed to Explosive is 8 for NuclearObj, 3 for TNTObj and 2 for GrenadeObj.
        Objects(P + "Explosive/", go => Explosive(go, 8), "NuclearObj");
        Objects(P + "Explosive/", go => Explosive(go, 3), "TNTObj");
        Objects(P + "Explosive/", go => Explosive(go, 2), "GrenadeObj");
        Objects(P2 + "Clock/", null, "ClockObj");
        Objects(P2 + "ModernFurniture/", null, "ModernTableObj", "ModernChairObj", "ModernChair2Obj", "ModernChair3Obj");
        Objects(P2 + "Toilet/", null, "ToiletObj");
        Objects(P2 + "Sink/", null, "SinkObj");
        Objects(P2 + "Piano/", null, "PianoObj");
        Objects(P2 + "TrafficBarriers/", null, "TrafficBarrierObj", "TrafficBarrier2Obj", "TrafficBarrier3Obj");
        Objects(P2 + "Barrels/", null, "BarrelBlueObj", "BarrelRedObj");
        Objects(P2 + "Flag/", go =>
        {
            var flag = go.AddComponent<Flag>();
            flag.CanvasPivot = Child(go, "CanvasPivot").transform;
            flag.Canvas = Child(flag.CanvasPivot.gameObject, "Canvas").AddComponent<MeshRenderer>();
            flag.material = new Material { name = "Flag" };
            // Six 2 by 2 textures named "Flags/Flag0" to "Flags/Flag5" fill flags; each is cast to
            // Texture, so the array's element type is Texture.
            flag.flags = Enumerable.Range(0, 6).Select(i => (Texture)new Texture2D(2, 2) { name = "Flags/Flag" + i }).ToArray();
        }, "FlagObj");
    }

    /// <summary>
    /// The collider and Animation sit on the DoorCenter child, not on the door root, and both clips
    /// last 0.5 seconds.
    /// </summary>
    private static void Door(GameObject go)
    {
        var center = Child(go, "DoorCenter");
        center.AddComponent<BoxCollider>();
        center.AddComponent<Animation>();
        var door = go.AddComponent<DoorController>();
        door.DoorCenter = center;
        door.OpenAnim = new AnimationClip { name = "DoorOpen", length = 0.5f };
        door.CloseAnim = new AnimationClip { name = "DoorClose", length = 0.5f };
    }

    /// <summary>
    /// Serves the lights and the pumpkin: a Light child, a Glass child with a renderer, and
    /// separate on and off materials.
    /// </summary>
    private static void Lamp(GameObject go)
    {
        var lamp = go.AddComponent<LightControl>();
        lamp.L = Child(go, "Light").AddComponent<Light>();
        lamp.Glass = Child(go, "Glass");
        lamp.Glass.AddComponent<MeshRenderer>();
        lamp.OnMat = new Material { name = "LampOn" };
        lamp.OffMat = new Material { name = "LampOff" };
    }

    private static void FluentLamp(GameObject go)
    {
        var lamp = go.AddComponent<FluentLightControl>();
        lamp.L = Child(go, "Light").AddComponent<Light>();
        lamp.Glass = Child(go, "Glass");
        lamp.Glass.AddComponent<MeshRenderer>();
        // Select's index names the materials Lamp0 to Lamp3, coloured red, green, blue and yellow
        // in that order.
        lamp.Colors = new[] { Color.red, Color.green, Color.blue, Color.yellow }.Select((c, i) => new Material { name = "Lamp" + i, color = c }).ToArray();
        lamp.OffMat = new Material { name = "LampOff" };
    }

    private static void Railing(GameObject go)
    {
        // The eight wings are children Wing0 to Wing7, kept in index order in the Wings array.
        go.AddComponent<RailingController>().Wings = Enumerable.Range(0, 8).Select(i => Child(go, "Wing" + i)).ToArray();
    }

    private static void Car(GameObject go)
    {
        go.AddComponent<Rigidbody>();
        go.AddComponent<PhysicalBehaviour>();
        go.AddComponent<UnityStandardAssets.Vehicles.Car.CarUserControl>();
        var car = go.AddComponent<CarObj>();
        // Paint0, Paint1 and Paint2 are red, blue and white.
        car.Colors = new[] { Color.red, Color.blue, Color.white }.Select((c, i) => new Material { name = "Paint" + i, color = c }).ToArray();
        car.ColoredElements = new Renderer[] { Child(go, "CarBody").AddComponent<MeshRenderer>() };
        car.Lights = new[] { Child(go, "HeadLightL").AddComponent<Light>(), Child(go, "HeadLightR").AddComponent<Light>() };
        car.OriginalLightMat = new Material { name = "CarLightOff" };
        car.LightMat = new Material { name = "CarLightOn" };
        var lights = Child(go, "LightGlass").AddComponent<MeshRenderer>();
        // The light glass starts with the same Material instance stored as OriginalLightMat.
        lights.sharedMaterials = new[] { car.OriginalLightMat };
        car.LightElements = new Renderer[] { lights };
        car.PlayerSpawn = Child(go, "PlayerSpawn").transform;
    }

    /// <summary>
    /// The Explosion child is switched off at build time while Body stays active; the beep clip
    /// lasts 1 second and the explosion clip 3.
    /// </summary>
    private static void Explosive(GameObject go, int radius)
    {
        go.AddComponent<AudioSource>();
        var bomb = go.AddComponent<ExplosiveObj>();
        bomb.Radius = radius;
        bomb.Body = Child(go, "Body");
        bomb.Explosion = Child(go, "Explosion");
        bomb.Explosion.SetActive(false);
        bomb.BeepSound = new AudioClip { name = "Beep", length = 1 };
        bomb.ExplosionSound = new AudioClip { name = "Explosion", length = 3 };
    }
}
