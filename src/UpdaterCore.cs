/*
 * Checks a remote version description and, when asked, downloads the installer next to the game
 * and launches it. GetVersionInfo fetches JSON through Web and caches the parsed VersionInfo in
 * static state, which the version and URL properties read with empty-string fallbacks. Start
 * builds a save path in a Downloads folder beside the data folder and creates that folder. It then
 * runs DownloadRoutine on the Web host object and, on success, starts the installer outside the
 * editor. Outcomes reach the caller only through onSuccess and onError, which must be assigned
 * before Start.
 */
using UnityEngine;
using System;
using System.IO;
using System.Diagnostics;
using UnityEngine.Networking;
using System.Collections;

public class UpdaterCore
{
    public float DownloadProgress { get; private set; }
    public float ExtractionProgress { get; private set; }

    public static bool HasNewVersion
    {
        get
        {
            // True only when both versions are non-empty and differ, so any difference counts, not
            // just a higher number.
            return NewVersion != Global.BuildSettings.Version && 
                !string.IsNullOrEmpty(NewVersion) && !string.IsNullOrEmpty(Global.BuildSettings.Version);
        }
    }

    public static VersionInfo VersionInfo { get; private set; }

    public static string CurrentVersion { get { return Global.BuildSettings?.Version ?? "";} }
    public static string NewVersion { get { return VersionInfo?.Version ?? "";} }

    public static string InstallerURL { get { return VersionInfo?.InstallerURL ?? ""; } }

    public static bool IsSupported
    {
        get {
            // Only the two editors and the Windows player count as supported.
            return  Application.platform == RuntimePlatform.WindowsEditor ||
                    Application.platform == RuntimePlatform.OSXEditor ||
                    Application.platform == RuntimePlatform.WindowsPlayer;  
        }
    }

    public string GetApplicationPath()
    {
        // Application.dataPath points at the game's data folder, so its parent is the folder that
        // holds the game; for example, Game/Game_Data gives Game.
        return Path.GetDirectoryName(Application.dataPath);
    }

    public string GetDownloadsDirectory()
    {
        return Path.Combine(GetApplicationPath(), "Downloads");
    }

    public string GetSavePath(string URL)
    {
        // Only the last segment of the URL is kept as the file name; for example, an address
        // ending in /setup.exe is saved as Downloads/setup.exe.
        return Path.Combine(GetDownloadsDirectory(), Path.GetFileName(URL));
    }

    public static void GetVersionInfo(Action<VersionInfo> onDone)
    {
        // The same handler serves both the success and the error callback, so error text is also
        // given to the JSON parser. A parse exception is swallowed, and onDone is then not called.
        Action<string> handler = data =>
        {
            UnityEngine.Debug.Log("GetVersionInfo: " + data);
            try
            {
                VersionInfo = JsonUtility.FromJson<VersionInfo>(data);
                onDone(VersionInfo);
            }
            catch {}
            
        };
        Web.Request(Web.VersionURL, handler, handler);
    }

    public Action onSuccess;
    public Action<string> onError;

    public void Start()
    {
        // GetVersionInfo should have filled VersionInfo first, because both the save path and the
        // download address come from InstallerURL.
        var destPath = GetSavePath(InstallerURL);

        // Creating the folder can fail without write rights to the game folder; in that case the
        // user is told to run the game as administrator and no download starts.
        try
        {
            var dir = Path.GetDirectoryName(destPath);
            if (Directory.Exists(dir) == false)
            {
                Directory.CreateDirectory(dir);
            }
        }
        catch (Exception ex)
        {
            onError?.Invoke("Не удалось создать папку для загрузки установщика. Запустите игру от имени Администратора. (" +
                    ex.GetType().Name + " / " + ex.Message + ")" 
                );
            return;
        }

        Download(InstallerURL, destPath, request =>
        {
            UnityEngine.Debug.Log("Download complete!");
            // The written file is checked for before it is used; in the editor the installer is
            // only logged, not run.
            if (File.Exists(destPath))
            {
                if (!Application.isEditor)
                {
                    StartProcess(destPath, "");
                }
                else
                    UnityEngine.Debug.Log("Run: " + destPath);

                onSuccess?.Invoke();

            } else
            {
                var error = "Файл не найден: " + destPath;
                UnityEngine.Debug.Log(error);
                onError?.Invoke(error);
            }

        }, error => 
        {
            var message = "Ошибка сети: " + error;
            UnityEngine.Debug.Log(message);
            onError?.Invoke(message);
        });
        UnityEngine.Debug.Log("Start downloading: " + InstallerURL + " to " + destPath);
    }

    public void StartProcess(string FilePath, string Args)
    {
        try
        {
            // The using block disposes only the Process handle; the program it started keeps
            // running.
            using(Process process = new Process())
            {
                process.StartInfo.FileName = FilePath;
                process.StartInfo.Arguments = Args;
                process.Start();
                UnityEngine.Debug.Log("Process.Start: " + FilePath + " -> " + Args);
            }
        }
        catch(Exception e)
        {
            UnityEngine.Debug.Log(e.ToString());
            onError?.Invoke(e.ToString());
        }
    }

    public void Download(string address, string fileName, Action<UnityWebRequest> onDone, Action<string> onError)
    {
        // The coroutine needs a MonoBehaviour host, so the shared Web host object is created first
        // if it is absent.
        Web.InitInteraction();
        Web.Interaction.StartCoroutine(DownloadRoutine(address, fileName, onDone, onError));
    }

    public IEnumerator DownloadRoutine(string uri, string fileName, Action<UnityWebRequest> onDone, Action<string> onError)
    {
        using(UnityWebRequest www = UnityWebRequest.Get(uri))
        {
            www.SendWebRequest();
            // The loop polls every frame instead of yielding the operation, so progress can be
            // reported. A line is logged only when the fraction changes; for example, 0.4567 is
            // logged as 45/100.
            while (www.isDone == false && www.isNetworkError == false && www.isHttpError == false)
            {
                if (DownloadProgress != www.downloadProgress)
                {
                    DownloadProgress = www.downloadProgress;
                    UnityEngine.Debug.Log("Progress: " + ((int)(DownloadProgress * 100)).ToString() + "/100");
                }
                yield return null;
            }

            if (www.isNetworkError || www.isHttpError)
            {
                UnityEngine.Debug.Log("Download error: " + uri + " => " + www.error);
                onError?.Invoke(www.error);
            }
            else
            {
                // The whole response is held in memory and written in one step after a successful
                // transfer. onDone runs inside the using block, so callers must not keep the
                // request after the callback returns.
                File.WriteAllBytes(fileName, www.downloadHandler.data);
                onDone?.Invoke(www);
            }
        }
    }
}
