using System;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.Networking;
using Object = UnityEngine.Object;

[Serializable]
public class ForgeBuildSettings
{
    public string Domain;
    public string DevDomain;

    public bool DomainHTTPS = true;
    public bool DevDomainHTTPS = true;

    public string Version;
    /// <summary>
    /// Leading characters up to the first letter: "1.4.2b3" gives "1.4.2", and a version starting
    /// with a letter gives "".
    /// </summary>
    public string VersionNumeric
    {
        get
        {
            if (Version == null)
                return "";

            // Find the beginning numbers, which is the build version
            string build = "";
            foreach (char c in Version)
            {
                if (Char.IsLetter(c))
                    break;

                build += c;
            }

            return build;
        }
    }

    public string VersionFull
    {
        get
        {
            return string.Format("{0} ({1})", Version, Channel);
        }
    }

    public ReleaseChannel Channel;

    /// <returns>The domain used by the current channel.</returns>
    public string GetDomain()
    {
        return GetDomain(Channel);
    }

    /// <returns>Whether the host should be HTTPS.</returns>
    public bool GetUseHTTPS()
    {
        return GetUseHTTPS(Channel);
    }

    /// <returns>The host URL used by the current channel, as a string.</returns>
    public string GetHost()
    {
        return GetHost(Channel);
    }

    /// <param name="channel">Channel.</param>
    /// <returns>The domain URL used by the specified channel as a string.</returns>
    public string GetDomain(ReleaseChannel channel)
    {
        // Only Alpha uses the dev domain; every other channel uses Domain.
        if (channel == ReleaseChannel.Alpha)
            return DevDomain;
        return Domain;
    }

    /// <param name="channel">Channel.</param>
    /// <returns>Whether the specified channel should use HTTPS.</returns>
    public bool GetUseHTTPS(ReleaseChannel channel)
    {
        if (channel == ReleaseChannel.Alpha)
            return DevDomainHTTPS;
        return DomainHTTPS;
    }

    /// <param name="channel">Channel.</param>
    /// <returns>The platform URL used by the specified channel, as a string.</returns>
    public string GetHost(ReleaseChannel channel)
    {
        return string.Format("{0}://{1}", GetUseHTTPS(channel) ? "https" : "http", GetDomain(channel));
    }

    /// <summary>
    /// Reads a JSON text asset from Resources; a missing or empty asset logs an error and returns
    /// defaults, so callers never get null from this path.
    /// </summary>
    public static ForgeBuildSettings Load()
    {
        // Attempt to load from file
        TextAsset data = Resources.Load<TextAsset>("Dynamic/ForgeBuildSettings");
        if (data != null)
        {
            if (!String.IsNullOrEmpty(data.text))
            {
                return Decode(data.text);
            }
            else
            {
                Debug.LogError("BuildSettings data is empty");
            }
        }
        else
        {
            Debug.LogError("Couldn't load BuildSettings");
        }

        // Return empty if not loaded
        return new ForgeBuildSettings();
    }

    public void Save()
    {
    }

    public static ForgeBuildSettings Decode(string data)
    {
        // Fields missing from the JSON keep their default values.
        return JsonUtility.FromJson<ForgeBuildSettings>(data);
    }

    public string Encode()
    {
        return JsonUtility.ToJson(this);
    }
}
