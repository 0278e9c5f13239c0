/*
 * Shares the local player's position, facing, animation and flashlight with other room members
 * through RPCs, and keeps one avatar object per remote player, named from their nickname. Update
 * picks an animation ID and a send interval from the input and sends on that interval. Receivers
 * create an avatar on the first packet from a sender and pass later packets to its NetworkMember.
 * A quit RPC removes the sender's avatar and posts a chat notice.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Photon.Pun;
using Photon.Realtime;

public class NetworkPlayers : MonoBehaviourPunCallbacks
{
    public NetworkGame NetworkGame;

    /// <summary>
    /// Time of the last periodic send; together with SendRate it forms the interval timer.
    /// </summary>
    float StartTime;

    const string PlayerPattern = "Player_{0}";

    int AnimationID = 0;

    float SendRate = 0.5f;

    public void Init(NetworkGame NetworkGame)
    {
        this.NetworkGame = NetworkGame;
    }

    public void Awake()
    {
        StartTime = Time.realtimeSinceStartup;
    }

    public void Update()
    {
        // Animation IDs are 0 for idle, 1 for moving, 2 for moving with Left Shift held and 3 for
        // a jump. Moving sends every 0.15 s and standing every 0.3 s.
        if (Input.GetAxis("Vertical") != 0 || Input.GetAxis("Horizontal") != 0)
        {
            if(!Input.GetKey(KeyCode.LeftShift))
            {
                AnimationID = 1;
            } else
            {
                AnimationID = 2;
            }

            SendRate = 0.15f;
        }
        else
        {
            AnimationID = 0;
            SendRate = 0.3f;
        }

        // A jump sets its own values for this frame and is sent at once, because the next frame's
        // movement check would overwrite ID 3 before a periodic send picked it up.
        if (Input.GetKeyDown(KeyCode.Space))
        {
            AnimationID = 3;
            SendRate = 0.2f;

            SendPlayerData();
        }

        // For example, standing still sends about every 0.3 s. Nothing is sent until NetworkEngine
        // reports ready.
        if (NetworkEngine.IsReady && (Time.realtimeSinceStartup - StartTime) > SendRate)
        {
            SendPlayerData();
            StartTime = Time.realtimeSinceStartup;
        }
    }

    public void CreatePlayer(Player player)
    {
        var p = Object.Instantiate(NetworkGame.Member);
        var name = string.Format(PlayerPattern, player.NickName);

        // Avatars are found again only by this Player_<nickname> name, so the name is the only
        // link between a sender and its object.
        p.name = name;
        var nameTag = GameObject.Find($"{name}/PlayerName").GetComponent<TextMesh>();

        nameTag.text = player.NickName;

        if(p.GetComponent<NetworkMember>() != null)
        {
            p.GetComponent<NetworkMember>().Player = player;
        }
    }

    public GameObject FindPlayer(string nickname)
    {
        return GameObject.Find(string.Format(PlayerPattern, nickname));
    }

    public void DestroyPlayer(string nickname)
    {
        if(IsPlayerExists(nickname))
        {
            Object.Destroy(FindPlayer(nickname));
        }
    }

    public bool IsPlayerExists(string nickname)
    {
        return GameObject.Find(string.Format(PlayerPattern, nickname)) != null;
    }

    #region RPC_REQUEST

    public void SendPlayerData()
    {
        if(NetworkGame.Player == null)
        {
            return;
        }

        Vector3 pos = NetworkGame.Player.transform.position;
        float y = NetworkGame.Player.transform.rotation.eulerAngles.y;

        bool FlashLight = NetworkGame.GameIO.Player.FlashLightEnabled;

        // The order must match ReceivePlayerData's parameters; PUN supplies the trailing
        // PhotonMessageInfo. SendRate travels with the data and is passed to MoveTo.
        object[] data = new object[] {
            pos.x, pos.y, pos.z, y, AnimationID, FlashLight, SendRate
        };

        NetworkGame.RPC("ReceivePlayerData", RpcTarget.Others, data);
    }

    [PunRPC]
    public void ReceivePlayerData(float x, float y, float z, float r, int AnimationID, bool FlashLightEnabled, float SendRate, PhotonMessageInfo info)
    {
        var player_name = NetworkGame.GetSenderNickname(info);
        // Packets carrying the local nickname are ignored, and an avatar is created from the first
        // packet of each new sender.
        if (player_name != PhotonNetwork.NickName)
        {
            if (!IsPlayerExists(player_name))
            {
                CreatePlayer(info.Sender);
            }

            if (IsPlayerExists(player_name))
            {
                NetworkMember p = FindPlayer(player_name).GetComponent<NetworkMember>();
                p.MoveTo(new Vector3(x, y, z), r, SendRate);
                p.SetAnimation(AnimationID);
                p.SetFlashLight(FlashLightEnabled);
            }
        }
    }

    public void SendPlayerQuit()
    {
        // Sent to everyone, including the sender, whose own copy is ignored by the nickname check.
        NetworkGame.RPC("ReceivePlayerQuit", RpcTarget.All);
    }

    [PunRPC]
    public void ReceivePlayerQuit(PhotonMessageInfo info)
    {
        var player_name = NetworkGame.GetSenderNickname(info);
        if (player_name != PhotonNetwork.NickName)
        {
            // Only a known avatar is removed and announced, so a quit from a player never seen
            // produces no chat message.
            if (IsPlayerExists(player_name))
            {
                DestroyPlayer(player_name);
                NetworkGame.GameIO.Chat.Push(new ChatMessage(
                    "",
                    string.Format("Игрок '{0}' вышел", player_name),
                    ChatMessageType.ServerWarning
                ));
            }
        }
    }

    #endregion
}
