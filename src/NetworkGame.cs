/*
 * Keeps a shared voxel world in step across Photon clients. Each Send method wraps an RPC, and the
 * matching [PunRPC] Receive method applies the change locally, usually after dropping messages
 * whose sender nickname equals the local one. A joining client requests the whole map; a client
 * with a started world serializes it, cuts it into string chunks and streams them one RPC at a
 * time, and the requester reassembles them through the shared MapTransmission state. Access flags
 * for explosives, cheats and building are stored in room and player custom properties, which only
 * the master client writes. PUN callbacks report joins, leaves, master changes and disconnects in
 * chat and alerts.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SkyEngine;
using GeoEngine;
using System.Collections;
using TMPro;

using System.Linq;
using Photon.Pun;
using Photon.Realtime;
using ExitGames.Client.Photon;

// Основной класс сетевой игры
[RequireComponent(typeof(PhotonView))]
public class NetworkGame : MonoBehaviourPunCallbacks
{
    /// <summary>
    /// Start reads the GameIO component from this object, so it must carry one.
    /// </summary>
    public GameObject Player;
    public GameObject Member;

    /// <summary>
    /// Start overwrites this with the GameIO found on Player. Every receive handler uses it for
    /// chat, the world and objects.
    /// </summary>
    public GameIO GameIO;
    /// <summary>
    /// Start adds this as a component on the same GameObject, and the join and leave callbacks
    /// create and remove avatars through it.
    /// </summary>
    public NetworkPlayers NetworkPlayers { get; private set; }

    /// <summary>
    /// Holds the one map download in progress. It is null until RequestMap runs, and each later
    /// RequestMap replaces it with a fresh, unbound state.
    /// </summary>
    private MapTransmissionState MapTransmission;
    /// <summary>
    /// ID 0 and an empty Sender mean the state is not yet bound to a transfer; ReceiveMap fills
    /// both from the first chunk it accepts.
    /// </summary>
    public class MapTransmissionState
    {
        public int ID;
        public string Sender = "";
        public string[] Batches = new string[0];
        public Action<string> OnDone;
        public Action OnTimeout;

        /// <summary>
        /// True when every slot holds a non-empty chunk. An empty Batches array also counts as
        /// complete, so ReceiveMap sizes the array before it checks.
        /// </summary>
        public bool IsFullyReceived()
        {
            foreach (string Batch in Batches)
                if (string.IsNullOrEmpty(Batch)) return false;
            return true;
        }
    }

    public Player[] Players
    {
        get { return PhotonNetwork.PlayerList; }
    }
    public bool IsAdmin
    {
        // True only when a map is loaded and its IsOwned check passes; with no map, the null chain
        // yields false.
        get { return Global.CurrentMap?.IsOwned() ?? false; }
    }
    public bool IsMaster
    {
        get { return PhotonNetwork.IsMasterClient; }
    }
    /// <summary>
    /// OnDisconnected sets this when a disconnect was not requested by the client; OnLeftRoom reads
    /// it to decide whether to leave the scene.
    /// </summary>
    public bool hasNetworkError = false;

    /// <summary>
    /// Calls are dropped silently while NetworkEngine.IsReady is false, so every Send method here
    /// does nothing until then.
    /// </summary>
    public void RPC(string methodName, RpcTarget target, params object[] parameters)
    {
        if (NetworkEngine.IsReady)
            photonView.RPC(methodName, target, parameters);
    }
    /// <summary>
    /// Has the same readiness guard but targets a single Player; SendMapRoutine uses it to stream
    /// chunks only to the requester.
    /// </summary>
    public void RPC(string methodName, Player target, params object[] parameters)
    {
        if (NetworkEngine.IsReady)
            photonView.RPC(methodName, target, parameters);
    }

    /// <summary>
    /// Creates NetworkPlayers, which the join and leave callbacks use afterwards.
    /// </summary>
    void Start()
    {
        NetworkPlayers = gameObject.AddComponent<NetworkPlayers>();
        NetworkPlayers.Init(this);

        GameIO = Player.GetComponent<GameIO>();
    }

    /// <summary>
    /// On the master, each frame looks for another player with the map owner's nickname and hands
    /// mastership to them. Example: owner 'Ann' joins while 'Bob' is master; Bob's next Update
    /// finds Ann and calls SetMasterClient(Ann), after which Bob is no longer master and the check
    /// stops running on his client.
    /// </summary>
    void Update()
    {
        // Analog to OnMasterClientSwitched()
        if (Global.CurrentMap != null && NetworkEngine.IsReady && PhotonNetwork.IsMasterClient)
            foreach (Player player in Players)
            {
                if (player.NickName == Global.CurrentMap.OwnerNickname)
                {
                    // Skips the local player, so a master who already owns the map does not
                    // reassign itself every frame.
                    if (player != PhotonNetwork.LocalPlayer)
                        PhotonNetwork.SetMasterClient(player);
                }
            }
    }

    // Поиск игрока по логину
    public Player GetPlayer(string nickname)
    {
        // Returns null when no one has that nickname; if nicknames repeat, the first match in
        // PlayerList wins.
        return PhotonNetwork.PlayerList.FirstOrDefault(p => p.NickName == nickname);
    }

    // Получить логин отправителя или анонима
    public string GetSenderNickname(PhotonMessageInfo info)
    {
        // A null sender falls back to 'anonymous' and a null nickname to 'player_' plus the actor
        // number. Receive handlers compare this value with PhotonNetwork.NickName to ignore their
        // own broadcasts.
        string Sender = "anonymous";
        if (info.Sender != null)
        {
            Sender = info.Sender.NickName ?? $"player_{info.Sender.ActorNumber}";
        }
        return Sender;
    }

    // Покинуть подключит
    public void LeaveRoom()
    {
        // Guarded, so calling it outside a room does nothing; once the room is left, OnLeftRoom
        // handles the scene change.
        if (PhotonNetwork.InRoom)
            PhotonNetwork.LeaveRoom(true);
    }

    // Отправить чат-сообщение (RPC)
    public void SendChatMessage(string text)
    {
        // Sent to Others, so the sender never gets its own message back through this RPC.
        RPC(nameof(ReceiveChatMessage), RpcTarget.Others, text);
    }

    // Получить чат-сообщение
    [PunRPC]
    public void ReceiveChatMessage(string text, PhotonMessageInfo info)
    {
        string sender = GetSenderNickname(info);
        GameIO.Chat.Push(new ChatMessage(sender, text, ChatMessageType.User));
    }

    // Отправить установку/удаление блока (RPC)
    public void SendBlock(int x, int y, int z, int BlockID, int rx, int ry, int rz, int Shape)
    {
        // Sent to All, including the sender; ReceiveBlock drops the copy whose sender nickname
        // matches the local one.
        RPC(nameof(ReceiveBlock), RpcTarget.All, x, y, z, BlockID, rx, ry, rz, Shape);
    }

    // Получить установку/удаление блока
    [PunRPC]
    public void ReceiveBlock(int x, int y, int z, int BlockID, int rx, int ry, int rz, int Shape, PhotonMessageInfo info)
    {
        // Blocks that arrive before the world has started are dropped, not queued. The block ID
        // and shape are cast from int to byte.
        if (GetSenderNickname(info) != PhotonNetwork.NickName && GameIO.World.IsStarted)
        {
            GameIO.World.SetBlock(x, y, z, (byte)BlockID, new(rx, ry, rz), (byte)Shape);
        }
    }

    // Отправить вращение блока (RPC)
    public void SendRotateBlock(int x, int y, int z, int rx, int ry, int rz)
    {
        RPC(nameof(ReceiveRotateBlock), RpcTarget.All, x, y, z, rx, ry, rz);
    }

    // Получить вращение блока
    [PunRPC]
    public void ReceiveRotateBlock(int x, int y, int z, int rx, int ry, int rz, PhotonMessageInfo info)
    {
        if (GetSenderNickname(info) != PhotonNetwork.NickName && GameIO.World.IsStarted)
        {
            // Keeps the existing block's ID and shape and replaces only its rotation.
            var block = GameIO.World.GetBlock(x, y, z);
            GameIO.World.SetBlock(x, y, z, block.ID, new(rx, ry, rz), block.Shape, true);
        }
    }

    // Синхронизировать действие редактора
    public void EditorSync(Offset3 A, Offset3 B, ShapeType Shape, FillMethod Method, byte BlockID, byte ShapeID)
    {
        // Enums travel as their ToString names and the two corners as six ints; ApplyEditorSync
        // parses them back.
        RPC(nameof(ApplyEditorSync), RpcTarget.All, A.x, A.y, A.z, B.x, B.y, B.z, Shape.ToString(), Method.ToString(), BlockID, ShapeID);
    }

    // Получить действие редактора
    [PunRPC]
    public void ApplyEditorSync(int AX, int AY, int AZ, int BX, int BY, int BZ, string ShapeName, string MethodName, byte BlockID, byte ShapeID, PhotonMessageInfo info)
    {
        if (GetSenderNickname(info) != PhotonNetwork.NickName)
        {
            Offset3 A = new(AX, AY, AZ);
            Offset3 B = new(BX, BY, BZ);

            ShapeType Shape;
            // If the name does not parse, TryParse leaves the enum at its default value instead of
            // throwing.
            Enum.TryParse(ShapeName, out Shape);

            FillMethod Method;
            Enum.TryParse(MethodName, out Method);

            Brush brush;
            switch (Shape)
            {
                // Any shape other than Sphere, including one that failed to parse, falls through
                // to a Cube brush.
                default:
                case ShapeType.Cube: brush = new Cube(); break;
                case ShapeType.Sphere: brush = new Sphere(); break;
            }

            // Unlike the other world handlers, this checks IsGenerated rather than IsStarted; when
            // it is false, the edit is dropped.
            if (GameIO.World.IsGenerated)
            {
                WorldEditor editor = GameIO.World.Editor;
                editor.Select(A, B);
                // Select runs before Fill, so the fill applies to the box between A and B.
                editor.Fill(brush, new Block { ID = BlockID, Shape = ShapeID }, Method);
            }
        }
    }

    // Отправить спавн/удаление объекта по ID прототипа (RPC)
    public void SendObject(int ObjectID, float x, float y, float z, float r, string State, int ID)
    {
        // Sent to All; the receiver skips its own echo and ignores unknown prototype IDs.
        RPC(nameof(ReceiveObject), RpcTarget.All, ObjectID, x, y, z, r, State, ID);
    }

    // Получить спавн объекта по ID прототипа
    [PunRPC]
    public void ReceiveObject(int ObjectID, float x, float y, float z, float r, string State, int ID, PhotonMessageInfo info)
    {
        if (GetSenderNickname(info) != PhotonNetwork.NickName)
        {
            ObjectPrototype proto = ObjectMachine.GetObjectPrototype(ObjectID);
            if (proto != null)
            {
                // The sender's ID is passed on, so later destroy, rotate, state and explosion RPCs
                // can find the same object by ID.
                GameIO.ObjectMachine.CreateObject(proto, new Vector3(x,y,z), r, State, ID);
            }
        }
    }

    // Отправить уничтожение объекта по ID (RPC)
    public void SendObjectDestroy(int ID)
    {
        RPC(nameof(ReceiveObjectDestroy), RpcTarget.All, ID);
    }
    /// <summary>
    /// Objects not found by ID, such as ones never created on this client, are ignored.
    /// </summary>
    [PunRPC]
    public void ReceiveObjectDestroy(int ID, PhotonMessageInfo info)
    {
        if (GetSenderNickname(info) != PhotonNetwork.NickName)
        {
            ObjectBehaviour obj = GameIO.ObjectMachine.FindObjectByID(ID);
            if (obj != null) GameIO.ObjectMachine.DestroyObject(obj.gameObject);
        }
    }

    // Отправить поворот объекта по ID (RPC)
    public void SendObjectRotation(int ID, float angle)
    {
        RPC(nameof(ReceiveObjectRotation), RpcTarget.All, ID, angle);
    }
    /// <summary>
    /// Rotates only an object found by ID; missing IDs are ignored.
    /// </summary>
    [PunRPC]
    public void ReceiveObjectRotation(int ID, float angle, PhotonMessageInfo info)
    {
        if (GetSenderNickname(info) != PhotonNetwork.NickName)
        {
            ObjectBehaviour obj = GameIO.ObjectMachine.FindObjectByID(ID);
            if (obj != null) GameIO.ObjectMachine.RotateObject(obj.gameObject, angle, true);
        }
    }

    // Отправить состояние объекта по ID (RPC)
    public void SendObjectState(int ID, string state)
    {
        RPC(nameof(ReceiveObjectState), RpcTarget.All, ID, state);
    }
    /// <summary>
    /// Overwrites the object's State string with the sent value; missing IDs are ignored.
    /// </summary>
    [PunRPC]
    public void ReceiveObjectState(int ID, string state, PhotonMessageInfo info)
    {
        if (GetSenderNickname(info) != PhotonNetwork.NickName)
        {
            ObjectBehaviour obj = GameIO.ObjectMachine.FindObjectByID(ID);
            if (obj != null) obj.State = state;
        }
    }

    // Отправить взрыв по ID объекта (RPC)
    public void SendObjectExplosion(int ID, Vector3 Pos)
    {
        RPC(nameof(ReceiveObjectExplosion), RpcTarget.All, ID, Pos.x, Pos.y, Pos.z);
    }
    /// <summary>
    /// Only objects that carry ExplosiveObj react. The object is first moved to the position the
    /// sender sent, then Explode(false) is called.
    /// </summary>
    [PunRPC]
    public void ReceiveObjectExplosion(int ID, float x, float y, float z, PhotonMessageInfo info)
    {
        if (GetSenderNickname(info) != PhotonNetwork.NickName)
        {
            ObjectBehaviour obj = GameIO.ObjectMachine.FindObjectByID(ID);
            if (obj != null)
            {
                ExplosiveObj exp_obj = obj.gameObject.GetComponent<ExplosiveObj>();
                if (exp_obj != null)
                {
                    obj.gameObject.transform.position = new Vector3(x, y, z);
                    exp_obj.Explode(false);
                }
            }
        }
    }

    // Установить/запросить состояние неба и погоды (RPC)
    public void SendSkyState()
    {
        // Only the master broadcasts, so Sky.Timer and Sky.WeatherID have a single source.
        if (IsMaster)
        {
            RPC(nameof(ReceiveSkyState), RpcTarget.Others, Sky.Timer, Sky.WeatherID);
        }
    }
    /// <summary>
    /// Applied with no sender or master check, overwriting the local sky time and weather.
    /// </summary>
    [PunRPC]
    public void ReceiveSkyState(float Timer, int WeatherID, PhotonMessageInfo info)
    {
        Sky.Timer = Timer;
        Sky.WeatherID = WeatherID;
    }

    // Запросить карту (RPC)
    public void RequestMap(Action<string> onDone, Action onTimeout)
    {
        Debug.Log("Network Game: RequestMap");

        // Replaces any earlier transfer with a fresh, unbound state that holds this request's
        // callbacks.
        MapTransmission = new()
        {
            OnDone = onDone,
            OnTimeout = onTimeout
        };
        // Asks every other client; only those that pass the checks in ReceiveMapRequest answer.
        RPC(nameof(ReceiveMapRequest), RpcTarget.Others);

        // The callback passed with 60f calls OnTimeout only if the world is still not started when
        // it runs. A finished download is detected through World.IsStarted, not through the
        // transfer state.
        NetworkEngine.Interaction.Wait(() =>
        {
            if (!GameIO.World.IsStarted)
                MapTransmission.OnTimeout?.Invoke();
        }, 60f);
    }

    // Отправить карту (RPC)
    [PunRPC]
    public void ReceiveMapRequest(PhotonMessageInfo info)
    {
        // Requests that come from ourselves are ignored by nickname.
        string Sender = GetSenderNickname(info);
        if (Sender == PhotonNetwork.NickName)
            return;

        Debug.Log("Network Game: ReceiveMapRequest");

        // A client answers if it is master, if the requester is master, or if the room has no
        // master, and only when its own world is started. Several clients may answer; ReceiveMap
        // keeps the first sender it sees.
        if (IsMaster || info.Sender.IsMasterClient || PhotonNetwork.MasterClient == null)
            if (GameIO.World.IsStarted)
            {
                // SerializeMapData is called right before Global.MapData is read for sending.
                GameIO.SerializeMapData();
                SendMap(Global.MapData, Sender);
            }
    }

    // Потоковая отправка карты, конвертированной в строку
    public void SendMap(KeySet KS, string Recipient = "")
    {
        // Does nothing when the network is not ready, so no coroutine starts.
        if (!NetworkEngine.IsReady)
            return;

        Debug.Log("Network game: SendMap");

        // Random transfer ID; the int overload of Range excludes the upper bound. Zero is moved to
        // 1 because ReceiveMap treats ID 0 as not yet bound.
        int RndID = UnityEngine.Random.Range(int.MinValue, int.MaxValue);
        if (RndID == 0) RndID += 1;

        string data = KS.ToString();

        // Chunks are 16382 characters. Example: 40000 characters gives ceil(2.44) = 3 chunks of
        // 16382, 16382 and 7236. Empty data gives 0 chunks, so nothing is sent.
        int count = Mathf.CeilToInt(data.Length / 16382f);

        List<string> Chunks = new List<string>();
        for (int i = 0; i < count; i++)
        {
            string Chunk;
            // Full chunks take a fixed length; the last, shorter chunk takes the rest of the
            // string.
            if (i * 16382 + 16382 <= data.Length)
                Chunk = data.Substring(i * 16382, 16382);
            else Chunk = data.Substring(i * 16382);

            Chunks.Add(Chunk);
        }

        StartCoroutine(SendMapRoutine(Chunks, RndID, Recipient));
    }
    /// <summary>
    /// Sends one chunk every 0.1 s, so a large map is spread over many frames. Each RPC carries the
    /// chunk index, the chunk count and the transfer ID, so the receiver can place it.
    /// </summary>
    IEnumerator SendMapRoutine(List<string> Chunks, int RndID, string Recipient)
    {
        Player Player = null;

        // Finds the recipient by nickname; the last match wins. If none matches or Recipient is
        // empty, Player stays null and the chunks go to all other clients.
        if (Recipient != "")
            foreach (var p in PhotonNetwork.PlayerList)
                if (p.NickName == Recipient)
                    Player = p;

        for (var i = 0; i < Chunks.Count; i++)
        {
            // RPC to specified player
            if (Player != null)
                RPC(nameof(ReceiveMap), Player, Chunks[i], i, Chunks.Count, RndID);

            // RPC to everyone (temporary solution for lost RPC)
            else RPC(nameof(ReceiveMap), RpcTarget.Others, Chunks[i], i, Chunks.Count, RndID);

            Debug.Log("Send map: " + (i + 1) + " of " + Chunks.Count);
            yield return new WaitForSeconds(0.1f);
        }
    }

    // Получить карту (RPC)
    [PunRPC]
    public void ReceiveMap(string data, int offset, int chunks, int randomID, PhotonMessageInfo info)
    {
        // Именуем отправителя и проверяем, что это не мы
        string Sender = GetSenderNickname(info);

        // Запрос карты не был запущен
        if (MapTransmission == null)
            return;

        // Карта уже загружена
        if (GameIO.World.IsStarted)
            return;

        // Отправитель локален
        if (Sender == PhotonNetwork.NickName)
            return;

        // Привязка загрузки пакетов к одному отправителю и карте
        var state = MapTransmission;
        // Each field is set only while it is still unset, so the first chunk that passes the
        // earlier checks decides both the transfer ID and the sender.
        if (state.ID == 0)
            state.ID = randomID;
        if (string.IsNullOrEmpty(state.Sender))
            state.Sender = Sender;

        // Проверяем случайный ID карты и имя отправителя
        if (state.ID == randomID && state.Sender == Sender)
        {
            // Example with 3 chunks: if chunk 1 arrives first, Batches becomes a 3-slot array with
            // slot 1 filled, and the map is joined only after chunks 0 and 2 arrive. The array
            // length comes from the first chunk's count, and offsets outside it are ignored.
            Debug.Log($"Network game: ReceiveMap ({Sender}, random: {randomID}) ({offset + 1}/{chunks})");

            // Массив еще не инициализирован
            if (state.Batches.Length == 0)
                state.Batches = new string[chunks];

            // Добавление пакета данных
            if (offset >= 0 && offset < state.Batches.Length)
                state.Batches[offset] = data;

            // Все пакеты получены
            if (state.IsFullyReceived())
            {
                // Joins the chunks in index order, which rebuilds the string that SendMap split.
                string mapData = string.Join("", state.Batches);
                // OnDone receives the whole map string; the transfer state is not cleared here.
                state.OnDone?.Invoke(mapData);

                Debug.Log("ReceiveMap done!");
            }
        }
    }

    // Выгнать игрока (RPC)
    public void SendPlayerKick(string nickname)
    {
        // Sent to All, but receivers act only when the sender is master. The kicker's own chat
        // note is added here because ReceivePlayerKick skips self.
        RPC(nameof(ReceivePlayerKick), RpcTarget.All, nickname);
        GameIO.Chat.Push(new ChatMessage("Вы выгнали игрока " + nickname, ChatMessageType.ServerWarning));
    }

    // Получить приказ на выгон игрока (RPC)
    [PunRPC]
    public void ReceivePlayerKick(string nickname, PhotonMessageInfo info)
    {
        string Sender = GetSenderNickname(info);
        // Ignored unless the sender is the master client, so only the master can kick.
        if (Sender != PhotonNetwork.NickName && info.Sender?.IsMasterClient == true)
        {
            if (nickname == PhotonNetwork.NickName)
            {
                // The kicked client is told who kicked it and then leaves; OnLeftRoom then loads
                // the menu unless a network error was recorded.
                AlertHost.CreateDelayed(new AlertInfo("Вас выгнали", "<b>" + Sender + "</b> выгнал вас из игры", AlertButtons.OK, null, null, null));
                PhotonNetwork.LeaveRoom(true);
            }
            else GameIO.Chat.Push(new ChatMessage(Sender, Sender + " выгнал игрока " + nickname, ChatMessageType.ServerWarning));
        }
    }

    // Установить состояние доступа к взрывчаткам
    public void SetExplosivesAccess(bool state)
    {
        // Only the master writes the flag, as a room custom property that all clients can read.
        if (PhotonNetwork.IsMasterClient && PhotonNetwork.CurrentRoom != null)
        {
            var room = PhotonNetwork.CurrentRoom;
            ExitGames.Client.Photon.Hashtable hash = new ExitGames.Client.Photon.Hashtable();
            hash.Add("ExplosivesAccess", state);
            room.SetCustomProperties(hash);
        }
    }

    // Проверить доступ к взрывчаткам
    public bool GetExplosivesAccess(bool alt)
    {
        // Non-master clients read the room flag when it is present; the master, or anyone before
        // the flag is set, gets alt. Example: the master stores false; a guest calling
        // GetExplosivesAccess(true) gets false, while the master gets true.
        if (!PhotonNetwork.IsMasterClient && PhotonNetwork.CurrentRoom != null && PhotonNetwork.CurrentRoom.CustomProperties.ContainsKey("ExplosivesAccess"))
            return (bool)PhotonNetwork.CurrentRoom.CustomProperties["ExplosivesAccess"];
        return alt;
    }

    // Установить состояние доступа к читал-машине
    public void SetCheatsAccess(bool state)
    {
        // Same pattern as the explosives flag, under the 'CheatsAccess' key; non-master calls do
        // nothing.
        if (PhotonNetwork.IsMasterClient && PhotonNetwork.CurrentRoom != null)
        {
            var room = PhotonNetwork.CurrentRoom;
            ExitGames.Client.Photon.Hashtable hash = new ExitGames.Client.Photon.Hashtable();
            hash.Add("CheatsAccess", state);
            room.SetCustomProperties(hash);
        }
    }

    // Проверить доступ к читал-машине
    public bool GetCheatsAccess(bool alt)
    {
        // Same rule as GetExplosivesAccess: the master always gets alt.
        if (!PhotonNetwork.IsMasterClient && PhotonNetwork.CurrentRoom != null && PhotonNetwork.CurrentRoom.CustomProperties.ContainsKey("CheatsAccess"))
            return (bool)PhotonNetwork.CurrentRoom.CustomProperties["CheatsAccess"];
        return alt;
    }

    // Получить состояние доступа игрока к сборке
    public bool GetPlayerBuildAccess(Player player)
    {
        // The master can always build, and a player without the key is allowed by default, so
        // access is denied only after false is stored.
        return player.IsMasterClient || !player.CustomProperties.ContainsKey("BuildAccess") || (bool)player.CustomProperties["BuildAccess"];
    }

    // Установить состояние доступа игрока к сборке
    public void SetPlayerBuildAccess(Player player, bool state)
    {
        // Calls from a non-master do nothing.
        if (PhotonNetwork.IsMasterClient)
        {
            ExitGames.Client.Photon.Hashtable hash = new ExitGames.Client.Photon.Hashtable();
            hash.Add("BuildAccess", state);
            player.SetCustomProperties(hash);
        }
    }

    // Получить карточку игрока
    public static CardEntity GetPlayerCard(Player player)
    {
        // Returns null when the key is missing or the JSON fails to parse; parse errors are only
        // logged.
        if (player.CustomProperties.ContainsKey("Card"))
        {
            string JSON = (string)player.CustomProperties["Card"];
            try
            {
                return JsonUtility.FromJson<CardEntity>(JSON);
            }
            catch(Exception ex)
            {
                Debug.Log(ex);
            }
        }
        return null;
    }

    // Установить карточку игрока
    public static void SetPlayerCard(Player player, CardEntity card)
    {
        // Stores the card as JSON in the player's custom properties, where GetPlayerCard reads it;
        // any exception is logged and nothing is set.
        try
        {
            string JSON = JsonUtility.ToJson(card);
            ExitGames.Client.Photon.Hashtable hash = new ExitGames.Client.Photon.Hashtable();
            hash.Add("Card", JSON);
            player.SetCustomProperties(hash);
        }
        catch (Exception ex)
        {
            Debug.Log(ex);
        }
    }


    //
    // Обработчики PUN клиента
    //

    // Смена главного игрока
    public override void OnMasterClientSwitched(Player player)
    {
        Debug.Log("OnMasterClientSwitched: " + player);

        // The chat message tells a local new master apart from a remote one.
        string message = (player.IsLocal ? "Вы теперь мастер" : "Игрок '" + player.NickName + "' теперь мастер");
        GameIO.Chat.Push(new ChatMessage("", message, ChatMessageType.ServerWarning));
    }

    // Игрок приходит в сеть (на клиенте)
    public override void OnPlayerEnteredRoom(Player player)
    {
        Debug.Log("OnPlayerEnteredRoom: " + player.NickName);
        
        GameIO.Chat.Push(new ChatMessage("", "Игрок '" + player.NickName + "' присоединился", ChatMessageType.ServerWarning));
        // Creates the avatar for the player who joined.
        NetworkPlayers.CreatePlayer(player);

        // The master applies the room-wide build setting to the newcomer; without this,
        // GetPlayerBuildAccess treats the missing key as allowed.
        if (IsMaster)
            SetPlayerBuildAccess(player, GameIO.PlayersList.GlobalBuildAccess);
    }

    // Игрок уходит из сети (на клиенте)
    public override void OnPlayerLeftRoom(Player player)
    {
        Debug.Log("OnPlayerLeftRoom: " + player.NickName);

        GameIO.Chat.Push(new ChatMessage("", "Игрок '" + player.NickName + "' вышел", ChatMessageType.ServerWarning));
        // Avatars are removed by nickname.
        NetworkPlayers.DestroyPlayer(player.NickName);
    }

    // На клиенте
    public override void OnLeftRoom()
    {
        Debug.Log("OnLeftRoom (local)");
        
        // After a network error, the scene stays as it is, so the error alert remains visible.
        if (!hasNetworkError)
            Helpers.LoadScene(App.MenuScene);
    }

    // Ошибка входа в комнату
    public override void OnJoinRoomFailed(short returnCode, string message)
    {
        Debug.Log("OnJoinRoomFailed");

        GameIO.Alert("Сетевая ошибка", $"Не удалось подключиться: {message} ({returnCode})",
            AlertButtons.RestartAndQuit, null, null, null);
    }

    // Отключение от сервера
    public override void OnDisconnected(DisconnectCause cause)
    {
        Debug.Log("OnDisconnected: " + cause);

        // A disconnect the client requested is not treated as an error; any other cause is
        // reported and flagged.
        if (cause != DisconnectCause.DisconnectByClientLogic)
        {
            hasNetworkError = true;

            string error = $"Отключен от сервера ({cause})";
            GameIO.Chat.Push(new ChatMessage("", error, ChatMessageType.ServerError));
            GameIO.Alert("Сетевая ошибка", error,
                AlertButtons.RestartAndQuit, null, null, null);
        }
    }
}
