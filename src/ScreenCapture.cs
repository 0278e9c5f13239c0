/*
 * Renders, shows and exports screenshots. MakeScreenshot composites the enabled cameras into one
 * texture. Draw shows CurrentScreenshot in an IMGUI window and, depending on platform, either
 * saves it as a PNG under SavePath or passes it Base64-encoded to the external UploadScreenshot
 * function.
 */
using UnityEngine;
using System;
using System.Collections;
using System.IO;
using System.Collections.Generic;

public class ScreenCapture
{
    public static Texture2D CurrentScreenshot;
    public static void Draw(System.Action Close)
    {
        int width = 500;
        int height = 200;
        float mul = 1;

        // The image is scaled to the 500-pixel window width. A 1920x1080 shot gives mul of about
        // 0.26 and a height of 281, and the window adds 110 for the buttons.
        if (CurrentScreenshot != null)
        {
            mul = (float)width / CurrentScreenshot.width;
            height = (int)(CurrentScreenshot.height * mul);
        }

        UI.BeginWindow(width, height + 110, "Снимок экрана", Close);
        if (CurrentScreenshot != null)
        {
            UI.Draw(UI.Rect(0, 0, UI.WindowWidth, CurrentScreenshot.height * mul), CurrentScreenshot);

            Rect buttonCapturePhotoRect = UI.Rect(UI.WindowWidth / 2 - 60, UI.WindowHeight - 40, 120, 40);
            Rect buttonOpenDirectoryRect = UI.Rect(UI.WindowWidth - 90, UI.WindowHeight - 40, 90, 40);

            if (Platform.isEditor() || Platform.isStandalone())
            {
                if (GUI.Button(buttonCapturePhotoRect, "Сохранить"))
                {
                    Save(CurrentScreenshot);
                    Close();
                }
                UI.RedButtons();
                if (GUI.Button(buttonOpenDirectoryRect, "Открыть"))
                {
                    // The folder is opened only if it already exists, for example after a first
                    // Save.
                    if (Directory.Exists(SavePath))
                        Application.OpenURL("file://" + SavePath);
                }
                UI.DefaultButtons();
            }
            else if (Platform.isWeb() && Secure.IsVK())
            {
                if (GUI.Button(buttonCapturePhotoRect, "Сохранить"))
                {
                    Application.ExternalCall("UploadScreenshot", EncodeTexture(CurrentScreenshot));
                    Close();
                }
            }
        }
        UI.EndWindow();
    }

    /// <summary>
    /// A Screenshots folder inside the directory that contains Application.dataPath, next to the
    /// data folder rather than within it.
    /// </summary>
    public static string SavePath => Path.Combine(Path.GetDirectoryName(Application.dataPath), "Screenshots");

    public Texture2D MakeScreenshot(Camera camera, int width, int height)
    {
        List<Camera> cameras = new List<Camera>(Camera.allCameras);

        // Ascending depth is the order Unity normally draws cameras in, so later cameras overlay
        // earlier ones.
        cameras.Sort(new CameraComparer());

        RenderTexture renderTexture = new RenderTexture(width, height, 16);

        Texture2D screenshot = new Texture2D(width, height, TextureFormat.RGB24, false);

        RenderTexture.active = renderTexture;

        foreach (Camera cam in cameras)
        {
            // The target camera is skipped here and rendered last, on top of the others, even when
            // it is disabled.
            if (cam.enabled == false || cam == camera)
                continue;

            cam.targetTexture = renderTexture;
            cam.Render();
            cam.targetTexture = null;
        }

        camera.targetTexture = renderTexture;
        camera.Render();
        camera.targetTexture = null;

        // ReadPixels copies from RenderTexture.active, which still holds the composite.
        screenshot.ReadPixels(new Rect(0, 0, width, height), 0, 0, false);
        screenshot.Apply();

        RenderTexture.active = null;
        UnityEngine.Object.Destroy(renderTexture);

        // Rendering into a texture can change the camera's aspect, and ResetAspect returns it to
        // the screen's ratio.
        camera.ResetAspect();

        return screenshot;
    }

    private class CameraComparer : IComparer<Camera>
    {
        int IComparer<Camera>.Compare(Camera A, Camera B) => A.depth.CompareTo(B.depth);
    }

    public static void Save(Texture2D Texture)
    {
        byte[] png = Texture.EncodeToPNG();

        DateTime now = DateTime.Now;
        // The date and time fields are not zero-padded. Milliseconds make name clashes unlikely,
        // and an existing file is never overwritten.
        string name = string.Format("{0} {1}-{2}-{3}_{4}-{5}-{6}-{7}.png", Application.productName, now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second, now.Millisecond);
        string path = SavePath;

        if (!Directory.Exists(path))
        {
            Directory.CreateDirectory(path);
            Debug.Log(string.Format("Create screenshots folder: {0}", path));
        }
        string fullpath = Path.Combine(path, name);
        if (!File.Exists(fullpath))
        {
            File.WriteAllBytes(fullpath, png);
            Debug.Log(string.Format("Saved screenshot: {0} ({1})", fullpath, png.Length.ToString()));
        }
    }

    /// <summary>
    /// Bare Base64 of the PNG bytes. EncodeBase64 adds the data-URI prefix.
    /// </summary>
    public static string EncodeTexture(Texture2D Texture) => Convert.ToBase64String(Texture.EncodeToPNG());

    /// <summary> Формат: data:image/png;base64,... </summary>
    public static string EncodeBase64(Texture2D Texture)
    {
        string data = EncodeTexture(Texture);
        return string.Format("data:image/png;base64,{0}", data);
    }
}
