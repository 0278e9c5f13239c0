/*
 * Runs the local player every frame. It handles the fly, fast-sprint and flashlight toggles, keeps
 * the player inside the world bounds unless flying, and picks which of three cameras renders from
 * the router state. It also rebuilds the held weapon when GameIO's weapon ID changes and rewrites
 * the CharacterMotor's gravity and speed limits, using baselines captured once in Start. Water and
 * stair states drive two audio sources through edge-tracking flags, and Respawn, Save and Load
 * place the player.
 */
using Photon.Pun;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using BuilderCraft;
using System;


public class PlayerUnit : MonoBehaviour
{
    GameIO GameIO;
    CharacterMotor Motor;
    CharacterController Controller;
    public Camera PlayerCamera;
    public Camera FreeCamera;
    public Camera PreviewCamera;
    public GameObject WeaponPivot;
    [HideInInspector] public bool PlayerCameraEnabled = true;
    [HideInInspector] public bool FlyEnabled = false;
    [HideInInspector] public bool FastSprintEnabled = false;
    [HideInInspector] public bool SprintEnabled = false;
    /// <summary>
    /// Baseline gravity copied from the motor in Start. Update overwrites the motor's gravity every
    /// frame, so normal gravity is restored from this copy.
    /// </summary>
    float Gravity = 0f;
    /// <summary>
    /// Baseline forward speed. Sprint multipliers are applied to this value rather than to the
    /// motor's current limit, so they never compound across frames.
    /// </summary>
    float Speed = 1f;
    public Light FlashLight;
    [HideInInspector] public bool FlashLightEnabled = false;

    public AudioSource UnderWaterSound;
    public AudioClip UnderWater;
    public AudioClip WaterSplash;
    public AudioSource StairsSound;

    void Start()
    {
        GameIO = GetComponent<GameIO>();
        Motor = GetComponent<CharacterMotor>();
        Controller = GetComponent<CharacterController>();

        if (Motor != null)
        {
            Gravity = Motor.movement.gravity;
            Speed = Motor.movement.maxForwardSpeed;
        }
    }
    /// <summary>
    /// Starts at -1 so the first Update with a real weapon ID builds the weapon model.
    /// </summary>
    int CurrentWeaponID = -1;

    /// <summary>
    /// All three flags start true, so the first frame plays no splash. A player who starts
    /// submerged hears the underwater loop, and one who starts in the air or floating hears
    /// nothing.
    /// </summary>
    bool inWater = true, onAir = true;
    bool isWet = true;

    void Update()
    {
        // With no network game, cheats count as allowed. Otherwise the network game decides, and a
        // refusal turns the N and B toggles into a chat error.
        bool cheatsEnabled = GameIO.NetworkGame?.GetCheatsAccess(true) ?? true;
        string cheatsDisabled = "На данной карте запрещено использовать полёт и быстрый бег";

        // Each N release flips flying, but only after the "fly" purchase and with cheat access.
        // Otherwise a server-error chat message is pushed instead.
        if (Input.GetKeyUp(KeyCode.N))
        {
            if (Store.IsPurchased("fly"))
            {
                if (cheatsEnabled) FlyEnabled = !FlyEnabled;
                else GameIO.Chat.Push(new ChatMessage("", cheatsDisabled, ChatMessageType.ServerError));
            }
            else
                GameIO.Chat.Push(new ChatMessage("", "Купите возможность полёта в магазине", ChatMessageType.ServerError));
        }
        if (Input.GetKeyUp(KeyCode.B))
        {
            if (Store.IsPurchased("run"))
            {
                if (cheatsEnabled) FastSprintEnabled = !FastSprintEnabled;
                else GameIO.Chat.Push(new ChatMessage("", cheatsDisabled, ChatMessageType.ServerError));
            }
            else
                GameIO.Chat.Push(new ChatMessage("", "Купите возможность быстрого бега в магазине", ChatMessageType.ServerError));
        }
        if (Input.GetKeyUp(KeyCode.Q))
            FlashLightEnabled = !FlashLightEnabled;

        // Plain sprint lasts only while a Shift key is held. Left Shift also means descend while
        // flying, floating or on stairs.
        SprintEnabled = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);

        if (transform.position.y < -100f)
        {
            Respawn();
        }
        // Clamping is skipped while flying. Going by the comparisons, bounds[0] and bounds[1] are
        // lower limits for x and z, and bounds[2] and bounds[3] are upper limits. For example,
        // with {0, 0, 256, 256}, a player at x = -3, z = 300 ends up at x = 0, z = 256.
        if (!FlyEnabled)
        {
            float[] bounds = GameIO.World.GetWorldBounds();
            float WorldMinX = bounds[0];
            float WorldMaxZ = bounds[1];
            float WorldMaxX = bounds[2];
            float WorldMinZ = bounds[3];

            if (WorldMinX > transform.position.x)
            {
                transform.position = new Vector3(WorldMinX, transform.position.y, transform.position.z);
            }
            if (WorldMaxZ > transform.position.z)
            {
                transform.position = new Vector3(transform.position.x, transform.position.y, WorldMaxZ);
            }
            if (WorldMaxX < transform.position.x)
            {
                transform.position = new Vector3(WorldMaxX, transform.position.y, transform.position.z);
            }
            if (WorldMinZ < transform.position.z)
            {
                transform.position = new Vector3(transform.position.x, transform.position.y, WorldMinZ);
            }
        }
        // Generation shows only the preview camera. Every state except CarControl shows either the
        // player camera or the free camera, according to PlayerCameraEnabled.
        if(GameIO.Router.State == GameState.Generation)
        {
            PlayerCamera.enabled = false;
            FreeCamera.enabled = false;
            PreviewCamera.enabled = true;
        }
        else if(GameIO.Router.State != GameState.CarControl)
        {
            PlayerCamera.enabled = PlayerCameraEnabled;
            FreeCamera.enabled = !PlayerCameraEnabled;
            PreviewCamera.enabled = false;
        }
        else
        {
            PlayerCamera.enabled = false;
            FreeCamera.enabled = true;
            PreviewCamera.enabled = false;

            // While a car is controlled, the free camera orbits it and the player body is placed
            // at (0, 1000, 0) every frame.
            if(GameIO.ControlledCar != null)
            {               
                FreeCamera.GetComponent<MouseOrbit>().Target = GameIO.ControlledCar.transform;
                transform.position = new Vector3(0f, 1000f, 0f);
            }
            else //Если автобус не создан (вышли с карты)
            {

                // With no car, control returns to Main and the player is moved to the free
                // camera's position.
                GameIO.Nav(GameState.Main);
                transform.position = FreeCamera.transform.position;
            }
        }

        if (FlashLight != null)
        {
            FlashLight.enabled = FlashLightEnabled;
        }

        if (GameIO != null)
        {
            if(GameIO.GameMode == GameModeState.Weapons)
            {
                if(WeaponPivot.activeInHierarchy == false)
                {
                    WeaponPivot.SetActive(true);
                }
            }      
            else
            {
                if (WeaponPivot.activeInHierarchy)
                {
                    WeaponPivot.SetActive(false);
                }
            }
            if (CurrentWeaponID != GameIO.WeaponID)
            {                
                WeaponPrototype wpProt = ObjectMachine.GetWeaponPrototype(GameIO.WeaponID);

                // Destroy takes effect at the end of the frame, so the children keep their indices
                // while this loop walks them.
                for (int i = 0, e = WeaponPivot.transform.childCount; i < e; i++)
                {
                    Destroy(WeaponPivot.transform.GetChild(i).gameObject);
                }
                // An unknown ID leaves the pivot empty, but the ID is still recorded, so the
                // lookup is not retried every frame.
                if(wpProt != null)
                {
                    GameObject WeaponObj = Instantiate(wpProt.Prefab);
                    WeaponObj.transform.parent = WeaponPivot.transform;
                    WeaponObj.transform.localRotation = Quaternion.identity;
                    WeaponObj.transform.localPosition = wpProt.Position;
                }           

                CurrentWeaponID = GameIO.WeaponID;
            }         
        }
        if (Motor != null)
        {
            // g stays 0 for flying and stairs. Floating uses 80% of the baseline, so a baseline of
            // 20 gives 16.
            float g = 0f;
            if (GameIO.isFloating)
            {
                g = Gravity * 0.8f;
            }

            if (FlyEnabled || GameIO.isFloating || StairsObj.Enters)
            {
                Motor.movement.gravity = g;
                // Out of water, vertical velocity is zeroed so the player hovers. While floating,
                // it is damped to 80% each frame, so 10 becomes 6.4 after two frames.
                if (GameIO.isFloating == false)
                {
                    Motor.movement.velocity = new Vector3(Motor.movement.velocity.x, 0f, Motor.movement.velocity.z);
                }
                else
                {
                    Motor.movement.velocity = new Vector3(Motor.movement.velocity.x, Motor.movement.velocity.y * 0.8f, Motor.movement.velocity.z);
                }
                // Space and left Shift move the controller straight up or down at the baseline
                // speed.
                if (Input.GetKey(KeyCode.Space))
                {
                    Controller.Move(Vector3.up * Speed * Time.deltaTime);
                }
                if (Input.GetKey(KeyCode.LeftShift))
                {
                    Controller.Move(Vector3.down * Speed * Time.deltaTime);
                }
            }
            else
            {
                Motor.movement.gravity = Gravity;
            }

            // Multipliers stack. With a baseline of 6, sprint gives 7.8, fast sprint 18, and both
            // together 23.4.
            float maxSpeed = Speed;

            if (SprintEnabled)
                maxSpeed *= 1.3f;
            if (FastSprintEnabled)
                maxSpeed *= 3f;

            Motor.movement.maxForwardSpeed = maxSpeed;
            Motor.movement.maxSidewaysSpeed = maxSpeed;
            Motor.movement.maxBackwardsSpeed = maxSpeed;
        }

        // A splash plays once on entering or leaving the water. While the player stays submerged,
        // the underwater loop plays once the splash has ended.
        if(GameIO.isUnderWater)
        {
            if (!inWater)
            {
                PlayWaterSplash();
                inWater = true;
            }
            else
            {
                PlayUnderWater();
            }

            // Clearing the opposite flag arms the splash for the next transition, so surfacing
            // splashes once.
            onAir = false;
        }
        else
        {
            if (!onAir)
            {
                PlayWaterSplash();
                onAir = true;
            }

            inWater = false;
        }

        // Floating has its own flag, so starting to float splashes once even without going under.
        if(GameIO.isFloating)
        {
            if (!isWet)
            {
                PlayWaterSplash();
                isWet = true;
            }
        }
        else
        {
            isWet = false;
        }

        // On stairs, the climb sound plays while Space or left Shift is held and stops when both
        // are released. Off the stairs, this block leaves the sound as it is.
        if(StairsObj.Enters)
        {
            if (Input.GetKey(KeyCode.Space) || Input.GetKey(KeyCode.LeftShift))
            {
                if (!StairsSound.isPlaying)
                {
                    StairsSound.Play();
                }
            }
            else
            {
                if(StairsSound.isPlaying)
                {
                    StairsSound.Stop();
                }
            }
        }
    }

    /// <summary>
    /// Places the player 2.5 units above a random spawn object, or at (0, 96, 0) if FindRespawn
    /// returns null.
    /// </summary>
    public void Respawn()
    {
        GameObject goSpawn = FindRespawn();

        if (goSpawn == null)
        {
            transform.position = new Vector3(0f, 96f, 0f);
        }
        else
        {
            transform.position = goSpawn.transform.position + Vector3.up * 2.5f;
        }
    }

    public GameObject FindRespawn()
    {
        List<string> tags = new List<string>();

        tags.Add("SpawnObj");
        tags.Add("SpawnBlueObj");
        tags.Add("SpawnRedObj");

        List<GameObject> buffer = new List<GameObject>();

        // Any exception while listing objects is only logged, and the matches gathered before it
        // are still used.
        try
        {
            ObjectBehaviour[] ObjScripts = GameIO.ObjectMachine.GetObjects().ToArray();

            foreach (ObjectBehaviour objScript in ObjScripts)
            {
                if (tags.Contains(objScript.gameObject.tag))
                {
                    buffer.Add(objScript.gameObject);
                }
            }
        }
        catch(Exception e)
        {
            Debug.Log(e.ToString());
        }

        if (buffer.Count > 0)
        {
            // Integer Random.Range excludes the upper bound, so i is already in 0..Count-1 and the
            // modulo leaves it unchanged.
            int i = UnityEngine.Random.Range(0, buffer.Count);
            return buffer[i % buffer.Count];
        }
        return null;
    }

    /// <summary>
    /// Coordinates are written with float.ToString, which follows the current culture.
    /// </summary>
    public void Save(KeySet KS)
    {
        KS.Set("PlayerX", transform.position.x.ToString());
        KS.Set("PlayerY", transform.position.y.ToString());
        KS.Set("PlayerZ", transform.position.z.ToString());
    }
    public void Load(KeySet KS)
    {
        float px = KS.GetFloat("PlayerX", 0f);
        float py = KS.GetFloat("PlayerY", 0f);
        float pz = KS.GetFloat("PlayerZ", 0f);

        // Single-player restores a saved position only if all three coordinates are nonzero, and
        // adds 1 to y. A saved (10, 0, 5) falls back to Respawn, and multiplayer always respawns.
        if (!Global.IsMultiplayer)
        {
            if (px != 0f && py != 0f && pz != 0f)
            {
                transform.position = new Vector3(px, py + 1f, pz);
            }
            else
            {
                Respawn();
            }
        }
        else
        {
            Respawn();
        }
    }

    /// <summary>
    /// The clip is switched to the underwater loop only when nothing is playing, so a running
    /// splash finishes first.
    /// </summary>
    public void PlayUnderWater()
    {
        if (UnderWaterSound.clip != UnderWater && !UnderWaterSound.isPlaying)
            UnderWaterSound.clip = UnderWater;
        
        if (!UnderWaterSound.isPlaying)
            UnderWaterSound.Play();
    }

    /// <summary>
    /// Restarts the shared source with the splash unless the splash is already playing, which cuts
    /// off the underwater loop.
    /// </summary>
    public void PlayWaterSplash()
    {
        if (!(UnderWaterSound.isPlaying && UnderWaterSound.clip == WaterSplash))
        {
            UnderWaterSound.clip = WaterSplash;
            UnderWaterSound.Play();
        }
    }
}
