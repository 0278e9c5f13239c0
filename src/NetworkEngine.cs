/*
 * Manages Photon connections across the app IDs listed in Global.Servers. GetServersList visits
 * them one at a time: it connects, waits for a room list update and a short delay, records player
 * and room counts, then moves to the next entry. After the last entry, ConnectBest connects to a
 * server with room left. Callbacks are delegates stored on one persistent NetworkEngineInteraction
 * component, and each one is cleared after it fires, so every Connect or Disconnect call installs
 * its own handlers. The public entry points call InitInteraction themselves before touching those
 * fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Photon;
using Photon.Realtime;
using Photon.Pun;
using UnityEngine;
using System.Collections;

public class NetworkEngine
{
    /// <summary>
    /// One scanned server; ConnectBest compares Online with MaxOnline to decide whether it has
    /// room.
    /// </summary>
    public class Server
    {
        public int ID;
        public string AppID = "";
        public int Online;
        public int MaxOnline;
        public int Rooms;

        public override string ToString()
        {
            // Only the first eight characters of AppID are shown, followed by asterisks.
            return $"ID: {ID} App: {AppID.Substring(0, 8)}**** Online: {Online} Max: {MaxOnline} Rooms: {Rooms}";
        }
    }

    public static NetworkEngineInteraction Interaction { get; private set; }
    public static Server CurrentServer { get; private set; }
    public static List<Server> ServersList { get; private set; } = new List<Server>();
    public static Action OnConnectingComplete { get; private set; }

    /// <summary>
    /// When ServersList is null, the lifted comparison null &gt; 0 is false, so this reports no
    /// servers.
    /// </summary>
    public static bool HasServers { get { return ServersList?.Count > 0; } }
    public static bool ServerConnected { get { return HasServers && CurrentServer != null && PhotonNetwork.IsConnectedAndReady; } }
    public static bool IsReady
    {
        get { return PhotonNetwork.IsConnected && PhotonNetwork.InRoom; }
    }

    public static bool InProcess { get; private set; }

    public static string Nickname
    {
        get { return Global.User.Nickname; }
    }

    public static void SetupSettings()
    {
        AppSettings settings = PhotonNetwork.PhotonServerSettings.AppSettings;

        PhotonNetwork.AutomaticallySyncScene = true;
        // The value is in seconds: 3600 * 24 = 86400, one day.
        PhotonNetwork.KeepAliveInBackground = 3600 * 24;

        settings.AppVersion = Global.Version.ToString();

        // WebGL builds outside the editor are switched to secure WebSocket.
        if (!Application.isEditor)
            if (Application.platform == RuntimePlatform.WebGLPlayer)
                if (settings.Protocol != ExitGames.Client.Photon.ConnectionProtocol.WebSocketSecure)
                    settings.Protocol = ExitGames.Client.Photon.ConnectionProtocol.WebSocketSecure;
    }

    public static void SelectServer(string AppID)
    {
        // CurrentServer is null when AppID is not yet in ServersList, as during a scan, but the
        // app ID is still applied to the settings.
        CurrentServer = ServersList.Find(s => s.AppID == AppID);
        PhotonNetwork.PhotonServerSettings.AppSettings.AppIdRealtime = AppID;
    }

    /// <summary>
    /// Recursive over Global.Servers, with offset as the index and ID = offset + 1 as a 1-based
    /// number; Global.Servers is indexed directly, so offset must be within its count.
    /// </summary>
    public static void GetServersList(int offset = 0)
    {
        InProcess = true;

        float waitTime = 0.1f;

        // Only the call with offset 0 starts a new scan and empties the previous results.
        if (offset == 0) { Debug.Log("GetServersList recursion began..."); ServersList.Clear(); }
        var servers = Global.Servers; var server = Global.Servers[offset];
        string AppID = server.Key; int ID = offset + 1;

        void OnConnected()
        {
            // Connect joins the lobby once the master connection is up, and the lobby then
            // delivers a room list; that one-shot update is what starts the stats read.
            Interaction.RoomListUpdate = OnRoomListUpdate;

            void OnRoomListUpdate(List<RoomInfo> rooms)
            {
                // Waits 0.1 s after the room list arrives before reading the counts.
                Interaction.Wait(CollectStats, waitTime);
            }
            void CollectStats()
            {
                // If the connection dropped during the wait, this server is left out but the scan
                // still moves on.
                if (PhotonNetwork.IsConnected)
                {
                    int players = PhotonNetwork.CountOfPlayers;
                    int rooms = PhotonNetwork.CountOfRooms;
                    ServersList.Add(new Server() { ID = ID, AppID = AppID, Online = players, MaxOnline = server.MaxOnline, Rooms = rooms });
                    Debug.Log($"Connected: {ID}/{servers.Count} | Players: {players}, Rooms: {rooms}");
                }
                Next();
            }
        }

        void Connect()
        {
            NetworkEngine.Connect(AppID, OnConnected, cause =>
            {
                // A server refusing with MaxCcuReached is recorded as full (Online = MaxOnline),
                // so ConnectBest skips it; other failure causes leave it out of the list.
                if (cause == DisconnectCause.MaxCcuReached)
                    ServersList.Add(new Server() { ID = ID, AppID = AppID, Online = server.MaxOnline, MaxOnline = server.MaxOnline, Rooms = 0 });
                Next();
            });
        }

        void Next()
        {
            // offset is the captured local, so ++offset advances this call's index before it
            // recurses to the next entry.
            if (++offset < servers.Count)
            {
                GetServersList(offset);
            }
            else
            {
                // OnConnectingComplete fires right after ConnectBest starts its connection, not
                // when that connection succeeds.
                ConnectBest();

                OnConnectingComplete?.Invoke();

                Debug.Log("GetServersList recursion finished:");
                foreach (var s in ServersList) Debug.Log(s.ToString());
                InProcess = false;
            }
        }

        // An existing connection is dropped first, and connecting starts from the disconnect
        // callback.
        if (PhotonNetwork.IsConnected) Disconnect(Connect);
        else Connect();
    }

    public static void ConnectBest()
    {
        // Picks the most populated server that still has at least two free slots; with 19/20 and
        // 18/20, the first fails 19 <= 18 and the second passes 18 <= 18. If none qualifies,
        // nothing is connected.
        var serversByOnline = ServersList.OrderByDescending(server => server.Online);

        foreach (var server in serversByOnline)
        {
            if (server.Online <= server.MaxOnline - 2)
            {
                Debug.Log("Selected server: " + server.ToString());

                void Try()
                {
                    Connect(server.AppID,
                        () => Debug.Log("Connected server: " + server.ToString()),
                        cause =>
                        {
                            if (cause == DisconnectCause.MaxCcuReached)
                            {
                                // If the chosen server fills up meanwhile, it is recorded as full
                                // and selection runs again.
                                server.Online = server.MaxOnline;
                                ConnectBest();
                            }
                        });
                }

                if (PhotonNetwork.IsConnected) Disconnect(Try);
                else Try();
                // Only the first server that qualifies is tried.
                break;
            }
        }
    }

    public static void LeaveRoom()
    {
        InitInteraction();

        PhotonNetwork.LeaveRoom();
    }

    public static void Connect(string AppID, Action onConnected = null, Action<DisconnectCause> onConnectionFailed = null)
    {
        InitInteraction();
        SetupSettings();
        // The app ID is set before connecting, so ConnectUsingSettings uses this server.
        SelectServer(AppID);
        Connect(onConnected, onConnectionFailed);
    }

    public static void Connect(Action onConnected = null, Action<DisconnectCause> onConnectionFailed = null)
    {
        InitInteraction();

        // Joining the lobby on each master connection is what makes room list updates arrive.
        Interaction.Connected = () => {
            PhotonNetwork.JoinLobby();
            onConnected?.Invoke();
        };
        // Assigned even when null, which drops any failure handler left from an earlier call.
        Interaction.ConnectionFailed = onConnectionFailed;

        // Starting a new connection first drops any existing one, and connects once it is dropped.
        if (PhotonNetwork.IsConnected)
        {
            Disconnect(() => PhotonNetwork.ConnectUsingSettings());
            return;
        }

        PhotonNetwork.ConnectUsingSettings();
    }

    public static void Disconnect(Action onDisconnected = null)
    {
        InitInteraction();

        // This runs only on a disconnect caused by client logic; other causes go to
        // ConnectionFailed.
        Interaction.Disconnected = onDisconnected;
        
        PhotonNetwork.Disconnect();
    }

    public static void InitInteraction()
    {
        if (Interaction == null)
        {
            string name = "NetworkInteraction";
            // An existing object with this name is reused, so only one interaction object is
            // created; DontDestroyOnLoad keeps it across scene loads.
            if (GameObject.Find(name) == null)
            {
                GameObject interactionObject = new GameObject()
                {
                    name = name
                };
                Interaction = interactionObject.AddComponent<NetworkEngineInteraction>();

                UnityEngine.Object.DontDestroyOnLoad(interactionObject);
            }
            else
            {
                Interaction = GameObject.Find(name).GetComponent<NetworkEngineInteraction>();
            }
        }
    }
}

/// <summary>
/// Receives Photon callbacks and passes each to the matching delegate set by NetworkEngine. Every
/// delegate is cleared after it runs, so each handler fires at most once. RequireComponent makes
/// AddComponent attach a PhotonView as well.
/// </summary>
[RequireComponent(typeof(PhotonView))]
public class NetworkEngineInteraction : MonoBehaviourPunCallbacks
{
    public Action Connected;
    public Action<DisconnectCause> ConnectionFailed;
    public Action Disconnected;
    public Action<List<RoomInfo>> RoomListUpdate;

    public void OnEnable()
    {
        // Calling the base lets MonoBehaviourPunCallbacks register this component for Photon
        // callbacks.
        base.OnEnable();
    }

    #region Photon.PunBehaviour

    public override void OnJoinedLobby()
    {
        Debug.Log("OnJoinedLobby");
    }

    public override void OnRegionListReceived(RegionHandler regionHandler)
    {
        Debug.Log($"OnRegionListReceived: {regionHandler.BestRegion}");
    }

    public override void OnConnectedToMaster()
    {
        Debug.Log("OnConnectedToMaster");

        Connected?.Invoke();
        // Cleared after the invoke returns, so Connected fires once per assignment.
        Connected = null;
    }

    public override void OnDisconnected(DisconnectCause cause)
    {
        Debug.Log($"OnDisconnected: {cause}");

        // DisconnectByClientLogic comes from NetworkEngine.Disconnect; any other cause, including
        // MaxCcuReached, counts as a failed connection.
        if (cause == DisconnectCause.DisconnectByClientLogic)
        {
            Disconnected?.Invoke();
            Disconnected = null;
        }
        else
        {
            ConnectionFailed?.Invoke(cause);
            ConnectionFailed = null;
        }
    }

    public override void OnRoomListUpdate(List<RoomInfo> roomList)
    {
        Debug.Log("OnRoomListUpdate");

        RoomListUpdate?.Invoke(roomList);
        // One-shot, like the other delegates.
        RoomListUpdate = null;
    }

    #endregion

    public void Wait(Action onWait, float seconds)
    {
        // The coroutine runs on this persistent object, so the wait continues across scene loads.
        StartCoroutine(WaitRoutine(onWait, seconds));
    }

    private IEnumerator WaitRoutine(Action onWait, float seconds)
    {
        yield return new WaitForSeconds(seconds);
        onWait?.Invoke();
    }
}
