/*
 * Sends requests to the game server and loads images, running each one as a coroutine on a single
 * persistent host object. Addresses come from the host given in the build settings. CallMethod
 * posts an authenticated form with a method name and fields to the receiver endpoint, Request
 * posts the same auth form to any address, and LoadImage fetches a texture. Results arrive through
 * onDone as response text or a texture, or through onError as the error message.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Networking;

public class Web
{
    public static string Domain { get { return Global.BuildSettings.GetHost(); } }
    public static string ReceiverURL { get { return Domain + "/buildercraft/server/receiver.php"; } }
    public static string VersionURL { get { return Domain + "/buildercraft/server/version.php"; } }

    /// <summary>
    /// One flag shared by all form requests: each request sets it when it starts and clears it when
    /// it completes.
    /// </summary>
    public static bool IsBusy { get; private set; }
    public static WebInteraction Interaction { get; private set; }

    public static void CallMethod(string method, Dictionary<string, string> data, 
            Action<string> onDone = null, Action<string> onError = null)
    {
        InitInteraction();

        WWWForm form = Secure.CreateAuthForm();
        form.AddField("method", method);

        // Data fields are added after the auth fields, in dictionary order; a null dictionary
        // throws here.
        foreach (var pair in data)
        {
            form.AddField(pair.Key, pair.Value);
        }

        Interaction.StartCoroutine(WebRequestRoutine(ReceiverURL, form, onDone, onError));
        UnityEngine.Debug.Log("Called API method: " + method);
    }

    public static void Request(string URI, Action<string> onDone = null, Action<string> onError = null)
    {
        InitInteraction();
        Interaction.StartCoroutine(WebRequestRoutine(URI, Secure.CreateAuthForm(), onDone, onError));
        UnityEngine.Debug.Log("Web request: " + URI);
    }

    public static void LoadImage(string URL, Action<Texture> onDone = null, Action<string> onError = null)
    {
        InitInteraction();
        Interaction.StartCoroutine(WebImageRoutine(URL, onDone, onError));
    }

    static IEnumerator WebRequestRoutine(string url, WWWForm form, Action<string> onDone, Action<string> onError)
    {
        IsBusy = true;
        // The using block disposes the request after the callbacks run, so callbacks receive only
        // the text, never the request itself.
        using (UnityWebRequest www = UnityWebRequest.Post(url, form))
        {
            yield return www.SendWebRequest();
            IsBusy = false;

            // Network errors and HTTP error statuses both go to onError with the request's error
            // text; any other response, even an empty one, goes to onDone.
            if (www.isNetworkError || www.isHttpError)
            {
                onError?.Invoke(www.error);
                UnityEngine.Debug.Log("WWWError: " + www.error);
            }
            else
            {
                onDone?.Invoke(www.downloadHandler.text);
            }


        }
    }

    static IEnumerator WebImageRoutine(string URL, Action<Texture> onDone = null, Action<string> onError = null)
    {
        if (URL == "" && !URL.ToLower().Contains(".jpg") && !URL.ToLower().Contains(".png")) yield break;

        using (UnityWebRequest www = UnityWebRequestTexture.GetTexture(URL))
        {
            yield return www.SendWebRequest();

            // Here failure is judged by a non-empty error string; on success the handler is cast
            // so the decoded texture can be read.
            if (!string.IsNullOrEmpty(www.error))
            {
                onError?.Invoke(www.error);
                UnityEngine.Debug.LogError("WebImageError: " + www.error);
            }
            else
            {
                var tex = ((DownloadHandlerTexture) www.downloadHandler).texture;
                onDone?.Invoke(tex);
            }
        }
    }

    public static void InitInteraction()
    {
        // Only the first call does any work; later calls reuse the cached host.
        if (Interaction == null)
        {
            var name = "WebInteraction";
            // An object with this name that is already in the scene is reused and its component
            // taken as the host; a newly made one survives scene loads.
            if (GameObject.Find(name) == null)
            {
                var Container = new GameObject();
                Container.name = name;
                Interaction = Container.AddComponent<WebInteraction>();
                GameObject.DontDestroyOnLoad(Container);
            }
            else
                Interaction = GameObject.Find(name).GetComponent<WebInteraction>();
        }
    }
}
