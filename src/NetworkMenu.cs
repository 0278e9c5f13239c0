/*
 * Runs the multiplayer menu on Photon PUN: it starts a connection, lists servers and open rooms in
 * a window, and creates or joins rooms that lead into the game scene. Static state links the
 * steps. Connect starts the connection once per isNetworkStarted cycle. CreateRoom only records
 * RoomName and sets needCreateRoom, and Update makes the JoinOrCreateRoom call once the client is
 * ready and in the lobby. PUN callbacks keep the Rooms dictionary current and load the game scene
 * after a room is created or joined, and failures are stored in ErrorDialog.
 */
using UnityEngine;
using Forge;
using System.Text;
using System;
using System.Collections.Generic;
using Photon.Pun;
using Photon.Realtime;

[RequireComponent(typeof(PhotonView))]
public class NetworkMenu : MonoBehaviourPunCallbacks
{
    public const byte MinPlayersInRoom = 2;
    public const byte MaxPlayersInRoom = 10;

    public NetworkMenuState Section;

    private NetworkStateRenderer networkStateRenderer;

    private Window MainWindow;

    private Vector2 ScrollOffset;

    /// <summary>
    /// Gate for Connect. It is cleared whenever the client is found disconnected or the menu
    /// disconnects itself, so the next Connect call starts over.
    /// </summary>
    public static bool isNetworkStarted = false;

    public static string RoomName = "";
    /// <summary>
    /// Capacity for the next created room; it starts at MaxPlayersInRoom, which is 10.
    /// </summary>
    public static byte PlayersInRoom = NetworkMenu.MaxPlayersInRoom;

    /// <summary>
    /// Open, visible rooms seen in the lobby, keyed by room name and merged from PUN's room list
    /// updates.
    /// </summary>
    public Dictionary<string, RoomInfo> Rooms = new Dictionary<string, RoomInfo>();

    public static bool needCreateRoom = false;

    public static string ErrorDialog = "";

    void Start()
	{
        networkStateRenderer = new NetworkStateRenderer();
        MainWindow = new Window("", 550, 370);

        // An existing connection is dropped when the menu starts, so the Connect call made on
        // drawing builds a fresh one.
        if(PhotonNetwork.IsConnected)
        {
            isNetworkStarted = false;
            NetworkEngine.Disconnect();
        }
    }

    void Update()
    {
        // Copies the user's nickname into Photon whenever the two differ.
        if(PhotonNetwork.NickName != Global.User.Nickname)
        {
            PhotonNetwork.NickName = Global.User.Nickname;
        }

        if(PhotonNetwork.IsConnected && NetworkEngine.CurrentServer != null)
        {
            NetworkEngine.CurrentServer.Online = PhotonNetwork.CountOfPlayers;
            NetworkEngine.CurrentServer.Rooms = PhotonNetwork.CountOfRooms;
        }

        // A disconnected or freshly created peer resets the gate, so Connect will start a new
        // connection.
        if (PhotonNetwork.NetworkClientState == ClientState.Disconnected || PhotonNetwork.NetworkClientState == ClientState.PeerCreated)
        {
            isNetworkStarted = false;
        }

        // Room creation waits here after CreateRoom until the client is connected, ready and in
        // the lobby, and NetworkEngine is not busy. The flag is cleared after one attempt, so a
        // failure shows up only through ErrorDialog.
        if(needCreateRoom && PhotonNetwork.IsConnectedAndReady && PhotonNetwork.InLobby && !NetworkEngine.InProcess)
        {
            var roomOptions = new RoomOptions();
            roomOptions.MaxPlayers = PlayersInRoom;
            roomOptions.IsVisible = true;
            roomOptions.IsOpen = true;

            PhotonNetwork.JoinOrCreateRoom(RoomName, roomOptions, null);
            needCreateRoom = false;
        }
    }

    public void DrawWindow(System.Action OnCloseCallback)
    {
        // Connect does nothing while isNetworkStarted is set. Calling it on every draw therefore
        // starts work only on the first draw after a reset.
        Connect();

        if (MainWindow == null) {
            return;
        }

        MainWindow.Draw((win) =>
        {
            // Closing disconnects from the current server, clearing the gate first, and then hands
            // control back to the caller.
            win.OnClose = () =>
            {
                if(NetworkEngine.ServerConnected)
                {
                    isNetworkStarted = false;
                    NetworkEngine.Disconnect();
                }

                OnCloseCallback?.Invoke();
            };

            if (NetworkEngine.ServerConnected)
            {
                // The side menu switches Section between the server list and the room list. The
                // last item has an empty action and is drawn by NetworkStateRenderer.
                win.SideMenuItems = new MenuItem[]
                {
                    new MenuItem("Серверы", UIResources.Multiplayer, () =>
                    {
                        Section = NetworkMenuState.Servers;
                    }, () => Section == NetworkMenuState.Servers),

                    new MenuItem("Карты", UIResources.Blocks, () =>
                    {
                        Section = NetworkMenuState.Rooms;
                    }, () => Section == NetworkMenuState.Rooms, () => NetworkEngine.ServerConnected),

                    new MenuItem("", () => {}) { CustomRenderer = networkStateRenderer }
                };

                if (Section == NetworkMenuState.Servers)
                {
                    win.Title = "Серверы";

                    Rect rect = new Rect(0, 0, win.ContentWidth, win.Height + win.Padding);
                    // Rows are 60 px tall and stacked by index, and the scroll content is rows ×
                    // 60 tall; for example, three servers give 180 px.
                    var elementSize = new Vector2(rect.width, 60f);

                    ScrollOffset = FGUI.ScrollView(rect, ScrollOffset, (pos) => {
                        int i = 0;
                        foreach (var server in NetworkEngine.ServersList)
                        {
                            Rect r = new Rect(new Vector2(0, elementSize.y * i++), elementSize);
                            DrawServer(r, server);
                        }
                    }, () => new Vector2(elementSize.x, elementSize.y * NetworkEngine.ServersList.Count));
                }

                if (Section == NetworkMenuState.Rooms)
                {
                    win.Title = "Карты онлайн";

                    if (Rooms.Count > 0)
                    {
                        Rect rect = new Rect(0, 0, win.ContentWidth, win.Height + win.Padding);
                        var elementSize = new Vector2(rect.width, 70f);

                        ScrollOffset = FGUI.ScrollView(rect, ScrollOffset, (pos) => {
                            int i = 0;
                            foreach (var room in Rooms)
                            {
                                Rect r = new Rect(new Vector2(0, elementSize.y * i++), elementSize);
                                DrawRoom(r, room.Value);
                            }
                        }, () => new Vector2(elementSize.x, elementSize.y * Rooms.Count));
                    }
                    else
                    {
                        // With no rooms, a label and a button are shown. The button runs the same
                        // OnClose handler as the window's close, which disconnects and returns to
                        // the caller.
                        var x = win.Width / 2;
                        var y = win.Height / 2;
                        GUI.Label(win.Rect(0, 0, 300, 300), "Карт нет");

                        if (GUI.Button(win.Rect(x - 60, y - 20, 120, 40), "Мои карты"))
                        {
                            win.OnClose();
                        }
                    }
                }
            }
            else
            {
                win.SideMenuItems = new MenuItem[] { };
                win.Title = "Подключение";

                var x = win.Width / 2;
                var y = win.Height / 2;

                // While not connected, a spinner is shown with text giving the number of listed
                // servers against the configured count, then the Photon client state.
                UI.Preloader(win.Rect(x - 30, y - 30, 60, 60), UIResources.PreloaderDark, Time.realtimeSinceStartup);

                var text = $"Подключение {NetworkEngine.ServersList.Count}/{Global.Servers.Count}\n\n";
                text += $"{PhotonNetwork.NetworkClientState}...";

                FGUI.Label(win.Rect(0, y + 50, win.Width, 100), text, FGUIStyles.LabelMiddleCenter);
            }
        });
    }

    void DrawRoom(Rect rect, RoomInfo Room)
    {
        // Room names use CreateRoom's name*mapID*userID layout, so chunks[0] is the title and
        // chunks[1] is the map ID. Any '*' in the name became '^' at creation, so it does not
        // shift the split.
        string[] chunks = Room.Name.Split('*');
        string title = chunks[0];

        if (UI.Hover(rect))
        {
            UI.Draw(new Rect(rect.x, rect.y, 5, rect.height), UIResources.Orange);
        }

        GUI.Label(new Rect(rect.x + 10, rect.y + 5, rect.width - 100, 40), title);
        GUI.Label(new Rect(rect.x + 10, rect.y + 30, 100, 25), $"{Room.PlayerCount}/{Room.MaxPlayers}");

        // The Play button is disabled for full rooms. GUI.enabled is restored afterwards so later
        // controls stay usable.
        GUI.enabled = Room.PlayerCount < Room.MaxPlayers;

        if (GUI.Button(new Rect(rect.x + rect.width - 90, rect.y + 15, 80, 35), "Играть"))
        {
            int mapID;
            // The map ID is stored before joining, and the join is sent only for open rooms.
            if(int.TryParse(chunks[1], out mapID))
            {
                Global.MapID = mapID;
                if(Room.IsOpen)
                {
                    PhotonNetwork.JoinRoom(Room.Name);
                }
            }
        }

        GUI.enabled = true;

        UI.Divider(new Rect(rect.x, rect.y + rect.height, rect.width, 1));
    }

    void DrawServer(Rect rect, NetworkEngine.Server server)
    {
        // Servers other than the current one show their online count reduced by one, never below
        // zero. For example, Online 5 on another server shows as 4, while the current server shows
        // its count unchanged.
        bool Current = server == NetworkEngine.CurrentServer;

        int Online = server.Online;
        if(!Current && Online > 0)
        {
            Online -= 1;
        }

        if (UI.Hover(rect))
        {
            UI.Draw(new Rect(rect.x, rect.y, 5, rect.height), UIResources.Orange);
        }

        GUI.Label(new Rect(rect.x + 10, rect.y + 5, rect.width - 100, 40), $"Сервер #{server.ID}");
        GUI.Label(new Rect(rect.x + 10, rect.y + 30, 100, 25), $"{Online}/{server.MaxOnline}");

        var button = new Rect(rect.x + rect.width - 130, rect.y + 15, 120, 35);

        if (Current && PhotonNetwork.IsConnected)
        {
            FGUI.Button(button, "Подключено", ButtonStyle.Positive);
        }
        else if(FGUI.Button(button, "Подключиться", ButtonStyle.Primary))
        {
            // Switching servers disconnects first, then connects to the chosen AppID from the
            // disconnect callback. It passes a callback that moves the menu to the Rooms section.
            NetworkEngine.Disconnect(() =>
            {
                NetworkEngine.Connect(server.AppID, () => Section = NetworkMenuState.Rooms, null);
            });
        }

        UI.Divider(new Rect(rect.x, rect.y + rect.height, rect.width, 1));
    }

    /// <summary>
    /// Starts work at most once per isNetworkStarted cycle. If no server list is known it fetches
    /// one, otherwise it connects to the best server. If a server is already connected nothing is
    /// started, but the gate is still set.
    /// </summary>
    public static void Connect()
    {
        if(!isNetworkStarted)
        {
            if (!NetworkEngine.ServerConnected)
            {
                // Если серверов нет, получаем список
                if (!NetworkEngine.HasServers)
                {
                    NetworkEngine.GetServersList();
                }
                // Иначе пытаемся подключиться к лучшему серверу
                else
                {
                    NetworkEngine.ConnectBest();
                }
            }

            isNetworkStarted = true;
        }
    }

    public static void CreateRoom(string name, int mapID)
    {
        Connect();

        name = name.Replace("*", "^");
        var userID = Secure.ID.Replace("*", "^");

        // For example, CreateRoom("My*Map", 7) gives a name of My^Map*7* followed by the escaped
        // Secure.ID, which DrawRoom later splits back into the title and the map ID.
        RoomName = $"{name}*{mapID}*{userID}";
        needCreateRoom = true;
    }

    #region PUN_CALLBACKS

    public override void OnRoomListUpdate(List<RoomInfo> roomList)
    {
        Debug.Log($"OnRoomListUpdate: {roomList.Count}");

        foreach(var room in roomList)
        {
            Debug.Log(room.ToStringFull());
        }

        // Updates are merged into the dictionary instead of replacing it. Closed, hidden or
        // removed rooms are dropped, and every other room is added or overwritten by name.
        foreach (var room in roomList)
        {
            if (!room.IsOpen || !room.IsVisible || room.RemovedFromList)
            {
                if (Rooms.ContainsKey(room.Name))
                {
                    Rooms.Remove(room.Name);
                }
            }
            else
            {
                if (Rooms.ContainsKey(room.Name))
                {
                    Rooms[room.Name] = room;
                } else
                {
                    Rooms.Add(room.Name, room);
                }
            }
        }
    }

    public override void OnJoinedLobby()
    {
        // Cleared on entering or leaving the lobby, so rooms from an earlier lobby session don't
        // linger.
        Rooms.Clear();
    }

    public override void OnLeftLobby()
    {
        Rooms.Clear();
    }

    public override void OnCreatedRoom()
    {
        Debug.Log("OnCreatedRoom");
        // Creating a room also raises OnJoinedRoom, which loads the level only for the others, so
        // the creator (the master of the new room) loads it once, here.
        PhotonNetwork.LoadLevel(App.GameScene);
    }

    public override void OnJoinedRoom()
    {
        Debug.Log("OnJoinedRoom");
        if (!PhotonNetwork.IsMasterClient)
            PhotonNetwork.LoadLevel(App.GameScene);
    }

    public override void OnCreateRoomFailed(short returnCode, string message)
    {
        // Only the message is kept, in the static ErrorDialog, and logged; no retry is made.
        ErrorDialog = "OnCreateRoomFailed: " + message;
        Debug.Log(ErrorDialog);
    }

    public override void OnJoinRoomFailed(short returnCode, string message)
    {
        NetworkMenu.ErrorDialog = "OnJoinRoomFailed: " + message;
        Debug.Log(ErrorDialog);
    }

    public override void OnDisconnected(DisconnectCause cause)
    {
        Debug.Log($"OnDisconnected. Cause: {cause}");
    }

    #endregion

    public class NetworkStateRenderer : WindowControlRenderer<MenuItem>
    {
        public override Rect Draw(MenuItem source)
        {
            // The panel has a fixed height of 140 px, and everything drawn inside the group uses
            // coordinates relative to it.
            mainRect.Set(mainRect.x, mainRect.y, mainRect.width, 140);

            GUI.BeginGroup(mainRect);

            // Линия
            FGUI.DrawColor(new Rect(0, 0, mainRect.width, 1), window.Renderer.style.BorderColor);

            var sb = new StringBuilder();

            int TotalOnline = 0;
            int MaxOnline = 0;
            int Maps = 0;

            // Totals are summed over all listed servers. The running online total drops by one
            // after each server whose AppID differs from the current one, while it is above zero.
            // For example, servers with 3 (current) and then 4 online give 3, then 7 - 1 = 6.
            foreach(var server in NetworkEngine.ServersList)
            {
                TotalOnline += server.Online;
                MaxOnline += server.MaxOnline;
                Maps += server.Rooms;

                if (TotalOnline>0 && server.AppID != NetworkEngine.CurrentServer.AppID)
                {
                    TotalOnline -= 1;
                }
            }

            sb.Append("<color=red>Все серверы</color>\n");
            sb.Append($"  Онлайн: {TotalOnline}/{MaxOnline}\n");
            sb.Append($"  Карты: {Maps}\n");

            sb.Append("\n");

            // The second block uses Photon's counts for the connected server: players in rooms,
            // all players in brackets, and the number of rooms.
            sb.AppendFormat("<color=red>Сервер #{0}</color>\n", NetworkEngine.CurrentServer?.ID ?? 0);
            sb.AppendFormat("  Онлайн: {0} ({1})\n", PhotonNetwork.CountOfPlayersInRooms, PhotonNetwork.CountOfPlayers);
            sb.AppendFormat("  Карты: {0}\n", PhotonNetwork.CountOfRooms);

            FGUI.Label(
                new Rect(5, 5, mainRect.width - 10, mainRect.height - 10),
                sb.ToString()
            );
            
            GUI.EndGroup();

            return mainRect;
        }
    }
}
