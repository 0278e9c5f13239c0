// Stand-in for Photon PUN 2's Realtime layer (players, rooms, room options, client states, settings) and the
// ExitGames Hashtable and protocol types it uses.
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using Photon.Pun;

namespace Photon.Realtime
{
    public class Player
    {
        internal static int LastActor = 1;
        public string NickName { get; internal set; }
        public int ActorNumber { get; }
        public bool IsLocal { get; }
        public bool IsMasterClient => PhotonNetwork.MasterClient == this;
        public Hashtable CustomProperties { get; } = new Hashtable();

        /// <summary>Another client's player, for tests: as an RPC's sender, or put in a room with Room.AddPlayer.</summary>
        public Player(string nickName) : this(nickName, ++LastActor, false) { }
        internal Player(string nickName, int actorNumber, bool isLocal)
        {
            NickName = nickName;
            ActorNumber = actorNumber;
            IsLocal = isLocal;
        }

        public bool SetCustomProperties(Hashtable propertiesToSet)
        {
            PhotonNetwork.SetProperties(CustomProperties, propertiesToSet, c => c.OnPlayerPropertiesUpdate(this, propertiesToSet));
            return true;
        }

        public override string ToString() => $"#{ActorNumber:00} '{NickName}'";
    }

    public class RoomInfo
    {
        internal readonly List<Player> players = new List<Player>();
        public string Name { get; }
        public int MaxPlayers { get; }
        public bool IsOpen { get; }
        public bool IsVisible { get; }
        public bool RemovedFromList { get; }
        public int PlayerCount => players.Count;

        internal RoomInfo(string name, RoomOptions options)
        {
            Name = name;
            MaxPlayers = options.MaxPlayers;
            IsOpen = options.IsOpen;
            IsVisible = options.IsVisible;
        }

        public string ToStringFull() =>
            $"Room: '{Name}' {(IsVisible ? "visible" : "hidden")},{(IsOpen ? "open" : "closed")} {PlayerCount}/{MaxPlayers} players.";
    }

    public class Room : RoomInfo
    {
        internal readonly string AppId;
        internal int MasterClientId;
        public Hashtable CustomProperties { get; } = new Hashtable();

        internal Room(string name, RoomOptions options, string appId) : base(name, options) { AppId = appId; }

        internal Player Master => players.FirstOrDefault(p => p.ActorNumber == MasterClientId);

        public bool SetCustomProperties(Hashtable propertiesToSet)
        {
            PhotonNetwork.SetProperties(CustomProperties, propertiesToSet, c => c.OnRoomPropertiesUpdate(propertiesToSet));
            return true;
        }

        /// <summary>For tests: another client's player joins this room (OnPlayerEnteredRoom if it is the current room).</summary>
        public void AddPlayer(Player player)
        {
            Enter(player);
            if (this == PhotonNetwork.CurrentRoom) PhotonNetwork.Later(() => PhotonNetwork.Raise(c => c.OnPlayerEnteredRoom(player)));
        }

        /// <summary>For tests: another client's player leaves this room; if it was the master, the next player becomes master.</summary>
        public void RemovePlayer(Player player)
        {
            var switched = Exit(player);
            if (this != PhotonNetwork.CurrentRoom) return;
            PhotonNetwork.Later(() => PhotonNetwork.Raise(c => c.OnPlayerLeftRoom(player)));
            if (switched) PhotonNetwork.Later(() => PhotonNetwork.Raise(c => c.OnMasterClientSwitched(Master)));
        }

        /// <summary>The first player in an empty room (or in one whose master left) becomes master.</summary>
        internal void Enter(Player player)
        {
            if (!players.Contains(player)) players.Add(player);
            if (Master == null) MasterClientId = player.ActorNumber;
        }

        /// <summary>Returns whether the master role passed to another player.</summary>
        internal bool Exit(Player player)
        {
            players.Remove(player);
            // The cloud drops a room when its last player leaves.
            if (players.Count == 0) PhotonNetwork.rooms.Remove(this);
            if (Master != null) return false;
            MasterClientId = players.OrderBy(p => p.ActorNumber).FirstOrDefault()?.ActorNumber ?? 0;
            return MasterClientId != 0;
        }
    }

    public class RoomOptions
    {
        public int MaxPlayers;
        public bool IsVisible = true;
        public bool IsOpen = true;
    }

    public class TypedLobby { }

    public enum DisconnectCause { DisconnectByClientLogic, MaxCcuReached, ServerTimeout, ClientTimeout }

    public enum ClientState
    {
        PeerCreated, ConnectingToMasterServer, ConnectedToMasterServer, JoiningLobby, JoinedLobby,
        Joining, Joined, Leaving, Disconnecting, Disconnected
    }

    public class RegionHandler
    {
        public string BestRegion { get; }
    }

    public class AppSettings
    {
        public string AppIdRealtime;
        public string AppIdChat;
        public string AppVersion;
        public ConnectionProtocol Protocol;
    }
}

namespace ExitGames.Client.Photon
{
    public class Hashtable : Dictionary<object, object> { }

    public enum ConnectionProtocol { Udp = 0, WebSocketSecure = 5 }
}
