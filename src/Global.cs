/*
 * Holds process-wide static state: build settings, the signed-in user, the catalog and map lists
 * that UserDataObject.Apply swaps in from the server response, and the current map.
 */
using System.Collections.Generic;
using Photon.Pun;
using UnityEngine;

public class Global
{
    /// <summary>
    /// Process-wide state; UserDataObject.Apply replaces most of these lists and objects as a
    /// whole.
    /// </summary>
    public static ForgeBuildSettings BuildSettings = ForgeBuildSettings.Load();
    /// <summary>
    /// Read on each access, so it follows whatever BuildSettings holds, which its static
    /// initializer loads once.
    /// </summary>
    public static string Version => BuildSettings.Version;
    public static bool isGameReady = false, isGameError = false;
    public static string GameErrorText = "";
    public static UserEntity User = new UserEntity();
    public static UserDataObject UserData = null;
    /// <summary>
    /// Null until UserDataObject.Apply creates it; Apply first removes the previous instance from
    /// UserExtraData.Instances, which does no harm while this is still null.
    /// </summary>
    public static UserExtraData ExtraData = null;
    public static ServerConfig ServerConfig = new ServerConfig();
    public static List<Map> Maps = new List<Map>();
    public static List<int> VotedMaps = new List<int>();
    public static List<StoreItem> StoreItems = new List<StoreItem>();
    public static List<BankItem> BankItems = new List<BankItem>();
    public static List<SubscriptionItem> SubscriptionItems = new List<SubscriptionItem>();
    public static List<StoreItemOwnership> PurchasedItems = new List<StoreItemOwnership>();
    public static List<string> ActiveSubscriptions = new List<string>();
    public static List<Server> Servers = new List<Server>();

    public static int MapID = 0;
    public static Map CurrentMap = null;
    public static KeySet MapData = null;
    public static Texture2D MapThumbnail = null;

    public static int RequestedMapID = 0;

    /// <summary>
    /// Starts as the placeholder avatar and is replaced when Apply's load of the user's avatar
    /// image completes.
    /// </summary>
    public static Texture AvatarImage = UIResources.Avatar;

    /// <summary>
    /// True only when connected and inside a Photon room.
    /// </summary>
    public static bool IsMultiplayer
    {
        get
        {
            return PhotonNetwork.IsConnectedAndReady && PhotonNetwork.InRoom;
        }
    }
}
