/*
 * Caches downloaded textures by URL for callers that ask on every frame. Get returns the cached
 * texture once it is present and the fallback until then, and it starts at most one download at a
 * time. Load fills the entry through Web.LoadImage, Unload drops it, and Check reports whether the
 * cached textures fit a pixel budget.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class WebImage
{
    public static bool IsBusy { get; private set; }

    private static Dictionary<string, Texture> buffer = new Dictionary<string, Texture>();

    public static Texture Get(string url, Texture alt = null, Action<Texture> onLoad = null)
    {
        if (buffer.ContainsKey(url))
        {
            if (buffer[url] != null) return buffer[url];
        }
        else if (!IsBusy)
        {
            // A null entry reserves the URL so it is not requested twice. A URL asked for while
            // another load runs gets no entry and is retried on a later call. A failed load leaves
            // the null entry, so Get keeps returning the fallback for it.
            buffer.Add(url, null);
            Load(url, onLoad);
        }
        return alt;
    }

    public static void Load(string url, Action<Texture> onLoad = null)
    {
        if (!string.IsNullOrEmpty(url) && IsBusy == false)
        {
            IsBusy = true;
            Web.LoadImage(url, tex =>
            {
                Debug.Log("WebImage.Load: " + url);
                buffer.Push(url, tex);

                onLoad?.Invoke(tex);

                IsBusy = false;
            },
            error =>
            {
                Debug.LogError("WebImage.Load: " + url + " -> " + error);
                IsBusy = false;
            });
        }
    }

    public static void Unload(string url)
    {
        if (buffer.ContainsKey(url))
        {
            Debug.Log("WebImage.Unload: " + url);
            buffer[url] = null;
            buffer.Remove(url);
        }
    }

    /// <summary>
    /// 250000 pixels is, for example, one 500 by 500 texture; Check only reports against this limit
    /// and removes nothing.
    /// </summary>
    private const int MaxPixelsInMemory = 250000;

    public static bool Check()
    {
        int pixels = 0;
        foreach(Texture tex in buffer.Values)
        {
            if(tex != null)
                pixels += tex.width * tex.height;
        }

        return pixels <= MaxPixelsInMemory;
    }
}
