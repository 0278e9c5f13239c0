/*
 * Holds the game settings as static fields. Load reads them from GameData with the current values
 * as defaults. Apply pushes them into Unity's quality, frame rate and camera settings. Save writes
 * them back, and GameData.Save persists them. Graphics mode, frame rate, view distances and mouse
 * sensitivity use keys prefixed with the platform name, so each platform keeps its own values. The
 * instance Draw method edits the statics through a sectioned window and saves when it closes.
 */
using Forge;
using System;
using UnityEngine;

public class Settings
{
    /// <summary>
    /// The normalised FieldOfView value 0..1 is mapped onto this range in both Apply and Draw.
    /// </summary>
    public const float FOVMin = 70;
    public const float FOVMax = 120;

    private readonly Window MainWindow = new Window("Настройки", 280, 350);

    // Settings Values
    public static int GraphicsMode = 1;
    public static int TargetFrameRate = 60;
    /// <summary>
    /// One flag per effect, in the order of itemNames in Draw.
    /// </summary>
    public static bool[] ImageEffects = new bool[4];
    public static float MusicVolume = 1;
    public static float SFXVolume = 1;
    /// <summary>
    /// Normalised 0..1 value, not degrees: 0 means 70° and 1 means 120°.
    /// </summary>
    public static float FieldOfView = 0;
    public static float ObjectsViewDistance = 0.5f;
    public static float ChunksViewDistance = 0.5f;
    public static float MouseSensitivity = 0.5f;
    public static bool Training = true;
    public static int DestroyType = 0;
    /// <summary>
    /// Only updated at the end of Apply, after cameras have been set, so a graphics mode change
    /// reaches the cameras on the next Apply call.
    /// </summary>
    private static RenderingPath RenderingPathMode = RenderingPath.UsePlayerSettings;

    private SettingsSection Section;

    /// <summary>
    /// Writes into GameData.Instance only; writing to storage needs a separate GameData.Save, as
    /// the window's close handler does.
    /// </summary>
    public static void Save()
    {
        var keySet = GameData.Instance;

        // Platform-prefixed keys, such as "WindowsPlayerGraphicsMode" on Windows builds, keep
        // per-platform values apart.
        keySet.SetInt(Application.platform.ToString() + "GraphicsMode", GraphicsMode);
        keySet.SetInt(Application.platform.ToString() + "TargetFrameRate", TargetFrameRate);
        keySet.SetFloat("MusicVolume", MusicVolume);
        keySet.SetFloat("SFXVolume", SFXVolume);
        keySet.SetFloat("FieldOfView", FieldOfView);
        keySet.SetFloat(Application.platform.ToString() + "ObjectsViewDistance", ObjectsViewDistance);
        keySet.SetFloat(Application.platform.ToString() + "ChunksViewDistance", ChunksViewDistance);
        keySet.SetFloat(Application.platform.ToString() + "MouseSensitivity", MouseSensitivity);
        keySet.SetBool("Training", Training);
        keySet.SetInt("DestroyType", DestroyType);
        // The four flags are stored as one string and read back by ExplodeBoolArray in Load.
        keySet.Set("ImageEffects", Helpers.ImplodeBoolArray(ImageEffects));
    }

    public static void Load()
    {
        var keySet = GameData.Instance;

        // Missing keys keep the current field values, except that the graphics mode falls back to
        // Unity's active quality level.
        GraphicsMode = keySet.GetInt(Application.platform.ToString() + "GraphicsMode", QualitySettings.GetQualityLevel());
        TargetFrameRate = keySet.GetInt(Application.platform.ToString() + "TargetFrameRate", TargetFrameRate);
        MusicVolume = keySet.GetFloat("MusicVolume", MusicVolume);
        SFXVolume = keySet.GetFloat("SFXVolume", SFXVolume);
        FieldOfView = keySet.GetFloat("FieldOfView", FieldOfView);
        ObjectsViewDistance = keySet.GetFloat(Application.platform.ToString() + "ObjectsViewDistance", ObjectsViewDistance);
        ChunksViewDistance = keySet.GetFloat(Application.platform.ToString() + "ChunksViewDistance", ChunksViewDistance);
        MouseSensitivity = keySet.GetFloat(Application.platform.ToString() + "MouseSensitivity", MouseSensitivity);
        Training = keySet.GetBool("Training", Training);
        DestroyType = keySet.GetInt("DestroyType", DestroyType);
        // The array length stays at the current ImageEffects length, four.
        ImageEffects = Helpers.ExplodeBoolArray(keySet.Get("ImageEffects", ""), ImageEffects.Length, true);
    }

    public static void Apply()
    {
        // Quality and frame rate are set only when they differ from Unity's current values.
        if (QualitySettings.GetQualityLevel() != GraphicsMode)
        {
            QualitySettings.SetQualityLevel(GraphicsMode);
        }

        if (Application.targetFrameRate != TargetFrameRate)
        {
            Application.targetFrameRate = TargetFrameRate;
        }

        if (Camera.main != null)
        {
            // The normalised value is lerped and rounded; 0.5 gives 95°.
            Camera.main.fieldOfView = Mathf.Round(Mathf.Lerp(FOVMin, FOVMax, FieldOfView));

            // Only the main camera is compared, but on a mismatch every active camera is switched.
            if (Camera.main.renderingPath != RenderingPathMode)
            {
                foreach (Camera camera in Camera.allCameras)
                {
                    camera.renderingPath = RenderingPathMode;
                }
            }
        }

        // Modes 0–2 use Forward. Modes 3–5 use DeferredLighting on standalone platforms and
        // Forward elsewhere. Any other value leaves the path unchanged.
        switch (GraphicsMode)
        {
            case 0:
            case 1:
            case 2:
                {
                    RenderingPathMode = RenderingPath.Forward;
                    break;
                }
            case 3:
            case 4:
            case 5:
                {
                    RenderingPathMode = Platform.isStandalone() ? RenderingPath.DeferredLighting : RenderingPath.Forward;
                    break;
                }
        }
    }

    public void Draw(Action Close)
    {
        MainWindow.Draw(win =>
        {
            // Runs the caller's close action first, then copies the statics into GameData and
            // persists them.
            win.OnClose = () =>
            {
                Close?.Invoke();
                Save();
                GameData.Save();
            };

            // Rebuilt on every draw; each item pairs a label, an action that selects its section
            // and a predicate that marks it selected.
            win.SideMenuItems = new[]
            {
                new MenuItem("Основное",
                () =>
                {
                    Section = SettingsSection.Main;
                },
                () => Section == SettingsSection.Main),

                new MenuItem("Отображение",
                () =>
                {
                    Section = SettingsSection.Display;
                },
                () => Section == SettingsSection.Display),

                new MenuItem("Звук",
                () =>
                {
                    Section = SettingsSection.Sound;
                },
                () => Section == SettingsSection.Sound),

                new MenuItem("Геймплей",
                () =>
                {
                    Section = SettingsSection.Gameplay;
                },
                () => Section == SettingsSection.Gameplay)
            };

            if (Section == SettingsSection.Main)
            {
                // Graphics mode
                string[] names = { "Очень быстрая", "Упрощённая", "Средняя", "Хорошая", "Красивая", "Наилучшая" };

                GUI.Label(win.Rect(0, 0, 250, 30), "Качество графики");

                var buttonStyle = ButtonStyle.Primary | ButtonStyle.Tiny | ButtonStyle.Flat;

                // Disables the minus button at mode 0. GUI.enabled is reset to true afterwards, or
                // every later control would stay disabled.
                GUI.enabled = GraphicsMode > 0;
                if (FGUI.Button(win.Rect(0, 30, 30, 30), UIResources.Remove, buttonStyle))
                {
                    GraphicsMode--;
                }
                GUI.enabled = true;

                // Indexes names directly, so GraphicsMode must stay within 0..5.
                FGUI.Button(win.Rect(35, 30, win.Width - 70, 30), names[GraphicsMode], buttonStyle);

                GUI.enabled = GraphicsMode < names.Length - 1;
                if (FGUI.Button(win.Rect(win.Width - 30, 30, 30, 30), UIResources.Add, buttonStyle))
                {
                    GraphicsMode++;
                }
                GUI.enabled = true;

                // Target framerate
                GUI.Label(win.Rect(0, 80, 250, 30), "Частота кадров (целевая)");
                // The cast truncates, so a slider value of 59.8 becomes 59; the range is 20..144.
                TargetFrameRate = (int)GUI.HorizontalSlider(win.Rect(0, 110, win.Width, 30), TargetFrameRate, 20, 144);
                GUI.Label(win.Rect(0, 130, 250, 30), TargetFrameRate.ToString() + " FPS", "SmallText");

                // ImageEffects
                GUI.Label(win.Rect(0, 170, 250, 30), "Эффекты");

                string[] itemNames = {"Сглаживание", "Свечение", "Лучи", "Виньетка"};

                // itemNames has four entries, so ImageEffects cannot be longer than that.
                for (int i = 0; i < ImageEffects.Length; i++)
                {
                    Texture icon = ImageEffects[i] ? UIResources.On : UIResources.Off;
                    GUI.Label(win.Rect(0, 200 + 35 * i, win.Width - 30, 30), itemNames[i]);

                    if (FGUI.Button(win.Rect(win.Width - 30, 200 + 35 * i, 30, 30), icon, ButtonStyle.None))
                    {
                        ImageEffects[i] = !ImageEffects[i];
                    }
                }
            }

            if (Section == SettingsSection.Display)
            {
                // Mouse sensitivity
                GUI.Label(win.Rect(0, 0, 250, 30), "Чувствительность мыши");
                MouseSensitivity = GUI.HorizontalSlider(win.Rect(0, 25, win.Width, 30), MouseSensitivity, 0, 1);

                // Field of View
                GUI.Label(win.Rect(0, 70, 250, 30), "Угол обзора (FOV)");
                FieldOfView = GUI.HorizontalSlider(win.Rect(0, 95, win.Width, 30), FieldOfView, 0, 1);
                // Display only, using the same formula as Apply.
                float value = Mathf.Round(Mathf.Lerp(FOVMin, FOVMax, FieldOfView));
                GUI.Label(win.Rect(0, 110, 250, 30), value.ToString() + " °", "SmallText");

                // Chunks view distance
                GUI.Label(win.Rect(0, 140, 250, 30), "Прорисовка блоков");
                ChunksViewDistance = GUI.HorizontalSlider(win.Rect(0, 165, win.Width, 30), ChunksViewDistance, 0, 1);
                // Mathf.Round rounds halves to even, so 0.5 lerps to 9.5 and shows 10 chunks.
                float valueChunks = Mathf.Round(Mathf.Lerp(3, 16, ChunksViewDistance));
                GUI.Label(win.Rect(0, 180, 250, 30), valueChunks.ToString() + " чанков", "SmallText");

                // Objects view distance
                GUI.Label(win.Rect(0, 210, 250, 30), "Прорисовка объектов");
                ObjectsViewDistance = GUI.HorizontalSlider(win.Rect(0, 235, win.Width, 30), ObjectsViewDistance, 0, 1);
                // 20..80 metres; the default 0.5 shows 50.
                float valueObjects = Mathf.Round(Mathf.Lerp(20, 80, ObjectsViewDistance));
                GUI.Label(win.Rect(0, 250, 250, 30), valueObjects.ToString() + " метров", "SmallText");
            }

            if (Section == SettingsSection.Sound)
            {
                // Music volume
                GUI.Label(win.Rect(0, 0, 250, 25), "Громкость музыки");
                MusicVolume = GUI.HorizontalSlider(win.Rect(0, 25, win.Width, 30), MusicVolume, 0, 1);

                // SFX volume
                GUI.Label(win.Rect(0, 70, 250, 25), "Громкость звуков");
                SFXVolume = GUI.HorizontalSlider(win.Rect(0, 95, win.Width, 30), SFXVolume, 0, 1);
            }

            if (Section == SettingsSection.Gameplay)
            {
                string[] types = {"Медлено", "Быстро", "Один клик"};

                GUI.Label(win.Rect(0, 0, win.Width, 25), "Ломание блоков");

                // Three equal buttons across the window; the clicked index becomes DestroyType,
                // and the selected one is drawn as Primary.
                float w = win.Width / types.Length;

                for (int i = 0; i < types.Length; i++)
                {
                    var style = i == DestroyType ? ButtonStyle.Primary : ButtonStyle.Secondary;

                    if (FGUI.Button(win.Rect(w * i, 30, w, 30), types[i], style))
                    {
                        DestroyType = i;
                    }
                }
            }
        });
    }
}
