/*
 * Shows a user's profile window in an immediate-mode GUI. The window holds a colored header with
 * avatar and nickname, a stats strip, and either the published map list or an editable bio, plus a
 * statistics table reachable from one's own profile. The constructor fixes the stat texts once
 * from the user entity, so later changes to that entity are not reflected. Draw runs every GUI
 * pass: it builds the top menu on the first call, then rebuilds the side menu and the close
 * handler on each pass. State chooses the side page and InfoState the lower section, and menu item
 * actions set both.
 */
using Forge;
using UnityEngine;

public class UserView : IEntityView
{
    private Window MainWindow;
    private MenuIO MenuIO;
    private Vector2 ScrollOffset;
    private EntityViewsCore.DescriptionControl Description;

    private Map SelectedMap;
    /// <summary>
    /// Built once in the constructor; each entry pairs an icon and caption with a short value and a
    /// full value.
    /// </summary>
    private readonly StatsValueModel[] Stats;

    public UserExtraEntity User { get; private set; }
    public ProfileState State { get; set; }
    public ProfileInfoState InfoState { get; set; }

    public UserView(UserExtraEntity user, MenuIO menu = null)
    {
        User = user;
        MenuIO = menu;
        State = ProfileState.Main;
        InfoState = ProfileInfoState.Maps;

        Description = new EntityViewsCore.DescriptionControl();

        // Short values use numeric suffixes and full values show raw counts. GameTime is treated
        // as seconds: it is multiplied by 1000 for the time formatter and divided by 3600 for
        // hours, so 7200 gives 2 ч.
        Stats = new[]
        {
            new StatsValueModel(UIResources.XPLight, "Уровень",
                $"{Helpers.GetLevel(User.Experience)}", $"Очки опыта: {User.Experience}"),

            new StatsValueModel(UIResources.BlocksLight, "Блоки: создано/разрушено",
                TextUtils.GetNumericSuffix(User.BlocksCreated) + "/" +
                TextUtils.GetNumericSuffix(User.BlocksDestroyed),
                User.BlocksCreated + "/" +
                User.BlocksDestroyed),

            new StatsValueModel(UIResources.ObjectsLight, "Предметы: создано/разрушено",
                TextUtils.GetNumericSuffix(User.ObjectsCreated) + "/" +
                TextUtils.GetNumericSuffix(User.ObjectsDestroyed),
                User.ObjectsCreated + "/" +
                User.ObjectsDestroyed),

            new StatsValueModel(UIResources.CombatLight, "Убийств/смертей",
                TextUtils.GetNumericSuffix(User.Kills) + "/" +
                TextUtils.GetNumericSuffix(User.Deaths),
                User.Kills + "/" +
                User.Deaths),

            new StatsValueModel(UIResources.ClockLight, "Время в игре",
                TextUtils.GetTimeUnits(User.GameTime * 1000L),
                $"{User.GameTime / 3600} ч"),
        };
    }

    public void Draw(System.Action Close)
    {
        // The top menu is built only once, so the clan entry reflects the profile as it was at the
        // first draw.
        if (MainWindow == null)
        {
            MainWindow = new Window("Профиль", 600, 380);

            var items = new System.Collections.Generic.List<MenuItem>();
            items.Add(new MenuItem("Карты",
                () => { InfoState = ProfileInfoState.Maps; },
                () => InfoState == ProfileInfoState.Maps
            ));
            items.Add(new MenuItem("Информация",
                () => { InfoState = ProfileInfoState.About; },
                () => InfoState == ProfileInfoState.About
            ));

            // The clan entry needs both a profile and a MenuIO to navigate with, and it appears
            // only for a nonzero clan ID.
            if (User?.Profile != null && MenuIO != null)
            {
                var clanID = User.Profile.ClanID;
                var clanName = User.Profile.Clan ?? "";
                if (clanID != 0)
                {
                    // Each click sends a new request: success navigates to a clan view, and
                    // failure shows an alert with the error text.
                    items.Add(new MenuItem("Клан " + clanName, () =>
                    {
                        WebAPI.Clans.Get(clanID,
                            (clan) => { MenuIO.Nav(new ClanView(clan, MenuIO)); },
                            (error)=>
                            {
                                MenuIO.Alert(
                                    "Ошибка получения клана",
                                    error, AlertButtons.OK
                                );
                            }
                        );
                    }));
                }
            }

            MainWindow.MenuItems = items.ToArray();
        }

        MainWindow.Draw(win =>
        {
            // Ownership is recomputed on every pass by comparing with the signed-in ID, and it
            // controls both the side menu and saving on close.
            var isOwned = User?.ID == Secure.ID;
            if (isOwned)
            {
                win.SideMenuItems = new[]
                {
                    new MenuItem("Профиль", UIResources.ProfileDark, () => { State = ProfileState.Main; }, () => State == ProfileState.Main),
                    new MenuItem("Статистика", UIResources.StatisticsDark, () => { State = ProfileState.Statistics; }, () => State == ProfileState.Statistics)
                };
            }
            else
            {
                win.SideMenuItems = new MenuItem[0];
            }

            // Closing one's own profile saves the extra data before the caller's Close runs.
            win.OnClose = () =>
            {
                if (isOwned)
                {
                    APIMethods.SaveExtraData();
                }

                if(Close != null) Close();
            };

            if (State == ProfileState.Main && User != null)
            {
                // The layout stacks from the top: a 110-pixel header plus padding, a 60-pixel
                // stats strip, and the rest for the info area. For example, with padding 10 the
                // stats start at y 120 and the info area at 180.
                float y = 0;

                var headerRect = new Rect(0, y, win.ContentWidth, 110 + win.Padding);
                y += 110 + win.Padding;

                var statsRect = new Rect(0, y, win.ContentWidth, 60);
                y += 60;

                var infoRect = new Rect(0, y, win.ContentWidth, win.Height + win.Padding - y);

                var bgColor = FGUIColors.Parse(User.Card.color, FGUIColors.Orange);
                FGUI.DrawColor(headerRect, bgColor);

                // Inside the group, coordinates are relative to the header, which is why the
                // avatar and nickname use small y values.
                GUI.BeginGroup(headerRect);
                FGUI.Draw(win.Rect(win.Width / 2 - 30, 10, 60, 60), User.Card.GetAvatar());
                string nickname = Helpers.StripTags(User.Nickname);

                var NicknameStyle = FGUIStyles.LabelMiddleCenter;
                var size = FGUI.CalcSize(NicknameStyle, nickname);
                // Centers the measured nickname horizontally; for example, a window width of 600
                // and a text width of 120 give x 240.
                var rect = win.Rect(win.Width / 2 - size.x / 2, 70, size.x, 30);
                Color shadowColor = new Color(0,0,0, 0.4f);
                // The outline is drawn first so that the plain label is drawn on top of it.
                FGUI.LabelOutline(rect, nickname, NicknameStyle, shadowColor);
                FGUI.Label(rect, nickname, NicknameStyle);

                if(User.Card.vip)
                    NicknameUI.DrawBadge("VIP", rect, 6, FGUIColors.Orange, Color.white, shadowColor, NicknameStyle);

                // The profile button appears only for IDs whose parsed platform matches one value;
                // clicking it opens a page built from the parsed ID.
                var clientID = ClientUserID.Parse(User.ID);
                if (clientID.Platform == "vk")
                {
                    if (FGUI.Button(new Rect(headerRect.width - 40, headerRect.height - 40, 35, 35), "VK", ButtonStyle.White))
                    {
                        Application.OpenURL("https://vk.com/id" + clientID.ID);
                    }
                }
                GUI.EndGroup();

                FGUI.DrawColor(statsRect, bgColor);
                // Painting the shadow color over the card color darkens the strip so it stands
                // apart from the header.
                FGUI.DrawColor(statsRect, shadowColor);
                EntityViewsCore.DrawStats(statsRect, Stats);

                if (InfoState == ProfileInfoState.Maps)
                {
                    // Each map row is 65 pixels tall and full width. SelectedMap is passed by
                    // reference so the map drawer can keep the selection across passes.
                    var listSize = new Vector2(infoRect.width, 65);
                    if (User.Maps.Length > 0)
                    {
                        FGUI.ListScrollView(infoRect, ref ScrollOffset, listSize, User.Maps,
                            state => Maps.DrawMap(MenuIO, state.rect, state.item, ref SelectedMap)
                        );
                    }
                    else
                    {
                        FGUI.Label(infoRect, "Нет опубликованных карт", FGUIStyles.LabelMiddleCenter);
                    }
                }

                if (InfoState == ProfileInfoState.About)
                {
                    GUI.BeginGroup(infoRect);

                    // The bottom 40 pixels of the info area are kept for the user ID line.
                    var descriptionRect = new Rect(0, 0, infoRect.width, infoRect.height - 40);

                    // The save action sends the edited text. Editing ends only when the server
                    // accepts the text; otherwise an alert is shown and the editor stays open.
                    Description.Draw(descriptionRect, User.Profile.Bio, User.IsOwned(), () =>
                    {
                        APIMethods.SetUserBio(User.Profile, Description.Value, (result)=>
                        {
                            if (result)
                            {
                                Description.IsEditing = false;
                            }
                            else
                            {
                                MenuIO?.Alert("Ошибка", "Неверный формат текста", AlertButtons.OK);
                            }
                        },
                        (error) =>
                        {
                            MenuIO?.Alert("Ошибка", error, AlertButtons.OK);
                        });
                    });

                    var labelColor = FGUIColors.Parse("#888");
                    var idSize = FGUI.CalcSize(GUI.skin.label, User.ID);
                    FGUI.Label(new Rect(10, infoRect.height - 30, idSize.x, 30), User.ID, FGUIStyles.LabelMiddleCenter, labelColor);

                    GUI.EndGroup();
                }
            }

            if (State == ProfileState.Statistics)
            {
                // This page reads the global extra data, not the viewed user, and its side entry
                // is offered only on one's own profile.
                if(Global.ExtraData != null)
                {
                    var ExtraData = Global.ExtraData;
                    // GameTime is divided by 60 to show minutes; for example, 5400 shows as 90
                    // мин.
                    DrawTable(win.Rect(0, 0, win.Width, win.Height), new[]
                    {
                        new TableRow("Блоков создано", ExtraData.BlocksCreated.ToString()),
                        new TableRow("Блоков уничтожено", ExtraData.BlocksDestroyed.ToString()),
                        new TableRow("Объектов создано", ExtraData.ObjectsCreated.ToString()),
                        new TableRow("Объектов уничтожено", ExtraData.ObjectsDestroyed.ToString()),
                        new TableRow("Опыт", ExtraData.Experience.ToString()),
                        new TableRow("Время в игре", (ExtraData.GameTime.Get()/60).ToString(), "мин"),
                        new TableRow("Максимум монет", ExtraData.CoinsMax.ToString()),
                        new TableRow("Максимум изумрулов", ExtraData.EmeraldsMax.ToString()),
                        new TableRow("Средний FPS", ExtraData.FPSAverage.ToString(), "кадров/сек")
                    });
                }
                else
                {
                    GUI.Label(win.Rect(0,0,100,10), "ExtraData is not provided");
                }
            }
        });
    }

    /// <summary>
    /// One table line: a caption plus an optional value and unit. An empty value lets the caption
    /// span the full width.
    /// </summary>
    public struct TableRow
    {
        public string caption;
        public string value, unit;

        public TableRow(string caption, string value = "", string unit = "")
        {
            this.caption = caption;
            this.value = value;
            this.unit = unit;
        }
    }

    /// <summary>
    /// Lays rows out from top to bottom, each as tall as its caption needs at the chosen width. A
    /// row with a value splits the width in half, with the caption left-aligned and the value and
    /// unit right-aligned; for example, in 400 pixels each half is 200.
    /// </summary>
    public static Rect DrawTable(Rect rect, TableRow[] rows)
    {
        // A copy of the skin style is used, so changing its alignment does not change the shared
        // label style.
        GUIStyle style = new GUIStyle(GUI.skin.label);

        float y = 0;

        foreach(var row in rows)
        {
            var wid = row.value != "" ? rect.width / 2 : rect.width;
            var height = FGUI.CalcHeight(style, row.caption, wid);

            style.alignment = TextAnchor.MiddleLeft;

            GUI.Label(new Rect(rect.x, rect.y + y, wid, height), row.caption, style);

            if (row.value != "")
            {
                style.alignment = TextAnchor.MiddleRight;
                GUI.Label(new Rect(rect.x + wid, rect.y + y, wid, height), row.value + " " + row.unit, style);
            }

            y += height;
        }

        // The returned height is the sum of the row heights, so callers can place content below
        // the table.
        return new Rect(rect.x, rect.y, rect.width, y);
    }
}
