/*
 * Start-up hooks for the game. Start times dynamic resource loading, initializes prototypes and
 * the texture packer once, and requests auth data if no ID is set yet. OnUserDataLoad loads
 * settings and pushes hardware info once per run.
 */
using UnityEngine;
using Forge;

public class Core
{
    public static bool
        isStarted { get; private set; }
    public static bool
        isUserLoaded { get; private set; }

    public static void Start()
    {
        TimeMachine.Start("DynamicResources");
        DynamicResourcesLoader.OnDone += () => TimeMachine.Stop("DynamicResources");

        // The isStarted guard lets Start be called again without repeating the initialization.
        if (!isStarted)
        {
            Prototypes.Initialize();
            TexturePacker.Initialize();

            isStarted = true;
        }

        // Если вдруг авторизация на уровне движка ещё не прошла, повторим запрос
        if (Secure.ID == "")
            Secure.CallAuthData();
    }

    public static void OnUserDataLoad()
    {
        if (!isUserLoaded)
        {
            Settings.Load();
            APIMethods.PushHardware();

            isUserLoaded = true;
        }
    }

    public static void OnApplicationQuit()
    {
    }
}
