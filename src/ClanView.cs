/*
 * Shows a clan's profile in a lazily created window with two tabs. A colored header shows the
 * short and full titles and a disabled membership button, followed by a darkened stats strip and a
 * tab body. The Users tab lists members, and the About tab shows an editable description and a
 * clickable founder name. InfoState is shared between the menu callbacks and the draw body, so a
 * menu click takes effect on the next repaint. Draw must be called on every GUI pass because all
 * layout is recomputed each time.
 */
using Forge;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ClanView : IEntityView {
    private Vector2 ScrollOffset;
    private Window MainWindow;
    private MenuIO MenuIO;
    private GUIStyle hugeLabelStyle;

    public WebAPI.ClanEntity Clan { get; private set; }
    public ClanInfoState InfoState { get; set; }

    /// <summary>
    /// Built once in the constructor, so the rating and member count shown are those of the clan
    /// object at construction time and do not follow later changes to it.
    /// </summary>
    private readonly StatsValueModel[] Stats;

    /// <summary>
    /// Holds the description edit buffer and editing flag across frames. It must be a field because
    /// a new control each pass would drop the text being typed.
    /// </summary>
    private EntityViewsCore.DescriptionControl Description;

    public ClanView(WebAPI.ClanEntity clan, MenuIO menu) {
        Clan = clan;
        MenuIO = menu;
        InfoState = ClanInfoState.Users;

        Description = new EntityViewsCore.DescriptionControl();

        hugeLabelStyle = new GUIStyle(FGUIStyles.LabelMiddleCenter) {
            fontSize = 36
        };

        Stats = new[] {
            new StatsValueModel(UIResources.RatingLight, "Рейтинг", $"{clan.Rating}", $"Рейтинг: {clan.Rating}"),
            new StatsValueModel(UIResources.Users, "Члены", $"{clan.MembersCount}", $"Члены: {clan.MembersCount}")
        };
    }

    public void Draw(Action Close) {
        // A missing clan closes the view immediately instead of drawing an empty window.
        if (Clan == null) {
            Close?.Invoke();
            return;
        }

        // The window is created only on the first call, so the OnClose handler is the Close
        // delegate from that first call.
        if (MainWindow == null) {
            MainWindow = new Window("Клан", 500, 380, (win) => {
                win.OnClose = Close;
            });
        }

        // The menu is rebuilt on every pass. Each item's predicate reads InfoState live to decide
        // which tab is highlighted.
        List<MenuItem> menu = new List<MenuItem>();

        menu.Add(new MenuItem("Члены", () => {
            InfoState = ClanInfoState.Users;
        }, () => InfoState == ClanInfoState.Users));
        menu.Add(new MenuItem("Информация", () => {
            InfoState = ClanInfoState.About;
        }, () => InfoState == ClanInfoState.About));

        MainWindow.MenuItems = menu.ToArray();

        MainWindow.Draw((win) => {
            float offset = 0;

            // Layout is stacked by a running offset. With Padding 10, the header spans 0–120, the
            // stats span 120–180, the column header spans 180–210, and the list gets Height + 10 −
            // 210.
            Rect headerRect = new Rect(0, offset, win.ContentWidth, 110 + win.Padding);
            offset += 110 + win.Padding;

            Rect statsRect = new Rect(0, offset, win.ContentWidth, 60);
            offset += 60;

            Color clanColor = FGUIColors.Parse(Clan.Color, FGUIColors.Orange);

            FGUI.DrawColor(headerRect, clanColor);

            GUI.BeginGroup(headerRect);

            string fullTitle = Helpers.StripTags(Clan.Title);
            string shortTitle = Helpers.StripTags(Clan.ShortTitle);

            // These rects are relative to the header group and use the full window width rather
            // than ContentWidth.
            Rect smallTextRect = new Rect(0, 70, win.Width, 30);
            Rect largeTextRect = new Rect(0, 10, win.Width, 60);

            Color shadowColor = new Color(0, 0, 0, 0.4f);

            // The outline is drawn first so the white label lands on top of its translucent
            // shadow.
            FGUI.LabelOutline(largeTextRect, shortTitle, hugeLabelStyle, shadowColor);
            FGUI.Label(largeTextRect, shortTitle, hugeLabelStyle, FGUIColors.White);

            FGUI.LabelOutline(smallTextRect, fullTitle, FGUIStyles.LabelMiddleCenter, shadowColor);
            FGUI.Label(smallTextRect, fullTitle, FGUIStyles.LabelMiddleCenter, FGUIColors.White);

            // Membership is a linear search of Members for the current ID, and it only selects
            // which label the button shows.
            bool isMember = Clan.Members.FirstOrDefault(e => e.ID == Secure.ID) != null;

            GUI.enabled = false;

            if (!isMember) {
                FGUI.Button(new Rect(headerRect.width - 85, headerRect.height - 35, 80, 30), "Вступить", ButtonStyle.White);
            } else {
                FGUI.Button(new Rect(headerRect.width - 85, headerRect.height - 35, 80, 30), "Выйти", ButtonStyle.White);
            }

            // Re-enabling here keeps the stats, list and description controls below interactive.
            GUI.enabled = true;

            GUI.EndGroup();

            FGUI.DrawColor(statsRect, clanColor);
            // The translucent black overlay darkens the clan color so the stats strip stands apart
            // from the header.
            FGUI.DrawColor(statsRect, shadowColor);

            EntityViewsCore.DrawStats(statsRect, Stats);

            Rect headerColumnsRect = new Rect(0, offset, win.ContentWidth, 30);

            offset += 30;

            Rect listRect = new Rect(0, offset, win.ContentWidth, win.Height + win.Padding - offset);

            Vector2 itemSize = new Vector2(listRect.width, 40);

            if (InfoState == ClanInfoState.Users) {
                SocialTop.DrawHeader(headerColumnsRect, SocialTop.usersHeaderColumns);

                FGUI.ListScrollView(listRect, ref ScrollOffset, itemSize, Clan.Members, (state) => {
                    // The rank is the 1-based position in Members, found by a linear IndexOf for
                    // each drawn row. A duplicated entry would show the rank of its first
                    // occurrence.
                    int index = Array.IndexOf(Clan.Members, state.item) + 1;

                    return SocialTop.DrawProfile(MenuIO, index, state.item, state.rect);
                });
            }

            if (InfoState == ClanInfoState.About) {
                GUI.BeginGroup(listRect);

                Rect rect = new Rect(0, 0, listRect.width, listRect.height - 40);

                // Only the owner gets edit controls. On save, a true result leaves edit mode, a
                // false result keeps the editor open with a format alert, and a request error
                // shows its message.
                Description.Draw(rect, Clan.Description, Clan.IsOwned, () => {
                    WebAPI.Clans.SetDescription(Clan, Description.Value, result => {
                        if (result) {
                            Description.IsEditing = false;
                        } else {
                            MenuIO.Alert("Ошибка", "Неверный формат текста");
                        }
                    }, err => MenuIO.Alert("Ошибка", err));
                });

                string ownerNick = "Основатель: " + Clan.OwnerNickname;
                Color labelColor = FGUIColors.Parse("#888");
                // The width is measured with the default label style, although the text is drawn
                // centered with another style.
                Vector2 labelSize = FGUI.CalcSize(GUI.skin.label, ownerNick);

                Rect ownerNickRect = new Rect(10, listRect.height - 30, labelSize.x, 30);

                if (UI.Hover(ownerNickRect)) {
                    FGUI.DrawColor(ownerNickRect, FGUIColors.TransparentHover);

                    // Clicking the founder fetches that user asynchronously and navigates to their
                    // profile, or alerts if the fetch fails.
                    if (UI.Click(ownerNickRect)) {
                        APIMethods.GetUser(Clan.Owner, (user) => {
                            MenuIO.Nav(new UserView(user, MenuIO));
                        }, (error) => MenuIO.Alert("Ошибка получения профиля", error));
                    }
                }

                FGUI.Label(ownerNickRect, ownerNick, FGUIStyles.LabelMiddleCenter, labelColor);

                GUI.EndGroup();
            }
        });
    }
}
