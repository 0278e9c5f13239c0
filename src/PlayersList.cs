/*
 * Draws the room's player list with per-player moderation controls. The list is drawn in an
 * immediate-mode GUI window that is rebuilt on every call to Draw. Each player gets a row from
 * DrawListItem, and the buttons in that row depend on whether the current map is owned. When it is
 * owned, three access toggles appear below the list, and the cheats and explosives values are
 * pushed to the network game every tenth frame.
 */
using Photon.Pun;
using Photon.Realtime;
using System;
using UnityEngine;
public class PlayersList
{
    /// <summary>
    /// Bound to the third toggle in Draw, which is only shown while the current map is owned.
    /// </summary>
    public bool GlobalBuildAccess = true;
    public bool ExplosivesAccess = true;
    public bool CheatsAccess = true;

    /// <summary>
    /// Kept across calls because the GUI is rebuilt each frame and BeginScrollView hands back the
    /// updated scroll position.
    /// </summary>
    public Vector2 ScrollOffset;
    /// <summary>
    /// Fallback card for players without a network card; its nickname is overwritten for every row,
    /// so it holds only the last drawn name.
    /// </summary>
    private readonly CardEntity fakeCard = new CardEntity();

    public void Draw(GameIO GameIO, Action Close)
    {
        int playerCount = 0;
        int maxPlayers = 0;

        // Outside a room there is no CurrentRoom, and the title reads "0/0".
        if (PhotonNetwork.CurrentRoom != null)
        {
            playerCount = PhotonNetwork.CurrentRoom.PlayerCount;
            maxPlayers = PhotonNetwork.CurrentRoom.MaxPlayers;
        }

        UI.BeginWindow(600, 440, $"Игроки {playerCount}/{maxPlayers}", Close);

        float rowHeight = 40f;
        // Content height grows by 40 per player, so 5 players give 200.
        float height = PhotonNetwork.PlayerList.Length * rowHeight;
        float scrollWidth = UI.WindowWidth + 16f;
        // The viewport height less 20 is compared to the content height. When the rows overflow,
        // the content is narrowed by 20 so the vertical scrollbar fits without forcing a
        // horizontal one.
        bool hasVerticalScrollbar = (UI.WindowHeight + 8f - 20f) < height;
        float contentWidth = hasVerticalScrollbar ? scrollWidth - 20f : scrollWidth;

        // The view starts at -8,-8 and is 16 wider than the window so the rows reach the window
        // edges.
        ScrollOffset = GUI.BeginScrollView(UI.Rect(-8f, -8f, scrollWidth, UI.WindowHeight + 8f), ScrollOffset, new Rect(0, 0, contentWidth, height));

        int i = 0;

        foreach (var player in PhotonNetwork.PlayerList)
        {
            // Row i starts at i * 40, matching the height used for the content rect.
            DrawListItem(GameIO, new Rect(0, i * rowHeight, contentWidth, rowHeight), player);

            i++;
        }

        GUI.EndScrollView();

        // Only the map owner sees the toggles, so only the owner's client sends access updates.
        if (Global.CurrentMap?.IsOwned() == true)
        {
            ExplosivesAccess = GUI.Toggle(UI.Rect(5, UI.WindowHeight - 54, UI.WindowWidth - 10, 18), ExplosivesAccess, "Разрешать взрывчатку");
            CheatsAccess = GUI.Toggle(UI.Rect(5, UI.WindowHeight - 36, UI.WindowWidth - 10, 18), CheatsAccess, "Разрешать полёт и быстрый бег");
            GlobalBuildAccess = GUI.Toggle(UI.Rect(5, UI.WindowHeight - 18, UI.WindowWidth - 10, 18), GlobalBuildAccess, "Разрешать строить новым игрокам");

            // Throttles the network calls to every tenth frame instead of sending on every GUI
            // pass.
            if (Time.frameCount % 10 == 0)
            {
                GameIO.NetworkGame.SetCheatsAccess(CheatsAccess);
                GameIO.NetworkGame.SetExplosivesAccess(ExplosivesAccess);
            }
        }

        UI.EndWindow();
    }

    /// <summary>
    /// Draws one 40-high row: the nickname card, any owner controls or role badges, and a bottom
    /// divider.
    /// </summary>
    private void DrawListItem(GameIO GameIO, Rect rect, Player player)
    {
        var cardRect = new Rect(rect.x + 10, rect.y, rect.width, rect.height);
        var card = NetworkGame.GetPlayerCard(player);

        if (fakeCard != null)
        {
            fakeCard.nickname = player.NickName;
        }

        if (card != null)
        {
            card.nickname = player.NickName;
        }

        // Uses the player's network card when there is one, otherwise the shared fallback card.
        NicknameUI.DrawNickname(cardRect, card ?? fakeCard, Color.black, Forge.FGUIColors.LightGray, FGUIStyles.LabelSmallMiddleLeft);

        // BUTTONS
        if (Global.CurrentMap != null)
        {
            if (Global.CurrentMap.IsOwned())
            {
                // The local player is recognised by nickname, so any row whose name equals the
                // local nickname gets no kick or build buttons.
                if (PhotonNetwork.NickName != player.NickName)
                {
                    //  KICK BUTTON
                    UI.RedButtons();
                    if (GUI.Button(new Rect(rect.width - 90, rect.y + rect.height / 2 - 15, 80, 30), "Выгнать"))
                    {
                        GameIO.NetworkGame.SendPlayerKick(player.NickName);
                    }
                    UI.DefaultButtons();

                    var buildAccessRect = new Rect(rect.width - 260, rect.y + rect.height / 2 - 15, 160, 30);
                    // The button shows the current build access in red or green, and clicking it
                    // sends the opposite value.
                    var canBuild = GameIO.NetworkGame.GetPlayerBuildAccess(player);

                    if (!canBuild)
                    {
                        UI.RedButtons();
                        if (GUI.Button(buildAccessRect, "Запрещено строить"))
                        {
                            GameIO.NetworkGame.SetPlayerBuildAccess(player, true);
                        }
                        UI.DefaultButtons();
                    }
                    else
                    {
                        UI.GreenButtons();
                        if (GUI.Button(buildAccessRect, "Разрешено строить"))
                        {
                            GameIO.NetworkGame.SetPlayerBuildAccess(player, false);
                        }
                        UI.DefaultButtons();
                    }
                }
            }
            else
            {
                // For non-owners the badges are plain buttons whose clicks are ignored. They are
                // checked in order, so a player who is both owner and master shows "Админ".
                if (PhotonNetwork.NickName == player.NickName)
                {
                    UI.GreenButtons();
                    GUI.Button(new Rect(rect.width - 50, rect.y + rect.height / 2 - 12, 40, 24), "Вы");
                    UI.DefaultButtons();
                }
                else if (Global.CurrentMap.OwnerNickname == player.NickName)
                {
                    GUI.Button(new Rect(rect.width - 80, rect.y + rect.height / 2 - 12, 70, 24), "Админ");
                }
                else if (player.IsMasterClient)
                {
                    GUI.Button(new Rect(rect.width - 80, rect.y + rect.height / 2 - 12, 70, 24), "Мастер");
                }
            }
        }

        // Sits on the last pixel row of the item so consecutive rows share a separator.
        UI.Divider(new Rect(rect.x, rect.y + rect.height - 1, rect.width, 1));
    }
}
