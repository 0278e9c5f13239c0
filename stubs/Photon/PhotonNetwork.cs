// Stand-in for Photon PUN 2 and the Photon cloud (PhotonNetwork): one process, one client. An operation changes the
// client state at once to its in-between state; its answer comes at the next frame, as at Photon's service tick:
// the final state, then the callbacks on every enabled MonoBehaviourPunCallbacks.
using System;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using Photon.Realtime;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Photon.Pun
{
    public class ServerSettings
    {
        public AppSettings AppSettings = new AppSettings();
    }

    public static class PhotonNetwork
    {
        internal static readonly List<Room> rooms = new List<Room>(); // every room this process made, on any app ID
        private static readonly List<Action> answers = new List<Action>();
        private static GameObject handler;
        private static string app;

        public static ServerSettings PhotonServerSettings { get; private set; } = new ServerSettings();
        public static bool AutomaticallySyncScene { get; set; }
        public static float KeepAliveInBackground { get; set; } = 60f;
        public static ClientState NetworkClientState { get; private set; } = ClientState.PeerCreated;
        public static Player LocalPlayer { get; private set; } = new Player("", 1, true);
        public static Room CurrentRoom { get; private set; }
        /// <summary>For tests: the RPCs sent to other clients (To null: to all of them), which reach nobody here.</summary>
        public static readonly List<(string Method, Player To, object[] Args)> Sent = new();
        /// <summary>For tests: an app ID's CCU limit; connecting when its other players reach it fails with MaxCcuReached.</summary>
        public static readonly Dictionary<string, int> MaxCcu = new();

        public static string NickName { get => LocalPlayer.NickName; set => LocalPlayer.NickName = value; }
        public static bool IsConnected => NetworkClientState != ClientState.PeerCreated && NetworkClientState != ClientState.Disconnected;
        public static bool IsConnectedAndReady => NetworkClientState is ClientState.ConnectedToMasterServer or ClientState.JoinedLobby or ClientState.Joined;
        public static bool InLobby => NetworkClientState == ClientState.JoinedLobby;
        public static bool InRoom => NetworkClientState == ClientState.Joined;
        public static bool IsMasterClient => InRoom && LocalPlayer.IsMasterClient;
        public static Player MasterClient => CurrentRoom?.Master;
        public static Player[] PlayerList => CurrentRoom?.players.OrderBy(p => p.ActorNumber).ToArray() ?? new Player[0];

        private static IEnumerable<Room> AppRooms => rooms.Where(r => r.AppId == app);
        public static int CountOfRooms => IsConnected ? AppRooms.Count() : 0;
        public static int CountOfPlayersInRooms => IsConnected ? AppRooms.Sum(r => r.PlayerCount) : 0;
        public static int CountOfPlayers => IsConnected ? AppRooms.Sum(r => r.players.Count(p => !p.IsLocal)) + 1 : 0;

        /// <summary>Forgets every room, player, setting and pending answer: a fresh cloud for the next test (call it beside Engine.Reset).</summary>
        public static void Reset()
        {
            answers.Clear();
            rooms.Clear();
            Sent.Clear();
            MaxCcu.Clear();
            if (handler) UnityEngine.Object.DestroyImmediate(handler);
            handler = null;
            app = null;
            CurrentRoom = null;
            NetworkClientState = ClientState.PeerCreated;
            PhotonServerSettings = new ServerSettings();
            AutomaticallySyncScene = false;
            KeepAliveInBackground = 60f;
            Player.LastActor = 1;
            LocalPlayer = new Player("", 1, true);
        }

        public static bool ConnectUsingSettings()
        {
            if (IsConnected && NetworkClientState != ClientState.Disconnecting) return Refuse("ConnectUsingSettings");
            var appId = PhotonServerSettings.AppSettings.AppIdRealtime;
            NetworkClientState = ClientState.ConnectingToMasterServer;
            Later(() =>
            {
                if (MaxCcu.TryGetValue(appId ?? "", out var max) && rooms.Where(r => r.AppId == appId).Sum(r => r.players.Count(p => !p.IsLocal)) >= max)
                {
                    NetworkClientState = ClientState.Disconnected;
                    Raise(c => c.OnDisconnected(DisconnectCause.MaxCcuReached));
                    return;
                }
                app = appId;
                NetworkClientState = ClientState.ConnectedToMasterServer;
                Raise(c => c.OnConnectedToMaster());
            });
            return true;
        }

        public static void Disconnect()
        {
            if (!IsConnected) return;
            NetworkClientState = ClientState.Disconnecting;
            Later(() =>
            {
                var wasInRoom = LeaveCurrentRoom();
                NetworkClientState = ClientState.Disconnected;
                if (wasInRoom) Raise(c => c.OnLeftRoom());
                Raise(c => c.OnDisconnected(DisconnectCause.DisconnectByClientLogic));
            });
        }

        /// <summary>For tests: the connection is lost at the next frame (OnDisconnected with that cause).</summary>
        public static void Drop(DisconnectCause cause) => Later(() =>
        {
            LeaveCurrentRoom();
            NetworkClientState = ClientState.Disconnected;
            Raise(c => c.OnDisconnected(cause));
        });

        /// <summary>For tests: a room that other clients made on that app ID; its first player is the master.</summary>
        public static Room AddRoom(string appId, string roomName, int maxPlayers, params Player[] players)
        {
            var room = new Room(roomName, new RoomOptions { MaxPlayers = maxPlayers }, appId);
            rooms.Add(room);
            foreach (var player in players) room.Enter(player);
            return room;
        }

        public static bool JoinLobby()
        {
            if (NetworkClientState != ClientState.ConnectedToMasterServer) return Refuse("JoinLobby");
            NetworkClientState = ClientState.JoiningLobby;
            Later(() =>
            {
                NetworkClientState = ClientState.JoinedLobby;
                Raise(c => c.OnJoinedLobby());
                var list = AppRooms.Where(r => r.IsVisible).ToList<RoomInfo>();
                Raise(c => c.OnRoomListUpdate(list));
            });
            return true;
        }

        public static bool JoinOrCreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby) =>
            Join(roomName, roomOptions ?? new RoomOptions());

        public static bool JoinRoom(string roomName) => Join(roomName, null);

        /// <summary>Joins the room of this name on the current app ID, or creates it when options are given.</summary>
        private static bool Join(string roomName, RoomOptions create)
        {
            var before = NetworkClientState;
            if (before != ClientState.ConnectedToMasterServer && before != ClientState.JoinedLobby) return Refuse("JoinRoom");
            NetworkClientState = ClientState.Joining;
            Later(() =>
            {
                var room = AppRooms.FirstOrDefault(r => r.Name == roomName);
                var (code, error) = room == null ? (create == null ? ((short)32758, "Game does not exist") : ((short)0, null))
                    : !room.IsOpen ? ((short)32764, "Game closed")
                    : room.MaxPlayers > 0 && room.PlayerCount >= room.MaxPlayers ? ((short)32765, "Game full") : ((short)0, null);
                if (error != null)
                {
                    NetworkClientState = before;
                    Raise(c => c.OnJoinRoomFailed(code, error));
                    return;
                }
                var created = room == null;
                if (created) rooms.Add(room = new Room(roomName, create, app));
                room.Enter(LocalPlayer);
                CurrentRoom = room;
                NetworkClientState = ClientState.Joined;
                if (created) Raise(c => c.OnCreatedRoom());
                Raise(c => c.OnJoinedRoom());
            });
            return true;
        }

        public static bool LeaveRoom(bool becomeInactive = true)
        {
            if (!InRoom) return Refuse("LeaveRoom");
            NetworkClientState = ClientState.Leaving;
            Later(() =>
            {
                LeaveCurrentRoom();
                NetworkClientState = ClientState.ConnectedToMasterServer;
                Raise(c => c.OnLeftRoom());
                Raise(c => c.OnConnectedToMaster());
            });
            return true;
        }

        private static bool LeaveCurrentRoom()
        {
            var room = CurrentRoom;
            CurrentRoom = null;
            room?.Exit(LocalPlayer);
            return room != null;
        }

        /// <summary>The master hands the master role to another player of the room; the switch is at once.</summary>
        public static bool SetMasterClient(Player masterClientPlayer)
        {
            if (!IsMasterClient || masterClientPlayer == null || !CurrentRoom.players.Contains(masterClientPlayer)) return false;
            CurrentRoom.MasterClientId = masterClientPlayer.ActorNumber;
            Later(() => Raise(c => c.OnMasterClientSwitched(masterClientPlayer)));
            return true;
        }

        public static void LoadLevel(int levelNumber) => SceneManager.LoadScene(levelNumber);

        private static bool Refuse(string operation)
        {
            Debug.LogError($"{operation} is not possible in client state {NetworkClientState}.");
            return false;
        }

        /// <summary>Sets custom properties at once (a null value removes its key) and raises their callback at the next frame.</summary>
        internal static void SetProperties(Hashtable properties, Hashtable changes, Action<MonoBehaviourPunCallbacks> callback)
        {
            foreach (var pair in changes)
                if (pair.Value == null) properties.Remove(pair.Key);
                else properties[pair.Key] = pair.Value;
            Later(() => Raise(callback));
        }

        /// <summary>Queues an answer of the cloud for the next frame.</summary>
        internal static void Later(Action answer)
        {
            answers.Add(answer);
            if (handler) return;
            handler = new GameObject("PhotonMono") { hideFlags = HideFlags.HideInHierarchy };
            handler.AddComponent<PhotonHandler>();
            UnityEngine.Object.DontDestroyOnLoad(handler);
        }

        /// <summary>Runs the answers queued before this frame; those that they queue wait for the next one.</summary>
        internal static void Dispatch()
        {
            for (var count = answers.Count; count > 0 && answers.Count > 0; count--)
            {
                var answer = answers[0];
                answers.RemoveAt(0);
                answer();
            }
        }

        internal static void Raise(Action<MonoBehaviourPunCallbacks> callback)
        {
            foreach (var target in UnityEngine.Object.FindObjectsOfType<MonoBehaviourPunCallbacks>())
            {
                if (!target || !target.enabled) continue;
                try { callback(target); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    if (Engine.ThrowErrors) throw;
                }
            }
        }
    }

    /// <summary>The hidden object whose Update is Photon's service tick.</summary>
    internal sealed class PhotonHandler : MonoBehaviour
    {
        private void Update() => PhotonNetwork.Dispatch();
    }
}
