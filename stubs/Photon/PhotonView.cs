// Stand-in for Photon PUN 2's views, RPCs and callback behaviours: an RPC runs the [PunRPC] methods on the view's
// object when its target includes the local player (the only client); what goes to others is kept in PhotonNetwork.Sent.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using ExitGames.Client.Photon;
using Photon.Realtime;
using UnityEngine;

namespace Photon.Pun
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class PunRPC : Attribute { }

    /// <summary>
    /// This stub has only All and Others; PUN 2's RpcTarget also has MasterClient and buffered and
    /// via-server targets.
    /// </summary>
    public enum RpcTarget { All, Others }

    /// <summary>
    /// Here the info carries only Sender; PUN's PhotonMessageInfo also gives the photonView and the
    /// send time.
    /// </summary>
    public readonly struct PhotonMessageInfo
    {
        public readonly Player Sender;
        public PhotonMessageInfo(Player sender) { Sender = sender; }
    }

    public class PhotonView : MonoBehaviour
    {
        private Player owner;
        public int ViewID { get; set; }
        /// <summary>The player it was transferred to, else the master client, as for a scene view.</summary>
        public Player Owner => owner ?? PhotonNetwork.MasterClient;
        public bool IsOwnerActive => Owner != null && PhotonNetwork.PlayerList.Contains(Owner);
        public void TransferOwnership(Player newOwner) => owner = newOwner;

        public void RPC(string methodName, RpcTarget target, params object[] parameters)
        {
            if (!CanSend(methodName)) return;
            PhotonNetwork.Sent.Add((methodName, null, parameters ?? new object[0]));
            if (target == RpcTarget.All) Execute(methodName, parameters ?? new object[0]);
        }

        public void RPC(string methodName, Player targetPlayer, params object[] parameters)
        {
            if (!CanSend(methodName)) return;
            if (targetPlayer == PhotonNetwork.LocalPlayer) Execute(methodName, parameters ?? new object[0]);
            else PhotonNetwork.Sent.Add((methodName, targetPlayer, parameters ?? new object[0]));
        }

        private static bool CanSend(string methodName)
        {
            if (PhotonNetwork.InRoom) return true;
            Debug.LogError($"RPC {methodName} not sent: RPCs can only be sent in rooms.");
            return false;
        }

        /// <summary>Calls every [PunRPC] method of that name on this object's behaviours whose parameters take the
        /// arguments, with a trailing PhotonMessageInfo from the local player if it asks for one.</summary>
        private void Execute(string methodName, object[] args)
        {
            var found = false;
            foreach (var behaviour in GetComponents<MonoBehaviour>())
                for (var type = behaviour.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
                    foreach (var method in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (method.Name != methodName || !method.IsDefined(typeof(PunRPC), true)) continue;
                        var types = method.GetParameters().Select(p => p.ParameterType).ToArray();
                        var call = types.Length == args.Length + 1 && types[^1] == typeof(PhotonMessageInfo)
                            ? args.Append(new PhotonMessageInfo(PhotonNetwork.LocalPlayer)).ToArray() : args;
                        if (types.Length != call.Length || types.Zip(call).Any(p => p.Second == null ? p.First.IsValueType : !p.First.IsInstanceOfType(p.Second))) continue;
                        found = true;
                        try { method.Invoke(behaviour, call); }
                        catch (TargetInvocationException e)
                        {
                            Debug.LogException(e.InnerException);
                            if (Engine.ThrowErrors) ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                        }
                    }
            if (!found) Debug.LogError($"PhotonView {ViewID}: no [PunRPC] method {methodName} takes {args.Length} argument(s).");
        }
    }

    public class MonoBehaviourPun : MonoBehaviour
    {
        /// <summary>
        /// This stub looks only on this object and searches on each access; PUN's property also
        /// finds a view on a parent object and caches it.
        /// </summary>
        public PhotonView photonView => GetComponent<PhotonView>();
    }

    /// <summary>Receives the client's callbacks while enabled on an active object.</summary>
    public class MonoBehaviourPunCallbacks : MonoBehaviourPun
    {
        /// <summary>
        /// Empty here, unlike PUN, where OnEnable registers the object as a callback target; in
        /// this stub PhotonNetwork.Raise finds the enabled behaviours itself.
        /// </summary>
        public virtual void OnEnable() { }
        public virtual void OnConnectedToMaster() { }
        public virtual void OnDisconnected(DisconnectCause cause) { }
        public virtual void OnRegionListReceived(RegionHandler regionHandler) { }
        public virtual void OnJoinedLobby() { }
        public virtual void OnLeftLobby() { }
        public virtual void OnRoomListUpdate(List<RoomInfo> roomList) { }
        public virtual void OnCreatedRoom() { }
        public virtual void OnCreateRoomFailed(short returnCode, string message) { }
        public virtual void OnJoinedRoom() { }
        public virtual void OnJoinRoomFailed(short returnCode, string message) { }
        public virtual void OnLeftRoom() { }
        public virtual void OnMasterClientSwitched(Player newMasterClient) { }
        public virtual void OnPlayerEnteredRoom(Player newPlayer) { }
        public virtual void OnPlayerLeftRoom(Player otherPlayer) { }
        public virtual void OnRoomPropertiesUpdate(Hashtable propertiesThatChanged) { }
        public virtual void OnPlayerPropertiesUpdate(Player targetPlayer, Hashtable changedProps) { }
    }
}
