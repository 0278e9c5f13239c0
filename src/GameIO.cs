/*
 * Runs one play session of a block-building world. Start finds the world, sky, player and network
 * parts in the scene and builds the menu objects. It then loads the map, either from the map API
 * or, in a room with other players, from NetworkGame. Global.MapData is the shared store:
 * DeserializeMapData fills World, ObjectMachine, Sky and Player from it, and SerializeMapData
 * writes them back before SaveMap uploads it. Each frame, Update casts the centre-screen ray for
 * building and handles hotkeys that move Router between GameState values. OnGUI then draws
 * whatever screen that state and the nested MenuSection select.
 */
using UnityEngine;
using Photon.Pun;
using Forge;
using GeoEngine;
using System;

public class GameIO : MonoNavigator<GameState>
{
    /// <summary>
    /// When set, DrawGameMenu draws only this view in place of every menu section. Its close
    /// callback sets it back to null, which returns to the section still held in MenuSection.
    /// </summary>
    IEntityView EntityView;
    /// <summary>
    /// Selector marks the block or object under the ray. SelectorBody is the part that takes an
    /// object's rotation and the red or green material. AddSelector marks the cell where a new
    /// block would go.
    /// </summary>
    public GameObject Selector;
    public GameObject SelectorBody;
    public GameObject AddSelector;
    /// <summary>
    /// EditorSelector is stretched in Update into a box between editor points A and B. It is scaled
    /// to zero outside the Editor inventory section.
    /// </summary>
    public GameObject EditorSelector;
    /// <summary>
    /// UpdateSelectorMaterials changes the alpha on these materials themselves every frame. Every
    /// renderer that uses them pulses together.
    /// </summary>
    public Material GreenSelector;
    public Material RedSelector;

    /// <summary>
    /// These are the current selections. They are passed by ref to Inventory.UpdateInput and
    /// Inventory.Draw, which may change them. A Shift+rotate on a block also sets BlockID.
    /// </summary>
    [HideInInspector] public int BlockID = 1;
    [HideInInspector] public int Shape;
    [HideInInspector] public int ObjectID = 1;
    [HideInInspector] public int WeaponID = 1;

    /// <summary>
    /// Set by the rotate key on an object. Update keeps the state at ObjectSelect while this is
    /// non-null and returns to Main once it is null.
    /// </summary>
    GameObject SelectedObject;

    /* FREE VIEW */
    [HideInInspector] public bool HUDEnabled = true;
    /// <summary>
    /// Update recomputes this every frame: it is true only in Main with the chat closed. UpdateRay
    /// runs first in the frame, so it reads the previous frame's value.
    /// </summary>
    [HideInInspector] public bool RayEnabled = true;

    /* MENU SYSTEM */
    [HideInInspector] public GameMenuState MenuSection;

    /* GAME MODES */
    [HideInInspector] public GameModeState GameMode;
    [HideInInspector] public GlobalGameModeState GlobalGameMode;

    /* CONTROL */
    [HideInInspector] public bool MouseLookEnabled = false;

    /* OBJECTS */
    [HideInInspector] public GeoEngine.World World;
    /// <summary>
    /// These four are resolved in Start by scene lookups. LoadMap and UpdateRay rely on them being
    /// set.
    /// </summary>
    [HideInInspector] public SkyEngine.Sky Sky;
    [HideInInspector] public PlayerUnit Player;
    [HideInInspector] public NetworkGame NetworkGame;
    [HideInInspector] public FPS FPS;

    /* LOADING */
    public WorldLoading Loading;

    /* SETTINGS DIALOG */
    public Settings Settings;

    /* STORE DIALOG */
    public Store Store;

    /* BANK MENU */
    public Bank Bank;

    /* VK SUBSCRIPTIONS MENU */
    public VKSubscriptions VKSubscriptions;

    /* USER VIEW SCREEN */
    public UserView Statistics;

    /* INVENTORY */
    public Inventory Inventory;

    /* OBJECT MACHINE */
    public ObjectMachine ObjectMachine;

    /* PLAYERS LIST */
    public PlayersList PlayersList;

    /* INFO SCREEN */
    public Info Info;

    /* BUG REPORT SCREEN */
    public BugReport BugReport;

    /* ALERT SYSTEM */
    AlertHost AlertHost;

    /* CHAT */
    public Chat Chat;

    /* WORLD SETUP */
    public WorldSetupMenu WorldSetupMenu;

    /* UNDER WATER */
    [HideInInspector] public bool isUnderWater;
    /// <summary>
    /// isUnderWater is tested at the camera position and tints the screen in OnGUI. isFloating is
    /// tested at this object's own position.
    /// </summary>
    [HideInInspector] public bool isFloating;

    /* DESTROYING */
    float DestroyProgress;
    /// <summary>
    /// DestroyProgress, declared above, grows while the left button is held and triggers a break
    /// once it passes 1; OnGUI draws it as a bar. Both hover flags are cleared at the start of
    /// every UpdateRay and only drive the HUD hint labels.
    /// </summary>
    bool isObjectHover;
    bool isInteractiveObject;

    /* SKY UPDATE */
    float SkyUpdateTimer;

    /* SIGN EDITOR */
    [HideInInspector] public string SignText = "";
    /// <summary>
    /// The SignEdit window edits SignText. Its OK button applies the text to Sign and sends it as
    /// the object's state, and it does nothing while Sign is null.
    /// </summary>
    [HideInInspector] public SignObj Sign;

    /* CAR CONTROLL */
    [HideInInspector] public GameObject ControlledCar;

    /// <summary>
    /// Picks the source of the map data. The network path is used when in multiplayer with another
    /// player present. Otherwise the saved map.Data from the API is used, or an empty new map when
    /// MapID is 0.
    /// </summary>
    private void LoadMap()
    {
        // Shows the loading screen first, so any text that OnMapGetError puts into Loading.Info is
        // visible.
        Nav(GameState.Loading);

        // When the local player is alone in the room, this condition fails and the map loads from
        // saved data exactly as in single-player.
        if (Global.IsMultiplayer && NetworkGame.Players.Length > 1)
        {
            if (Global.MapID != 0)
            {
                // The map's metadata still comes from the API, but its contents come from
                // NetworkGame.RequestMap and not from map.Data.
                APIMethods.GetMap(Global.MapID, true, map =>
                {
                    Global.CurrentMap = map;
                    NetworkGame.RequestMap((mapData) =>
                    {
                        try
                        {
                            // The raw string is split on the '¡' separator into a KeySet, which
                            // becomes the shared Global.MapData read by DeserializeMapData.
                            Global.MapData = KeySet.Parse(mapData, '¡');
                            // Unlike the single-player path, the result is not checked and no Nav
                            // follows here.
                            DeserializeMapData();
                        }
                        catch (Exception ex)
                        {
                            // The report carries the exception, the map's ID and title, and a
                            // shortened copy of the raw data from MapDataStripped.
                            OnMapGetError(String.Format("{0}\n\nMapID: {1} MapName: {2}\n\n{3}", ex, map.ID, map.Title, MapDataStripped(mapData)));
                        }
                    },
                    delegate
                    {
                        // A failed RequestMap is both reported and offered as a Retry alert. Retry
                        // restarts LoadMap from the top, so the API metadata is fetched again too.
                        OnMapGetError("Невозможно получить карту");
                        Alert("Ошибка", "Невозможно получить карту", AlertButtons.Retry, () =>
                        {
                            LoadMap();
                        });
                    });
                }, OnMapGetError);
            }
        }
        else
        {

            if (Global.MapID != 0)
            {
                // The true argument is passed straight to APIMethods.GetMap. OnMapGetError also
                // serves as its error callback.
                APIMethods.GetMap(Global.MapID, true, map =>
                {
                    try
                    {
                        Global.CurrentMap = map;
                        Global.MapData = KeySet.Parse(map.Data, '¡');
                        // Data with a WorldData key is playable and goes to Main. Data without one
                        // is treated as a new map and sent to SetupNewMap.
                        if (DeserializeMapData()) Nav(GameState.Main); else SetupNewMap();

                    }
                    catch (Exception ex)
                    {
                        OnMapGetError(String.Format("{0}\n\nMapID: {1} MapName: {2}\n\n{3}", ex, map.ID, map.Title, MapDataStripped(map.Data)));
                    }
                }, OnMapGetError);
            }
            else
            {
                // With MapID 0 a blank Map object is used. In single-player, SetupNewMap then
                // always opens world setup.
                Global.CurrentMap = new Map();
                SetupNewMap();
            }

        }
    }

    /// <summary>
    /// Reports a load failure three ways: as text on the loading screen, in the log, and as a bug
    /// report tagged with the current menu state, game state and multiplayer flag. It does not
    /// change the state, so the loading screen stays up.
    /// </summary>
    void OnMapGetError(string error)
    {
        Loading.Info = error;

        Debug.Log("OnMapGetError: " + error);

        // Каждая ошибка записывается в location определенным образом
        string location = String.Format("CLASS: {0}; MENU_STATE: {1}; GAME_STATE: {2}; MP: {3}", this.GetType().Name, MenuSection, Router.State, Global.IsMultiplayer);

        WebAPI.Bugs.Report(location, error, delegate (bool state)
        {
            Debug.Log(String.Format("Bug report ({0}): {1}", state, location));
        });
    }

    /// <summary>
    /// Shortens long map data for error reports by keeping the first and last limit/2 characters
    /// around a marker with the full length. Example: 1000 characters with limit 300 gives the
    /// first 150, " [CUT] 1000 [/CUT] ", and the last 150. A string of 299 is returned whole.
    /// </summary>
    string MapDataStripped(string data, int limit = 300)
    {
        if (data.Length < limit) return data;
        return String.Format("{0} [CUT] {1} [/CUT] {2}", data.Substring(0, limit / 2), data.Length, data.Substring(data.Length - limit / 2));
    }


    /// <summary>
    /// The upload is retried on failure up to 50 more times, for 51 attempts in all, before onError
    /// receives the last error. A serialization exception is reported, and nothing is uploaded.
    /// </summary>
    void SaveMap(Action<bool> onDone, Action<string> onError, int iteration = 0)
    {

        // Runs on every attempt, retries included, so the loading state is set again on each one.
        Nav(GameState.Loading);
        try
        {
            // Writes the current world into the existing Global.MapData before it is turned into a
            // string. A failure here stops the save before any upload.
            SerializeMapData();
        }
        catch (Exception ex)
        {
            onError?.Invoke(ex.ToString());
            return;
        }

        if (Global.CurrentMap != null)
        {
            // The map's Data is replaced by the whole serialized KeySet. It is uploaded with
            // Global.MapThumbnail, which Update captures when the menu key is pressed in Main.
            Global.CurrentMap.Data = Global.MapData.ToString();
            APIMethods.SaveMap(Global.CurrentMap, Global.MapThumbnail, 
            delegate (bool state)
            {
                // A false state from the server goes to onDone, not onError; the callers show
                // their own alert for it.
                onDone?.Invoke(state);
            }, 
            delegate (string error)
            {
                // Each retry calls SaveMap again and so serializes the world again. A retry
                // uploads the state at that moment, not the first snapshot.
                if (iteration < 50)
                {
                    Debug.Log("SaveMap error: " + error);
                    SaveMap(onDone, onError, iteration + 1);
                }
                else
                {
                    onError?.Invoke(error);
                }
            });
        }

    }

    /// <summary>
    /// Loads Global.MapData into the four systems, in this order, only when the data holds a
    /// WorldData key. Without that key nothing is touched and false is returned, which LoadMap
    /// takes to mean a new map.
    /// </summary>
    public bool DeserializeMapData()
    {
        if (Global.MapData.HasKey("WorldData"))
        {
            World.DeserializeData(Global.MapData);
            // LoadObjects runs as a coroutine over later frames, so true is returned before all
            // objects exist.
            StartCoroutine(ObjectMachine.LoadObjects(Global.MapData));
            Sky.LoadData(Global.MapData);
            Player.Load(Global.MapData);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Writes the four systems in the same order DeserializeMapData reads them. The writes go into
    /// whatever KeySet Global.MapData holds at the time.
    /// </summary>
    public void SerializeMapData()
    {
        World.SerializeData(Global.MapData);
        ObjectMachine.SaveObjects(Global.MapData);
        Sky.SaveData(Global.MapData);
        Player.Save(Global.MapData);
    }

    /// <summary>
    /// Called from OnGUI in the GameMenu state. Each section is a separate if, not else-if. So a
    /// callback that changes MenuSection can let a later section in this list draw in the same
    /// pass, as when Settings closes to Main.
    /// </summary>
    public void DrawGameMenu()
    {
        // No current map counts as not owned. This decides whether the fourth main button is Save
        // or Quit.
        bool isMapOwned = Global.CurrentMap?.IsOwned() ?? false;

        FGUI.DrawColor(FGUI.ScreenRect, new Color(0, 0, 0, 0.8f));

        if (EntityView == null)
        {
            if (MenuSection == GameMenuState.Settings)
            {
                Settings.Draw(delegate
                {
                    MenuSection = GameMenuState.Main;
                });
            }

            if (MenuSection == GameMenuState.SaveDialog)
            {
                UI.BeginWindow(300, 220, "Сохранение", delegate
                {
                    MenuSection = GameMenuState.Main;
                });

                if (FGUI.Button(UI.Rect(0, 0, UI.WindowWidth, 50), "Сохранить", ButtonStyle.Primary))
                {
                    // Switches to the Loading section so the spinner shows while SaveMap runs.
                    MenuSection = GameMenuState.Loading;
                    SaveMap(delegate (bool state)
                    {
                        if (state == true)
                        {
                            MenuSection = GameMenuState.Main;
                            Nav(GameState.Main);
                        }
                        else
                        {
                            Alert("Ошибка", "Не удалось корректно сохранить карту. Попробуйте еще раз.", AlertButtons.OK);
                        }
                        // Extra data is saved after every completed upload, whether the server
                        // reported success or not.
                        APIMethods.SaveExtraData();
                    }, onError);
                }

                if (FGUI.Button(UI.Rect(0, 55, UI.WindowWidth, 50), "Сохранить и выйти", ButtonStyle.Primary))
                {
                    MenuSection = GameMenuState.Loading;
                    SaveMap(delegate (bool state)
                    {
                        if (state == true)
                        {
                            // Save and exit leaves for the menu only when the server reports
                            // success.
                            LoadMenuScene();
                        }
                        else
                        {
                            Alert("Ошибка", "Не удалось корректно сохранить карту. Попробуйте еще раз.", AlertButtons.OK);
                        }
                        APIMethods.SaveExtraData();
                    }, onError);
                }

                if (FGUI.Button(UI.Rect(0, 110, UI.WindowWidth, 50), "Выйти без сохранения", ButtonStyle.Red))
                {
                    LoadMenuScene();
                    APIMethods.SaveExtraData();
                }

                UI.EndWindow();

                // Shared by both save buttons. It receives a serialization error or the last
                // upload error after all retries.
                void onError(string text)
                {
                    Alert("Ошибка сохранения", text, AlertButtons.OK);
                }
            }


            if (MenuSection == GameMenuState.Store)
            {
                // The first callback closes the store and returns to play; the second opens the
                // bank.
                Store.Draw(delegate
                {
                    MenuSection = GameMenuState.Main;
                    Nav(GameState.Main);
                }, delegate
                {
                    MenuSection = GameMenuState.Bank;
                });
            }

            if (MenuSection == GameMenuState.Bank)
            {
                // The bank links back to Main, to the store and to the subscriptions section. That
                // section's close returns to the bank.
                Bank.Draw(delegate
                {
                    MenuSection = GameMenuState.Main;
                }, delegate
                {
                    MenuSection = GameMenuState.Store;
                }, delegate
                {
                    MenuSection = GameMenuState.Subscriptions;
                });
            }

            if (MenuSection == GameMenuState.Subscriptions)
            {
                VKSubscriptions.Draw(delegate
                {
                    MenuSection = GameMenuState.Bank;
                });
            }


            if (MenuSection == GameMenuState.Info)
            {
                Info.Draw(delegate
                {
                    MenuSection = GameMenuState.Main;
                });
            }

            if (MenuSection == GameMenuState.Bug)
            {
                BugReport.Draw(delegate
                {
                    MenuSection = GameMenuState.Main;
                });

            }

            if (MenuSection == GameMenuState.Loading)
            {
                // Animated with real time, not scaled time, because Update stops time in
                // single-player while the menu is open.
                UI.Preloader(new Rect(Screen.width / 2 - 30, Screen.height / 2 - 30, 60f, 60f), UIResources.Preloader, Time.realtimeSinceStartup);
            }


            if (MenuSection == GameMenuState.Main)
            {
                if (Global.CurrentMap != null) Maps.DrawMapWidget(new Rect(Screen.width - 410, 10, 400, 60), Global.CurrentMap);

                // Four 100-pixel squares with 10-pixel gaps, centred as a 430-pixel row. On a
                // 1280-wide screen their left edges are at 425, 535, 645 and 755.
                Rect SlimButton1 = new Rect(Screen.width / 2 - 215, Screen.height / 2 - 50, 100, 100);
                Rect SlimButton2 = new Rect(Screen.width / 2 - 105, Screen.height / 2 - 50, 100, 100);
                Rect SlimButton3 = new Rect(Screen.width / 2 + 5, Screen.height / 2 - 50, 100, 100);
                Rect SlimButton4 = new Rect(Screen.width / 2 + 115, Screen.height / 2 - 50, 100, 100);

                if (DrawMenuButton(SlimButton1, UIResources.Play, "Продолжить")) Nav(GameState.Main);

                if (DrawMenuButton(SlimButton2, UIResources.Store, "Магазин")) Navigate(GameMenuState.Store);

                if (DrawMenuButton(SlimButton3, UIResources.Settings, "Настройки")) Navigate(GameMenuState.Settings);

                if (isMapOwned)
                {
                    if (DrawMenuButton(SlimButton4, UIResources.Save, "Сохранить")) Navigate(GameMenuState.SaveDialog);
                }
                else
                {
                    // Players who do not own the map get a Quit button in place of Save.
                    if (DrawMenuButton(SlimButton4, UIResources.Quit, "Выйти"))
                    {
                        LoadMenuScene();
                        APIMethods.SaveExtraData();
                    }
                }

                UI.Tooltip(new Rect(10, Screen.height - 50f, 40f, 40f), "Полный экран", TooltipSide.Top);
                if (FGUI.Button(new Rect(10, Screen.height - 50f, 40f, 40f), UIResources.Fullscreen, ButtonStyle.None))
                {
                    Helpers.ToggleFullscreen();
                }


                UI.Tooltip(new Rect(60, Screen.height - 50f, 40f, 40f), "Управление", TooltipSide.Top);
                if (FGUI.Button(new Rect(60, Screen.height - 50f, 40f, 40f), UIResources.Info, ButtonStyle.None))
                {
                    Navigate(GameMenuState.Info);
                }

                UI.Tooltip(new Rect(110, Screen.height - 50f, 40f, 40f), "Статистика", TooltipSide.Top);
                if (FGUI.Button(new Rect(110, Screen.height - 50f, 40f, 40f), UIResources.Statistics, ButtonStyle.None))
                {
                    // The profile is fetched asynchronously. Only when it arrives does the user
                    // view replace the menu through EntityView.
                    APIMethods.GetUser(Secure.ID, delegate (UserExtraEntity user_)
                    {
                        Navigate(new UserView(user: user_));
                    }, delegate (string error)
                    {
                        Alert("Ошибка получения профиля", error, AlertButtons.OK);
                    });
                }

                UI.Tooltip(new Rect(160, Screen.height - 50f, 40f, 40f), "Нашли баг?", TooltipSide.Top);
                if (FGUI.Button(new Rect(160, Screen.height - 50f, 40f, 40f), UIResources.Bug, ButtonStyle.None))
                {
                    Navigate(GameMenuState.Bug);
                }
            }

            // Uses an empty "SlimButton" GUI.Button as the click area. The icon is inset 16 pixels
            // on each side (68 pixels in a 100 square), with a 3-pixel underline on hover and a
            // tooltip.
            bool DrawMenuButton(Rect rect, Texture texture, string Tooltip)
            {
                bool clicked = GUI.Button(rect, "", "SlimButton");
                UI.Draw(new Rect(rect.x + 16, rect.y + 16, rect.width - 32, rect.height - 32), texture);
                if (UI.Hover(rect)) UI.Draw(new Rect(rect.x, rect.y + rect.height - 3, rect.width, 3), UIResources.White);
                UI.Tooltip(rect, Tooltip, TooltipSide.Top);
                return clicked;
            }
        }
        else
        {
            EntityView.Draw(delegate
            {
                EntityView = null;
            });
        }
    }

    public void Navigate(GameMenuState state)
    {
        MenuSection = state;
    }

    public void Navigate(IEntityView view)
    {
        EntityView = view;
    }

    /// <summary>
    /// Runs every frame from Update. It places the selectors from a centre-screen ray, then applies
    /// destroy, place, rotate and interact actions, or in the Editor section sets the selection
    /// points. With no main camera it returns at once and skips the alpha pulse at the end.
    /// </summary>
    public void UpdateRay()
    {
        if (Camera.main == null) return;

        isObjectHover = false;
        isInteractiveObject = false;

        if (RayEnabled)
        {
            RaycastHit hit;
            // The ray starts at the screen centre, where the crosshair is drawn, and reaches at
            // most 5 units.
            if (Physics.Raycast(Camera.main.ScreenPointToRay(new Vector3(Screen.width / 2, Screen.height / 2, 0)), out hit, 5))
            {
                // Chunks and objects are told apart by collider tag. For a hit that is neither,
                // position and AddPosition stay at zero.
                bool hitisChunk = hit.collider.CompareTag("Chunk");
                bool hitisObject = ObjectMachine.IsObject(hit.collider.tag);

                Vector3 position = Vector3.zero;
                Vector3 AddPosition = Vector3.zero;

                if (hitisChunk)
                {
                    // The hit point is nudged 0.02 into the struck block so Floor picks that
                    // block. Example: a top face at y=3.0 gives 2.98, so block 2. A bottom face at
                    // y=3.0 needs no nudge: Floor(3.0)=3 is already the block above. That is why x
                    // and y shift only on positive normals, while z shifts both ways.
                    Vector3 offset = hit.normal / 2f;

                    float ofx = offset.x > 0 ? offset.x * 0.04f : 0;
                    float ofy = offset.y > 0 ? offset.y * 0.04f : 0;
                    float ofz = offset.z * 0.04f;

                    position = hit.point - new Vector3(ofx, ofy, ofz);
                    Selector.transform.position = new Vector3(Mathf.Floor(position.x), Mathf.Floor(position.y), Mathf.Floor(position.z));
                    SelectorBody.transform.rotation = Quaternion.identity;

                    // Half a unit out along the normal lands in the empty neighbouring cell. For a
                    // top face at y=3.0 this is 3.5, so cell 3.
                    AddPosition = hit.point + (hit.normal / 2f);
                    AddSelector.transform.position = new Vector3(Mathf.Floor(AddPosition.x), Mathf.Floor(AddPosition.y), Mathf.Floor(AddPosition.z));
                }
                else if (hitisObject)
                {
                    Transform objectTransform = hit.collider.transform;
                    GameObject obj = hit.collider.gameObject;

                    // For objects the selector is set half a unit below the object's position on
                    // each axis and takes its rotation. AddSelector is one normal step beyond it.
                    float transformx = objectTransform.position.x - 0.5f,
                          transformy = objectTransform.position.y - 0.5f,
                          transformz = objectTransform.position.z - 0.5f;

                    Selector.transform.position = new Vector3(transformx, transformy, transformz);
                    SelectorBody.transform.rotation = Quaternion.Euler(objectTransform.eulerAngles.x, objectTransform.eulerAngles.y, objectTransform.eulerAngles.z);

                    AddSelector.transform.position = new Vector3(transformx, transformy, transformz) + hit.normal;

                    ObjectBehaviour beh = obj.GetComponent<ObjectBehaviour>();
                    if (beh != null)
                    {
                        isInteractiveObject = beh.IsInteractive;
                    }


                    isObjectHover = true;
                }

                // Besides the result, this colours the selector red or green every frame.
                bool MyCollision = IsPlayerColliding(); /* Коллизия с игроком */

                // Actions fire on key release, once per click, not while held.
                bool PlaceKeyPressed = Input.GetKeyUp(KeyCode.Mouse1) || Input.GetKeyUp(KeyCode.F);
                bool RotateKeyPressed = Input.GetKeyUp(KeyCode.Mouse2) || Input.GetKeyUp(KeyCode.G);

                // In modes 0 and 1 a break happens when the held progress passes 1. Mode 1 fills
                // in 0.35 s, about 21 frames at 60 fps; other values take 0.7 s. Mode 2 breaks on
                // each left-button release.
                bool DestroyKeyPressed = DestroyProgress > 1f;

                if (Settings.DestroyType == 2)              /* Ручная разбомка */
                {
                    DestroyKeyPressed = Input.GetKeyUp(KeyCode.Mouse0);
                }
                else
                {
                    if (Input.GetKey(KeyCode.Mouse0))
                        DestroyProgress += Time.deltaTime / (Settings.DestroyType == 1 ? 0.35f : 0.7f); /* Автоматическая разбомка */
                    else
                        DestroyProgress = 0;
                }

                // Both permissions stay true in single-player. Only the multiplayer branch narrows
                // them.
                bool hasBuildPermissions = true;
                bool hasInteractPermissions = true;

                if (Global.IsMultiplayer)
                {
                    hasBuildPermissions = NetworkGame.GetPlayerBuildAccess(PhotonNetwork.LocalPlayer);

                    // A player without build access can still use objects, unless the prototype is
                    // PrivateInteractive; then only the map's owner can.
                    if (hitisObject && !hasBuildPermissions)
                    {
                        ObjectPrototype proto = ObjectMachine.GetObjectPrototype(hit.collider.tag);
                        if (proto != null && proto.PrivateInteractive) hasInteractPermissions = Global.CurrentMap.IsOwned();
                    }

                    // The refusal message is posted only when an action key fires, giving one chat
                    // line per attempt.
                    if ((!hasBuildPermissions && hitisChunk) || (!hasInteractPermissions && hitisObject))
                    {
                        if (PlaceKeyPressed || DestroyKeyPressed || RotateKeyPressed)
                        {
                            Chat.Push(new ChatMessage("", "У вас нет разрешения на строительство", ChatMessageType.ServerError));
                        }
                    }
                }


                // In the Editor section, clicks set selection points and never change the world.
                if (Inventory.Section != InventoryState.Editor)
                {
                    if (DestroyKeyPressed)
                    {
                        // Progress is reset whether or not the action is allowed, so without
                        // build rights a held button is refused once per break, not every frame.
                        DestroyProgress = 0;
                        if (hasBuildPermissions)
                        {
                            // Breaking happens only in Build mode, even with permission.
                            if (GameMode == GameModeState.Build)
                            {
                                if (hitisChunk)
                                {
                                    int x = Mathf.FloorToInt(position.x),
                                        y = Mathf.FloorToInt(position.y),
                                        z = Mathf.FloorToInt(position.z);

                                    if (World.CanBuild(x, y, z))
                                    {
                                        // Destroying writes ID 0 with zero rotation and shape, and
                                        // the same zeros go to the network.
                                        World.SetBlock(x, y, z, 0, new Offset3());
                                        NetworkGame.SendBlock(x, y, z, 0, 0, 0, 0, 0);
                                        Global.ExtraData.BlocksDestroyed++;
                                    }
                                }
                                else if (hitisObject)
                                {
                                    GameObject hitObject = hit.collider.gameObject;

                                    // The object is removed locally for any hit. The destroy
                                    // message is sent only when it carries an ObjectBehaviour, yet
                                    // the counter rises either way.
                                    ObjectMachine.DestroyObject(hitObject);

                                    ObjectBehaviour beh = hitObject.GetComponent<ObjectBehaviour>();
                                    if (beh != null)
                                    {
                                        NetworkGame.SendObjectDestroy(beh.ID);
                                    }
                                    Global.ExtraData.ObjectsDestroyed++;
                                }
                            }
                        }
                    }
                    else if (PlaceKeyPressed)
                    {
                        // Placing needs build access and a target cell that no player stands in.
                        if (hasBuildPermissions && !MyCollision)
                        {
                            if (Inventory.Section == InventoryState.Blocks)
                            {
                                // The block's rotation comes from this object's transform and the
                                // face that was hit.
                                Offset3 rotor = World.GetBlockRotor(transform, hit.normal);

                                int x = Mathf.FloorToInt(AddPosition.x),
                                    y = Mathf.FloorToInt(AddPosition.y),
                                    z = Mathf.FloorToInt(AddPosition.z);

                                if (World.CanBuild(x, y, z))
                                {
                                    // The local block and the network message both use the
                                    // prototype's forced shape, so receivers get the same block.
                                    int shape = Shape;
                                    BlockPrototype prototype = Prototypes.GetBlockByID(BlockID);
                                    if (prototype != null) if (prototype.forcedShape >= 0) shape = prototype.forcedShape;

                                    World.SetBlock(x, y, z, (byte)BlockID, rotor, (byte)shape);
                                    NetworkGame.SendBlock(x, y, z, BlockID, rotor.x, rotor.y, rotor.z, shape);
                                    Global.ExtraData.BlocksCreated++;
                                }

                            }
                            else if (Inventory.Section == InventoryState.Objects)
                            {
                                // Objects are placed only against chunk faces, never on other
                                // objects.
                                if (hitisChunk && !hitisObject)
                                {
                                    
                                    // x and z are centred in the cell, and y keeps the raw height
                                    // so the object rests where the ray hit. Example: a side hit
                                    // at y=3.2 stays 3.2, or becomes 3.5 with Shift or Z held.
                                    float x = Mathf.Floor(AddPosition.x) + 0.5f;
                                    float y = AddPosition.y;
                                    float z = Mathf.Floor(AddPosition.z) + 0.5f;

                                    if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.Z))
                                        y = Mathf.Floor(AddPosition.y) + 0.5f;

                                    Vector3 blockData = new Vector3(x, y, z);

                                    // The player's yaw is snapped to a multiple of 90: 130° gives
                                    // round(1.44)=1, so 90°.
                                    float objectRotation = Mathf.Round(transform.rotation.eulerAngles.y / 90f) * 90f;

                                    ObjectPrototype prototype = ObjectMachine.GetObjectPrototype(ObjectID);

                                    if (prototype.IsPurchased() && ObjectMachine.CanPlace(prototype, blockData))
                                    {
                                        ObjectBehaviour obj = ObjectMachine.CreateObject(prototype, blockData, objectRotation);
                                        
                                        // The created object's ID and State are sent, so other
                                        // players build the same instance.
                                        NetworkGame.SendObject(ObjectID, blockData.x, blockData.y, blockData.z, objectRotation, obj.State, obj.ID);
                                        Global.ExtraData.ObjectsCreated++;
                                    }
                                }
                            }

                        }

                        // Interaction runs on the same key press after any placement. It depends
                        // only on interact permission, so one click can both place and interact.
                        if (hasInteractPermissions)
                        {
                            if (hitisObject)
                            {
                                ObjectBehaviour ob = hit.collider.gameObject.GetComponent<ObjectBehaviour>();
                                if (ob != null && ob.IsInteractive)
                                {
                                    ob.Interact();
                                    // The state is sent after Interact, so receivers get the new
                                    // state.
                                    NetworkGame.SendObjectState(ob.ID, ob.State);
                                }
                            }
                        }
                    }
                    else if (RotateKeyPressed)
                    {
                        if (hasBuildPermissions)
                        {
                            // Update sees the non-null SelectedObject next frame and switches to
                            // ObjectSelect.
                            if(hitisObject) SelectedObject = hit.collider.gameObject;

                            if (hitisChunk)
                            {
                                int x = Mathf.FloorToInt(position.x),
                                            y = Mathf.FloorToInt(position.y),
                                            z = Mathf.FloorToInt(position.z);

                                // Shift with the rotate key copies the aimed block's ID into
                                // BlockID. ID 0 is ignored.
                                if (Input.GetKey(KeyCode.LeftShift))
                                {
                                    Block block = World.GetBlock(x, y, z);
                                    if (block.ID != 0) BlockID = block.ID;
                                }
                                else
                                {
                                    if(!MyCollision && World.CanBuild(x, y, z))
                                    {
                                        // RotateBlock returns the new rotation, and that value is
                                        // broadcast.
                                        Offset3 offset = World.RotateBlock(x, y, z);
                                        NetworkGame.SendRotateBlock(x, y, z, offset.x, offset.y, offset.z);
                                    }
                                }
                            }
                        }
                    }




                }
                else
                {
                    // Both points use AddPosition, the empty cell beside the aimed face. Left
                    // release sets A and right release sets B.
                    int x = Mathf.FloorToInt(AddPosition.x), y = Mathf.FloorToInt(AddPosition.y), z = Mathf.FloorToInt(AddPosition.z);
                    Offset3 pnt = new Offset3(x, y, z);


                    if (Input.GetKeyUp(KeyCode.Mouse0))
                    {
                        Inventory.SelectionA = pnt;
                        Chat.Push(new ChatMessage("", string.Format("Создана точка A ({0},{1},{2})", x, y, z), ChatMessageType.ServerWarning));
                    }
                    else if (Input.GetKeyUp(KeyCode.Mouse1))
                    {
                        Inventory.SelectionB = pnt;
                        Chat.Push(new ChatMessage("", string.Format("Создана точка B ({0},{1},{2})", x, y, z), ChatMessageType.ServerWarning));
                    }
                }



            }
            else
            {
                // Nothing within reach: the selectors are parked away and any destroy progress is
                // dropped.
                ResetSelector();
            }
        }
        else
        {
            ResetSelector();
        }

        UpdateSelectorMaterials();
    }

    /// <summary>
    /// For every object tagged Player, two points half a unit above and below its position are
    /// floored and compared with AddSelector's position. Example: a player at (3.4, 5.9, 7.2)
    /// covers cells (3,6,7) and (3,5,7), so an AddSelector at (3,5,7) collides. Players are
    /// searched by tag on every call.
    /// </summary>
    public bool IsPlayerColliding()
    {
        GameObject[] players = GameObject.FindGameObjectsWithTag("Player");
        Vector3 addSelectorPos = AddSelector.transform.position;

        foreach (GameObject player in players)
        {
            Vector3 TopComponent = player.transform.position + new Vector3(0, 0.5f, 0);
            Vector3 BottomComponent = player.transform.position + new Vector3(0, -0.5f, 0);

            bool TopCol =
            Mathf.Floor(TopComponent.x) == addSelectorPos.x &&
            Mathf.Floor(TopComponent.y) == addSelectorPos.y &&
            Mathf.Floor(TopComponent.z) == addSelectorPos.z;

            bool BottomCol =
            Mathf.Floor(BottomComponent.x) == addSelectorPos.x &&
            Mathf.Floor(BottomComponent.y) == addSelectorPos.y &&
            Mathf.Floor(BottomComponent.z) == addSelectorPos.z;

            if (TopCol || BottomCol)
            {
                SetRedSelector();
                return true;
            }

        }
        SetGreenSelector();

        return false;
    }

    public void ResetSelector()
    {
        // The selectors are moved to a far point instead of disabled. Zeroing the progress means
        // looking away restarts a break.
        Selector.transform.position = new Vector3(5000, 0, 5000);
        AddSelector.transform.position = new Vector3(5000, 0, 5000);

        DestroyProgress = 0f;
    }

    public void SetGreenSelector()
    {
        SelectorBody.GetComponent<Renderer>().sharedMaterial = GreenSelector;
    }

    public void SetRedSelector()
    {
        SelectorBody.GetComponent<Renderer>().sharedMaterial = RedSelector;
    }

    public void UpdateSelectorMaterials()
    {
        // Alpha swings between 0.5 and 1 as (sin(3t)+1)/2 goes from 0 to 1, a period of about 2.09
        // seconds. Both materials need an _Alpha property.
        float alphaval = Mathf.Lerp(0.5f, 1, (Mathf.Sin(Time.realtimeSinceStartup * 3) + 1) / 2);

        GreenSelector.SetFloat("_Alpha", alphaval);
        RedSelector.SetFloat("_Alpha", alphaval);
    }

    /// <summary>
    /// Drawn in the Custom state. OpenCustomSection sets it, and CloseCustomSection clears it and
    /// returns to Main.
    /// </summary>
    public ICustomSection CustomSection { get; set; }

    /// <summary>
    /// False while World is not yet found or not yet generated.
    /// </summary>
    public bool IsReady => World?.IsGenerated ?? false;

    #region Unity Engine

    /// <summary>
    /// Scene objects are found by name, and the menu objects are created here, replacing any
    /// inspector values. All of this, including AlertHost, must exist before LoadMap, whose
    /// callbacks use NetworkGame, World and Alert.
    /// </summary>
    void Start()
    {
        Core.Start();
        World = GameObject.Find("GeoEngine").GetComponent<GeoEngine.World>();
        Sky = GameObject.Find("SkyEngine").GetComponent<SkyEngine.Sky>();
        Player = GetComponent<PlayerUnit>();
        NetworkGame = GameObject.Find("NetworkGame").GetComponent<NetworkGame>();
        FPS = GetComponent<FPS>();

        Loading = new WorldLoading(this);

        Settings = new Settings();
        Store = new Store(this);
        Bank = new Bank();
        VKSubscriptions = new VKSubscriptions();

        Inventory = new Inventory();
        ObjectMachine = new ObjectMachine();
        PlayersList = new PlayersList();
        Info = new Info();
        BugReport = new BugReport(this);

        Chat = new Chat(this);
        WorldSetupMenu = new WorldSetupMenu(this);


        Router.Nav(GameState.Loading);
        MenuSection = GameMenuState.Main;

        GameMode = GameModeState.Build;
        GlobalGameMode = GlobalGameModeState.Sandbox;

        AlertHost = AddAlertHost();

        LoadMap();
    }

    /// <summary>
    /// Runs before OnGUI each frame. It settles the state, time, cursor, mouse look and selector
    /// visibility that OnGUI and the next UpdateRay read.
    /// </summary>
    void Update()
    {
        Helpers.Update();
        // The key is the sum of the menu section and game state values shifted left 8 bits:
        // section 2 with state 3 gives 5<<8 = 1280.
        FGUI.PushState(((int)MenuSection + (int)(Router.State)) << 8);

        UpdateRay(); /* Лучей*/

        if (Global.IsMultiplayer)
        {
            // Multiplayer sends the sky state once the timer passes 5 seconds, then restarts the
            // timer.
            SkyUpdateTimer += Time.deltaTime; /* Синхронизация неба */
            if (SkyUpdateTimer > 5)
            {
                NetworkGame.SendSkyState();
                SkyUpdateTimer = 0f;
            }
        }

        GameState state = Router.State;

        /* ObjectSelect Mode */
        if (state != GameState.ObjectSelect)
        {
            if (SelectedObject != null)
            {
                Router.Nav(GameState.ObjectSelect);
            }
        }
        else
        {
            if (SelectedObject == null) Router.Nav(GameState.Main);
        }

        /* Selector Visibility */
        if (HUDEnabled && Inventory.Section != InventoryState.Weapons)
        {
            Selector.SetActive(true);
        }
        else
        {
            Selector.SetActive(false);
        }

        /* Cursor Visibility */
        if (
                (state == GameState.Main) ||
                (state == GameState.CarControl)
            )
        {
            // SwitchCursor gets false only in Main or CarControl with the chat closed. In every
            // other case it gets true.
            if (Chat.Extended)
            {
                Helpers.SwitchCursor(true);
            }
            else
            {
                Helpers.SwitchCursor(false);
            }
        }
        else
        {
            Helpers.SwitchCursor(true);
        }

        /* Time */
        if (!Global.IsMultiplayer)
        {
            // Single-player stops time in every state not listed here, menus included. Multiplayer
            // stops it only during world setup and generation.
            if (
                (state == GameState.Main) ||
                (state == GameState.Inventory) ||
                (state == GameState.ObjectSelect) ||
                (state == GameState.Custom) ||
                (state == GameState.CarControl)
            )
            {
                Helpers.NormalTime();
            }
            else
            {
                Helpers.StopTime();
            }
        }
        else
        {
            if (state == GameState.WorldSetup || state == GameState.Generation)
            {
                Helpers.StopTime();
            }
            else
            {
                Helpers.NormalTime();
            }
        }

        /* Mouselook & Ray */
        if ((state == GameState.Main) && !Chat.Extended)
        {
            MouseLookEnabled = true;
            RayEnabled = true;
        }
        else
        {
            // Mouse look stays on while driving, but the build ray is off.
            MouseLookEnabled = state == GameState.CarControl;
            RayEnabled = false;
        }

        /* Game Menu */
        if (!Chat.Extended && ((state == GameState.Main) || (state == GameState.GameMenu)))
        {
            if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.M))
            {
                // The thumbnail is taken on key down, while still in Main. The menu only opens on
                // key up, so its overlay is not in the 120×120 image.
                if (Camera.main != null && state == GameState.Main)
                {
                    ScreenCapture sc = new ScreenCapture();
                    Global.MapThumbnail = sc.MakeScreenshot(Camera.main, 120, 120);
                    if (Global.CurrentMap.IsOwned()) Global.CurrentMap.SetThumbnail(Global.MapThumbnail);
                }
            }

            if (Input.GetKeyUp(KeyCode.Escape) || Input.GetKeyUp(KeyCode.M))
            {
                // Key release toggles between Main and the game menu.
                if (state != GameState.Main) Router.Nav(GameState.Main); else Router.Nav(GameState.GameMenu);
            }
        }

        /* Inventory */
        if (!Chat.Extended && ((state == GameState.Main) || (state == GameState.Inventory)))
        {
            if (Input.GetKeyUp(KeyCode.E))
            {
                if (state != GameState.Main) Router.Nav(GameState.Main); else Router.Nav(GameState.Inventory);
            }
        }

        // E in CarControl clears ControlledCar and does not change the state here.
        if (state == GameState.CarControl && !Chat.Extended)
        {
            if (Input.GetKeyUp(KeyCode.E))
            {
                ControlledCar = null;
            }
        }

        /* Players List */
        if (!Chat.Extended && ((state == GameState.Main) || (state == GameState.PlayersList)))
        {
            if (Input.GetKeyUp(KeyCode.Tab))
            {
                if (state != GameState.Main) Router.Nav(GameState.Main); else Router.Nav(GameState.PlayersList);
            }
        }

        /* Chat */
        if (!Chat.Extended && ((state == GameState.Main) || (state == GameState.CarControl)))
        {
            // On key down: the Enter that sends a message closes the chat on its key down, and its key up must not open it again.
            if (Input.GetKeyDown(KeyCode.T) || Input.GetKeyDown(KeyCode.Return))
            {
                // The guard requires a closed chat, so this toggle can only open it.
                Chat.Extended = !Chat.Extended;
            }
        }

        /* Hotkeys */
        if (state == GameState.Main && !Chat.Extended)
        {
            if (Input.GetKeyUp(KeyCode.F1) || Input.GetKeyUp(KeyCode.U))
            {
                HUDEnabled = !HUDEnabled;
            }

            if (Input.GetKeyUp(KeyCode.R))
            {
                Player.Respawn();
            }

            /* Screenshot */
            if (Input.GetKeyUp(KeyCode.P))
            {
                if (Camera.main != null)
                {
                    ScreenCapture sc = new ScreenCapture();

                    // A full-resolution capture is stored for the Screenshot screen, which OnGUI
                    // draws next.
                    ScreenCapture.CurrentScreenshot = sc.MakeScreenshot(Camera.main, Screen.width, Screen.height);

                    Router.Nav(GameState.Screenshot);

                    Debug.Log("Screenshot data: " + ScreenCapture.EncodeTexture(ScreenCapture.CurrentScreenshot).Length + " symbols");
                }
            }

            // Inventory hotkeys can change the current selections only in Main.
            Inventory.UpdateInput(ref BlockID, ref ObjectID, ref WeaponID);
        }

        /* World Generation State */
        if (World.IsStarted)
        {
            // While the world is generating, the state is forced to Generation every frame. On the
            // first frame after generation finishes, the player is loaded, with an empty KeySet if
            // there is no map data, and the state goes to Main.
            if (!World.IsGenerated)
            {
                Router.Nav(GameState.Generation);
            }
            else if (state == GameState.Generation)
            {
                Player.Load(Global.MapData ?? new KeySet());
                Router.Nav(GameState.Main);
            }
        }

        /* Update Under Water State */
        if (Camera.main != null)
        {
            isUnderWater = World.IsBoundingWater(Camera.main.transform.position);
        }
        else
        {
            isUnderWater = false;
        }

        isFloating = World.IsBoundingWater(transform.position);

        /* Update Objects Display Logic */
        if (state != GameState.Generation && Time.frameCount % 15 == 0)
        {
            ObjectMachine.UpdateChunksDisplay(World);
            ObjectMachine.UpdateObjectsDisplay();
        }

        /* Player Card sync in Multiplayer */
        if (Global.IsMultiplayer && Time.frameCount % 60 == 0)
        {
            // The local player card is pushed every 60th frame.
            NetworkGame.SetPlayerCard(PhotonNetwork.LocalPlayer, Global.User.Card);
        }

        /* Editor Inventory Map Editor Updates */
        if (EditorSelector != null)
        {
            if (Inventory.Section == InventoryState.Editor)
            {
                Offset3 selectionA = Inventory.SelectionA;
                Offset3 selectionB = Inventory.SelectionB;


                // The box is placed only when all six coordinates are non-zero. Its centre is the
                // midpoint and its size the difference plus 0.05. Example: A (2,5,3) and B (6,5,9)
                // give centre (4,5,6) and scale (4.05, 0.05, 6.05).
                if (selectionA.x != 0 && selectionA.y != 0 && selectionA.z != 0 && selectionB.x != 0 && selectionB.y != 0 && selectionB.z != 0)
                {
                    float xm = (selectionA.x + selectionB.x) / 2.0f;
                    float ym = (selectionA.y + selectionB.y) / 2.0f;
                    float zm = (selectionA.z + selectionB.z) / 2.0f;

                    float w = Math.Abs(selectionA.x - selectionB.x);
                    float h = Math.Abs(selectionA.y - selectionB.y);
                    float d = Math.Abs(selectionA.z - selectionB.z);

                    EditorSelector.transform.position = new Vector3(xm, ym, zm);
                    EditorSelector.transform.localScale = new Vector3(w + 0.05f, h + 0.05f, d + 0.05f);
                }
            }
            else
            {
                EditorSelector.transform.localScale = Vector3.zero;
            }
        }


    }

    /// <summary>
    /// Draws in layers by the state read once at the top. The underwater tint comes first, then the
    /// screen for the current state, then the HUD and dialogs. The resource loader and tooltips
    /// come last, so they sit above everything.
    /// </summary>
    void OnGUI()
    {
        GUI.skin = UIResources.CommonSkin;

        GameState GameState = Router.State;

        NicknameUI.Draw();

        /* UnderWater */
        if (isUnderWater)
        {
            // Drawn before everything else, so all later UI stays untinted.
            FGUI.DrawColor(FGUI.ScreenRect, new Color(0.3f, 0.3f, 0.6f, 0.5f));
            FGUI.DrawBlur(FGUI.ScreenRect, 3);
        }

        /* LOADING SCREEN */
        if (GameState == GameState.Loading)
        {
            Loading.Draw();
        }

        /* DURING UPDATES */
        if (GameState == GameState.Generation)
        {
            FGUI.DrawColor(FGUI.ScreenRect, new Color(0f, 0f, 0f, 0.8f));
            GUI.DrawTexture(UI.Rect(Screen.width / 2 - 150, Screen.height / 2 - 4, 300, 8), UIResources.White);
            // The fill is 300 × World.Progress pixels wide: 0.4 gives 120.
            GUI.DrawTexture(UI.Rect(Screen.width / 2 - 150, Screen.height / 2 - 4, 300 * World.Progress, 8), UIResources.Orange);

            if (!String.IsNullOrEmpty(World.StateText))
            {
                UI.Preloader(new Rect(15, Screen.height - 40, 25f, 25f), UIResources.Preloader, Time.realtimeSinceStartup);
                GUI.Label(new Rect(60, Screen.height - 40, 300, 20), World.StateText, "WhiteMiddleLeftText");
            }

            // Leaving during generation goes straight to the menu scene without saving.
            if (FGUI.Button(new Rect(Screen.width - 100, 10, 90f, 40f), "ВЫХОД", ButtonStyle.Red))
            {
                LoadMenuScene();
            }
        }

        /* WORLD SETUP MODE*/
        if (GameState == GameState.WorldSetup)
        {
            WorldSetupMenu.Draw();
        }

        /* GENERAL HUD */
        if (GameState == GameState.Main || GameState == GameState.Inventory || GameState == GameState.ObjectSelect || GameState == GameState.CarControl || GameState == GameState.PlayersList)
        {
            if (HUDEnabled)
            {

                /* Sight */
                Texture Crosshair = UIResources.Sight;

                if (GameMode == GameModeState.Weapons)
                {
                    Crosshair = UIResources.ShootingSight;
                }

                GUI.DrawTexture(new Rect(Screen.width / 2 - 25, Screen.height / 2 - 25, 50, 50), Crosshair);

                if (DestroyProgress > 0)
                {
                    GUI.DrawTexture(new Rect(Screen.width / 2 - 50, Screen.height / 2 + 30, 100, 5), UIResources.White);
                    // The bar grows outward from the centre: at progress 0.5 it is 50 pixels wide,
                    // from centre−25 to centre+25.
                    GUI.DrawTexture(new Rect(Screen.width / 2 - (50 * DestroyProgress), Screen.height / 2 + 30, 100 * DestroyProgress, 5), UIResources.Orange);
                }

                if (isInteractiveObject)
                {
                    Rect rct = new Rect(Screen.width / 2 + 30, Screen.height / 2 - 10, 200, 20);
                    string text = "ПКМ - взаимодействовать";
                    FGUI.LabelOutline(rct, text, Color.black, 1);
                    FGUI.Label(rct, text, Color.white);
                }

                if (isObjectHover)
                {
                    Rect rct = new Rect(Screen.width / 2 + 30, Screen.height / 2 + 20, 200, 20);
                    string text = "Колёсико [нажать] - вращение";
                    FGUI.LabelOutline(rct, text, Color.black, 1);
                    FGUI.Label(rct, text, Color.white);
                }

                /* Active Inventory */
                Texture ActiveModel = null;

                // The icon in the corner follows the active inventory section. A missing prototype
                // leaves it empty and skips the frame.
                if (Inventory.Section == InventoryState.Blocks)
                {
                    BlockPrototype block = ObjectMachine.GetBlockPrototype(BlockID);
                    if (block != null) ActiveModel = block.MainTexture;
                }

                if (Inventory.Section == InventoryState.Objects)
                {
                    ObjectPrototype obj = ObjectMachine.GetObjectPrototype(ObjectID);
                    if (obj != null) ActiveModel = obj.Icon;
                }

                if (Inventory.Section == InventoryState.Weapons)
                {
                    WeaponPrototype wep = ObjectMachine.GetWeaponPrototype(WeaponID);
                    if (wep != null) ActiveModel = wep.Icon;
                }

                if (ActiveModel != null)
                {
                    // A green 70-pixel square shows as a 1-pixel border around the 68-pixel white
                    // tile and icon.
                    UI.Draw(new Rect(5f, 5f, 70f, 70f), UIResources.Green);
                    UI.Draw(new Rect(6f, 6f, 68f, 68f), UIResources.White);
                    UI.Draw(new Rect(6f, 6f, 68f, 68f), ActiveModel);
                }

                /* Key Prompts */
                string gameLabel = "";

                if (GameState == GameState.Main)
                {
                    gameLabel = "M - меню\nE - инвентарь\nP - скриншот\n";

                    if (Inventory.Section == InventoryState.Objects)
                    {
                        gameLabel += "Z - выравнивание\n";
                    }
                }


                if (GameState == GameState.CarControl)
                {
                    gameLabel = "E - выйти\nQ - фары\n";
                }




                // An open chat replaces any prompt set above, since it is assigned last.
                if (Chat.Extended)
                {
                    gameLabel = "Enter - отправить\n";
                }


                FGUI.Label(new Rect(Screen.width - 120, Screen.height - 80, 120, 80), gameLabel, FGUIStyles.LabelSmall, Color.white);
                /* Quick Inventory */
                Inventory.DrawQuickPanel();

                Chat.Draw();

                StartHints.DrawHintPanel();


                /* FPS */
                if (GameState != GameState.Inventory)
                {
                    // The FPS component runs only with the HUD on and outside the inventory
                    // screen.
                    FPS.enabled = true;
                }
                else
                {
                    FPS.enabled = false;
                }
            }
            else
            {
                FPS.enabled = false;
            }
        }


        if (GameState == GameState.GameMenu)
        {
            DrawGameMenu();
        }
        if (GameState == GameState.Inventory)
        {

            // The five callbacks, in order: open the store at the given item, return to play, open
            // the save dialog, open the main menu, and open the info section.
            Inventory.Draw(this, ref GameMode, ref BlockID, ref Shape, ref ObjectID, ref WeaponID, delegate (string item)
            {
                Nav(GameState.GameMenu);
                MenuSection = GameMenuState.Store;
                Store.SelectItem(item);
            }, delegate
            {
                Nav(GameState.Main);
            }, delegate
            {
                Nav(GameState.GameMenu);
                MenuSection = GameMenuState.SaveDialog;
            }, delegate
            {
                Nav(GameState.GameMenu);
                MenuSection = GameMenuState.Main;
            }, delegate
            {
                Nav(GameState.GameMenu);
                MenuSection = GameMenuState.Info;
            });
        }

        if (GameState == GameState.GameMenu || GameState == GameState.Inventory)
        {
            StartHints.DrawHintPanel();
        }

        // Sends the selected object's current yaw. It is called only inside the branch where
        // SelectedObject is non-null.
        void Send()
        {
            ObjectBehaviour o = SelectedObject.GetComponent<ObjectBehaviour>();
            if (o != null)
            {
                NetworkGame.SendObjectRotation(o.ID, SelectedObject.transform.eulerAngles.y);
            }
        }

        if (GameState == GameState.ObjectSelect)
        {
            if (SelectedObject != null)
            {
                UI.GreenButtons();

                // The outer buttons turn by 90° and send at once. The inner RepeatButtons turn
                // 180° a second while held and send on mouse release.
                if (GUI.Button(new Rect(Screen.width / 2 - 95, Screen.height / 2 - 20, 40f, 40f), UIResources.Left))
                {
                    ObjectMachine.RotateObject(SelectedObject, 90f);
                    Send();
                }

                UI.DefaultButtons();

                if (GUI.RepeatButton(new Rect(Screen.width / 2 - 45, Screen.height / 2 - 20, 40f, 40f), UIResources.Left))
                {
                    ObjectMachine.RotateObject(SelectedObject, Time.deltaTime * 180f);
                    if (Input.GetKeyUp(KeyCode.Mouse0)) Send();
                }

                if (GUI.RepeatButton(new Rect(Screen.width / 2 + 5, Screen.height / 2 - 20, 40f, 40f), UIResources.Right))
                {
                    ObjectMachine.RotateObject(SelectedObject, -Time.deltaTime * 180f);
                    if (Input.GetKeyUp(KeyCode.Mouse0)) Send();
                }

                UI.GreenButtons();

                if (GUI.Button(new Rect(Screen.width / 2 + 55, Screen.height / 2 - 20, 40f, 40f), UIResources.Right))
                {
                    ObjectMachine.RotateObject(SelectedObject, -90f);
                    Send();
                }

                UI.DefaultButtons();
            }

            UI.RedButtons();

            // Clearing SelectedObject here would also make Update leave ObjectSelect. The Nav
            // makes the change immediate.
            if (GUI.Button(new Rect(Screen.width / 2 + 105, Screen.height / 2 - 20, 40f, 40f), UIResources.Close))
            {
                SelectedObject = null;
                Nav(GameState.Main);
            }

            UI.DefaultButtons();
        }


        if (GameState == GameState.SignEdit)
        {
            UI.BeginWindow(200, 200, "Табличка", delegate
            {
                Nav(GameState.Main);
            });

            // The text area is capped at 500 characters.
            SignText = GUI.TextArea(UI.Rect(0f, 0f, UI.WindowWidth, UI.WindowHeight - 50f), SignText, 500);

            if (GUI.Button(UI.Rect(UI.WindowWidth / 2 - 40f, UI.WindowHeight - 40f, 80f, 40f), "ОК") && Sign != null)
            {
                Sign.SetText(SignText);
                ObjectBehaviour signObject = Sign.GetComponent<ObjectBehaviour>();
                if(signObject != null){
                    NetworkGame.SendObjectState(signObject.ID, SignText);
                }
                // Cleared so the next sign opened starts with an empty box.
                SignText = "";
                Nav(GameState.Main);
            }

            UI.EndWindow();
        }

        if (GameState == GameState.Screenshot)
        {
            ScreenCapture.Draw(delegate
            {
                Nav(GameState.Main);
            });
        }



        if (GameState == GameState.PlayersList)
        {
            PlayersList.Draw(this, delegate
            {
                Nav(GameState.Main);
            });
        }

        if (GameState == GameState.Custom)
        {
            if (CustomSection != null)
            {
                CustomSection.Draw(this);
            }
            else
            {
                // A Custom state without a section falls back to Main at once.
                CloseCustomSection();
            }
        }

        LauncherIO.DrawResourcesLoader();

        FGUI.DrawTooltips();
    }


    public void OpenCustomSection(ICustomSection section)
    {
        CustomSection = section;
        Nav(GameState.Custom);
    }

    public void CloseCustomSection()
    {
        CustomSection = null;
        Nav(GameState.Main);
    }

    /// <summary>
    /// Adds an AlertHost component. Its quit handler sends an owner of a started world to the save
    /// dialog and closes the alert. Everyone else leaves straight for the menu scene.
    /// </summary>
    public AlertHost AddAlertHost()
    {
        AlertHost result = gameObject?.AddComponent<AlertHost>();

        if (result != null)
            result.OnQuit = delegate
            {
                if (World.IsStarted && (Global.CurrentMap?.IsOwned() ?? false))
                {
                    Nav(GameState.GameMenu);
                    MenuSection = GameMenuState.SaveDialog;
                    result?.Close();
                }
                else
                {
                    LoadMenuScene();
                }
            };

        return result;
    }

    public override void Alert(string title, string text, AlertButtons buttons = AlertButtons.OK, Action onOK = null, Action onClose = null, Action onQuit = null)
    {
        // Does nothing until Start has created AlertHost.
        AlertHost?.Create(new AlertInfo(title, text, buttons, onOK, onClose, onQuit));
    }

    /// <summary>
    /// Leaves the network room and stops the world before switching scenes.
    /// </summary>
    public void LoadMenuScene()
    {
        NetworkGame.LeaveRoom();
        World.Kill();
        LoadSceneQuit(App.MenuScene);
    }

    public void LoadSceneQuit(int id)
    {
        // Runs the quit hook by hand, because Unity calls OnApplicationQuit only on a real exit,
        // not on a scene load.
        OnApplicationQuit();
        Helpers.LoadScene(id);
    }

    void OnApplicationQuit()
    {
        Core.OnApplicationQuit();
    }
    #endregion

    /// <summary>
    /// Only in single-player, or for the map's owner, does a fresh KeySet replace the map data and
    /// world setup open. A multiplayer guest stays on the loading screen.
    /// </summary>
    void SetupNewMap()
    {
        if (!Global.IsMultiplayer || Global.CurrentMap.IsOwned())
        {
            Global.MapData = new KeySet();
            Nav(GameState.WorldSetup);
        }
        else
        {
            Nav(GameState.Loading);
        }
    }
}
