/*
 * Holds the session ID and token. On the web they arrive as JSON passed back to SetClientData; on
 * other platforms they come from PlayerPrefs. A non-empty ID is stored, saved and followed by an
 * account request. An empty ID falls back to the saved session, and if there is no saved session
 * the authorization screen is enabled. IDs have the form platform_user, and the platform checks
 * compare that prefix.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.Networking;

public class Secure
{
    public static string
        ID = "",
        Token = "";

    /// <summary>
    /// Both properties parse ID on every read. An empty ID reads as platform "std" and user "0".
    /// </summary>
    public static string PlatformID { get { return ClientUserID.Parse(ID).Platform; } }
    public static string UserID { get { return ClientUserID.Parse(ID).ID; } }

    public static WWWForm CreateAuthForm()
    {
        var form = new WWWForm();
        form.AddField("ID", ID);
        form.AddField("Token", Token); // Server Only

        return form;
    }

    public static void CallAuthData()
    {
        Web.InitInteraction();

        if (Platform.isWeb())
            Application.ExternalCall("CallAuthData", Web.Interaction.gameObject.name, "SetClientData");
        else
            StandaloneAuth();
    }

    public static void SetClientData(string data)
    {
        var clientData = ClientData.Parse(data);

        SetClientData(clientData.ID, clientData.Token);
    }

    public static void SetClientData(string ID, string Token)
    {
        // An empty ID hands over to StandaloneAuth, which reads the saved session instead.
        if (ID == "")
        {
            StandaloneAuth();
            return;
        }

        Secure.ID = ID;
        Secure.Token = Token;

        SaveSession(ID, Token);

        APIMethods.GetAccount();
    }

    public static void StandaloneAuth()
    {
        var ID = "";
        var Token = "";

        GetSession(ref ID, ref Token);
        // Both values must be present. A saved ID without a token opens authorization instead.
        if (ID != "" && Token != "")
        {
            SetClientData(ID, Token);
        }
        else
        {
            Authorization.Enabled = true;
        }
    }

    /// <summary>
    /// Builds the PlayerPrefs key prefix from the install path, so different install folders keep
    /// separate sessions. For example, path "ab" gives (97+98)*2 = 390.
    /// </summary>
    static int GetApplicationHash()
    {
        var path = Application.dataPath;

        var chars = path.ToCharArray();
        var result = 0;

        foreach (var ch in chars)
            result += Convert.ToInt32(ch);

        result *= chars.Length;

        return result;
    }

    public static void SaveSession(string ID, string Token)
    {
        var key = GetApplicationHash();

        PlayerPrefs.SetString(key + "_ID", ID);
        PlayerPrefs.SetString(key + "_Token", Token);
        PlayerPrefs.Save();
    }

    public static void GetSession(ref string ID, ref string Token)
    {
        var key = GetApplicationHash();

        ID = PlayerPrefs.GetString(key + "_ID", ID);
        Token = PlayerPrefs.GetString(key + "_Token", Token);
    }

    public static void Logout()
    {
        var key = GetApplicationHash();

        ID = "";
        Token = "";

        // Logout writes empty strings rather than deleting the keys. GetSession then returns empty
        // values, and StandaloneAuth opens authorization.
        PlayerPrefs.SetString(key + "_ID", ID);
        PlayerPrefs.SetString(key + "_Token", Token);
        PlayerPrefs.Save();
    }

    public static bool IsStandaloneAuthorizationAllowed()
    {
        return Platform.isStandalone() || Platform.isMobile() || Application.isEditor || IsSTD();
    }

    public static bool IsSTD()
    {
        return PlatformID == "std";
    }

    public static bool IsVK()
    {
        return PlatformID == "vk";
    }

    public static bool IsOK()
    {
        return PlatformID == "ok";
    }

    public static bool IsFB()
    {
        return PlatformID == "fb";
    }

    public static bool IsMM()
    {
        return PlatformID == "mm";
    }

    public static string SHA256(string text)
    {
        var crypt = new SHA256Managed();
        var hash = new StringBuilder();
        byte[] crypto = crypt.ComputeHash(Encoding.UTF8.GetBytes(text));
        foreach (byte theByte in crypto)
            hash.Append(theByte.ToString("X2"));

        return hash.ToString();
    }
}

[Serializable]
public struct ClientData
{
    public string
        ID,
        Token;

    public static ClientData Parse(string authData)
    {
        return JsonUtility.FromJson<ClientData>(authData);
    }
}

[Serializable]
public struct ClientUserID
{
    public string
        ID,
        Platform;

    public static ClientUserID Parse(string userID)
    {
        // Only the first two parts are used: "vk_123" gives platform vk and ID 123.
        userID = userID != "" ? userID : "std_0";
        var parts = userID.Split('_');

        return new ClientUserID() { ID = parts[1], Platform = parts[0] };
    }
}
