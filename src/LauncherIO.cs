/*
 * Drives the launcher scene. It starts Core and, every frame, restores normal time and a free
 * cursor. Once game data and dynamic resources are ready, it loads the menu scene. Its GUI shows
 * the version, then one of three things: an error window with a restart action, the login form, or
 * a spinner. A progress bar for the resource loader is drawn last.
 */
using Forge;
using UnityEngine;

public class LauncherIO : MonoBehaviour
{
    private Authorization Authorization = new Authorization();
    /// <summary>
    /// Guards the async menu load so it starts once, rather than on every frame while the ready
    /// conditions hold.
    /// </summary>
    private bool menuRequested;
    
    void Start()
    {
        Core.Start();
    }

    void OnApplicationQuit()
    {
        Core.OnApplicationQuit();
    }

    void Update()
    {
        Helpers.NormalTime();
        Helpers.SwitchCursor(true);
        Helpers.Update();

        if (Global.isGameReady && DynamicResourcesLoader.IsDone && !menuRequested) {
            menuRequested = true;
            Helpers.LoadScene(App.MenuScene);
        }
    }

    void OnGUI()
    {
        GUI.skin = UIResources.CommonSkin;

        GUI.Label(
            new Rect(20, 20, 200, 200),
            "v "+Global.BuildSettings.Version,
            "WhiteText"
        );

        if (Global.isGameError) {
            
            // Restarting clears the error flag, asks for auth data again and reloads the launcher
            // scene. Both the window's close action and the button use it.
            System.Action OnAuthRestart = () => {
                Global.isGameError = false;
                Secure.CallAuthData();
                Helpers.LoadScene(App.LauncherScene);
            };
            
            UI.BeginWindow(400, 170, "Ошибка получения данных", OnAuthRestart);
            GUI.Label(UI.Rect(0,0, UI.WindowWidth, UI.WindowHeight-40), Global.GameErrorText, "CenteredText");
            if (GUI.Button(UI.Rect(UI.WindowWidth/2-50,UI.WindowHeight-40, 100, 40), "Перезапуск")) {
                OnAuthRestart();
            }
            UI.EndWindow();
        } else {
            // The global:: prefix is needed because the instance field named Authorization hides
            // the type of the same name inside this class.
            if (global::Authorization.Enabled && Secure.IsStandaloneAuthorizationAllowed()) {
                Authorization.Draw();
            } else {
                UI.Preloader(
                    new Rect(20, Screen.height - 60, 40, 40),
                    UIResources.Preloader,
                    Time.realtimeSinceStartup
                );
            }
        }
        DrawResourcesLoader();
        FGUI.DrawTooltips();
    }

    /// <summary>
    /// Draws nothing unless the loader is running. It draws a white frame 1 px wider on each side
    /// and a gray path label. It then draws an orange fill and a white copy of the label inside a
    /// group clipped to the progress width, so the text turns white where the fill has reached.
    /// </summary>
    public static void DrawResourcesLoader()
    {
        if (DynamicResourcesLoader.IsRunning) {
            GUIStyle style = new GUIStyle(GUI.skin.label);
            style.fontSize = 8;
            style.alignment = TextAnchor.MiddleCenter;
            Rect progressRect = new Rect(80, Screen.height - 45, 200, 10);
            float progress = DynamicResourcesLoader.Progress;
            
            UI.Preloader(
                new Rect(20, Screen.height - 60, 40, 40),
                UIResources.Preloader,
                Time.realtimeSinceStartup
            );

            FGUI.DrawColor(
                new Rect(
                    progressRect.x - 1, 
                    progressRect.y - 1, 
                    progressRect.width + 2, 
                    progressRect.height + 2
                ),
                FGUIColors.White,
                progressRect.height
            );
            style.normal.textColor = Color.gray;
            GUI.Label(progressRect, DynamicResourcesLoader.Current.Path, style);

            // The group is progress times 200 px wide, so its full-width children are cut off
            // there. Example: progress 0.25 shows 50 px of fill.
            GUI.BeginGroup(
                new Rect(
                    progressRect.x, 
                    progressRect.y, 
                    progressRect.width * progress,
                    progressRect.height 
                )
            );
                FGUI.DrawColor(
                    new Rect(
                        0,
                        0,
                        progressRect.width,
                        progressRect.height
                    ),
                    FGUIColors.Orange,
                    progressRect.height
                );
                style.normal.textColor = Color.white;
                GUI.Label(
                    new Rect(
                        0,
                        0,
                        progressRect.width,
                        progressRect.height 
                    ), 
                    DynamicResourcesLoader.Current.Path, 
                    style
                );
            GUI.EndGroup();
        }
    }
}
