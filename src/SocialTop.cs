/*
 * Shows a leaderboard window with three side-menu tabs: a paged player top, a paged clan top and a
 * clan creation form. The lists fill lazily. Opening a tab whose list is empty calls its loader,
 * which asks the web API for up to 100 entries from the current offset, appends them and moves the
 * offset on. Draw reads and writes fields that must survive between calls, such as the text-field
 * values and the scroll offset, so it is meant to run on each GUI pass. DrawHeader, DrawProfile
 * and DrawClan share one layout: the left third holds avatar, place and name, and the right two
 * thirds split evenly into columns, so header icons sit above row values.
 */
using UnityEngine;
using Forge;
using System.Collections.Generic;
using Optional;
using static Forge.FGUI;

public class SocialTop
{
    /// <summary>
    /// Selects which tab body Draw renders; the side-menu items set it and also report it as their
    /// selected state.
    /// </summary>
    public SocialTopState State { get; set; }

    /// <summary>
    /// Accumulated pages in arrival order; a row's rank is its position here, so the order pages
    /// are appended in decides the places shown.
    /// </summary>
    readonly List<UserExtraEntity> profiles = new List<UserExtraEntity>();
    readonly List<WebAPI.ClanEntity> clans = new List<WebAPI.ClanEntity>();
    /// <summary>
    /// One scroll position shared by both lists, so switching tabs keeps the current offset.
    /// </summary>
    Vector2 ScrollOffset;
    readonly Window MainWindow = new Window("Топ игроков", 640, 380);
    /// <summary>
    /// Count of entries received so far, sent as the skip value of the next request.
    /// </summary>
    int profilesOffset = 0;
    int clansOffset = 0;
    /// <summary>
    /// Form values for the clan tab; IMGUI text fields return the edited string each pass, so it
    /// has to be stored back here to persist.
    /// </summary>
    string clanTitle = "";
    string clanShortTitle = "";
    string clanDescription = "";
    string clanColor = "";
    readonly MenuIO MenuIO;

    public SocialTop(MenuIO menuIO)
    {
        MenuIO = menuIO;
    }
    public void LoadProfiles()
    {
        // Example: after a full first page, profilesOffset is 100 and the next call asks for
        // entries 100 to 199. A shorter page moves it only by its real length.
        APIMethods.GetUsersTop(100, profilesOffset, (page) =>
        {
            profiles.AddRange(page);
            profilesOffset += page.Length;
        });
    }
    public void LoadClans()
    {
        WebAPI.Clans.GetTop(100, clansOffset, (page) =>
       {
           clans.AddRange(page);
           clansOffset += page.Length;
       });
    }

    /// <summary>
    /// Close is assigned to the window's OnClose on every pass.
    /// </summary>
    public void Draw(System.Action Close)
    {
        MainWindow.Draw(win =>
        {
            win.OnClose = Close;
            // The menu array is rebuilt on each pass; its lambdas capture this instance and read
            // State live.
            win.SideMenuItems = new[] {
                new MenuItem
                (
                    "Игроки",
                    UIResources.UsersDark,
                    () => {
                        State = SocialTopState.Users;
                        // Loading only when the list is empty means reopening the tab does not
                        // append the first page a second time.
                        if (profiles.Count == 0)
                            LoadProfiles();
                    },
                    () => State == SocialTopState.Users
                ),
                new MenuItem
                (
                    "Кланы",
                    UIResources.Clan,
                    () => {
                        State = SocialTopState.Clans;
                        if (clans.Count == 0)
                            LoadClans();
                    },
                    () => State == SocialTopState.Clans
                ),
                new MenuItem
                (
                    "Мой клан",
                    UIResources.Clan,
                    () => {
                        State = SocialTopState.CreateClan;
                    },
                    () => State == SocialTopState.CreateClan, () => false
                ),
            };

            if (State == SocialTopState.Users)
            {
                if (profiles != null)
                {
                    var headerHeight = 30f;
                    // The list starts below the 30-unit header and its height is the window height
                    // plus padding minus the header.
                    var listRect = new Rect(0, headerHeight, win.ContentWidth, win.Height + win.Padding - headerHeight);
                    var itemSize = new Vector2(listRect.width, 40);

                    DrawHeader(new Rect(0, 0, win.ContentWidth, headerHeight), usersHeaderColumns);
                    ListScrollView(listRect, ref ScrollOffset, itemSize, profiles, state =>
                    {
                        // Place is 1-based, so the first element is shown as place 1.
                        var place = profiles.IndexOf(state.item) + 1;
                        return DrawProfile(MenuIO, place, state.item, state.rect);
                    }, onPostRender: (rect) =>
                    {
                        // The click is ignored while a request is running, which keeps two loads
                        // from reading the same offset and adding one page twice.
                        if (Button(win.Rect(rect.width / 2 - 60, rect.height - 40, 120, 30), "Загрузить ещё", ButtonStyle.SecondaryMini) && !Web.IsBusy)
                            LoadProfiles();

                        // The returned Rect carries only a height of 50.
                        return new Rect(0, 0, 0, 50);
                    });
                }
                // The preloader covers the content during any web request; the empty label shows
                // only once nothing is in flight and no rows arrived.
                if (Web.IsBusy)
                    UI.Preloader(win.ContentRect);
                else if (profiles.Count == 0)
                {
                    GUI.Label(win.Rect(0, 0, 200, 100), "Пусто");
                }
            }
            if (State == SocialTopState.Clans)
            {
                if (clans != null)
                {
                    var headerHeight = 30f;
                    var listRect = new Rect(0, headerHeight, win.ContentWidth, win.Height + win.Padding - headerHeight);
                    var itemSize = new Vector2(listRect.width, 40);

                    DrawHeader(new Rect(0, 0, win.ContentWidth, headerHeight), clansHeaderColumns);
                    ListScrollView(listRect, ref ScrollOffset, itemSize, clans, state =>
                    {
                        var place = clans.IndexOf(state.item) + 1;
                        return DrawClan(MenuIO, place, state.item, state.rect);
                    }, onPostRender: (rect) =>
                    {
                        // Same paging rule as the player list: clicks are ignored while
                        // Web.IsBusy.
                        if (Button(win.Rect(rect.width / 2 - 60, rect.height - 40, 120, 30), "Загрузить ещё", ButtonStyle.SecondaryMini) && !Web.IsBusy)
                            LoadClans();

                        return new Rect(0, 0, 0, 50);
                    });
                }
                if (Web.IsBusy)
                    UI.Preloader(win.ContentRect);
                else if (clans.Count == 0)
                {
                    GUI.Label(win.Rect(0, 0, 200, 100), "Пусто");
                }
            }
            if (State == SocialTopState.CreateClan)
            {
                // While a request is running the form is replaced by the preloader.
                if (!Web.IsBusy)
                {
                    // y steps down the form; each field takes its height plus a 5-unit gap
                    // (30-unit label, 35-unit field, 40 in total).
                    var y = 0f;
                    GUI.Label(win.Rect(0, y, win.Width, 30), "Название");
                    y += 30;
                    // The last number caps input length: 40 chars for the title, 5 for the short
                    // title and 1024 for the description.
                    clanTitle = GUI.TextField(win.Rect(0, y, win.Width, 35), clanTitle, 40, "FormTextField");
                    y += 40;

                    GUI.Label(win.Rect(0, y, win.Width, 30), "Короткое название");
                    y += 30;
                    clanShortTitle = GUI.TextField(win.Rect(0, y, win.Width, 35), clanShortTitle, 5, "FormTextField");
                    y += 40;

                    GUI.Label(win.Rect(0, y, win.Width, 30), "Описание");
                    y += 30;
                    clanDescription = GUI.TextArea(win.Rect(0, y, win.Width, 115), clanDescription, 1024);
                    y += 120;

                    // The picker writes the chosen value into clanColor through the ref.
                    ChangeNicknameDialog.DrawColorPicker(win.Rect(0, y, win.Width, 20), ChangeNicknameDialog.NicknameColors, ref clanColor);

                    Button(win.Rect(win.Width / 2 - 60, win.Height - 40, 120, 40), "Создать", ButtonStyle.Secondary);
                }else
                    UI.Preloader(win.ContentRect);
            }
        });
    }

    /// <summary>
    /// One header cell: an icon drawn centred in its column and a title shown as its tooltip.
    /// </summary>
    public struct HeaderColumn
    {
        public DynamicResource<Texture> icon;
        public string title;

        public HeaderColumn(DynamicResource<Texture> icon, string title)
        {
            this.icon = icon;
            this.title = title;
        }
    }
    /// <summary>
    /// The order and count (five) must match the items array built in DrawProfile, or icons sit
    /// over the wrong values.
    /// </summary>
    public readonly static HeaderColumn[] usersHeaderColumns = new HeaderColumn[]
    {
            new HeaderColumn(UIResources.XP, "Уровень"),
            new HeaderColumn(UIResources.Blocks, "Блоки: создано/разрушено"),
            new HeaderColumn(UIResources.Objects, "Предметы: создано/разрушено"),
            new HeaderColumn(UIResources.Combat, "Убийств/смертей"),
            new HeaderColumn(UIResources.Clock, "Время в игре"),
    };
    /// <summary>
    /// The two entries match the two items drawn by DrawClan.
    /// </summary>
    public readonly static HeaderColumn[] clansHeaderColumns = new HeaderColumn[]
    {
            new HeaderColumn(UIResources.UsersDark, "Члены клана"),
            new HeaderColumn(UIResources.XP, "Общий рейтинг"),
    };
    /// <summary>
    /// Example: a 600-wide rect leaves 200 free on the left, and 400 split over 5 columns gives 80
    /// each, so column i starts at x + 200 + 80·i. With a 30-high header each icon is a 20×20
    /// square centred in its cell.
    /// </summary>
    public static void DrawHeader(Rect rect, HeaderColumn[] headerColumns)
    {
        float columnsWidth = rect.width * (2f / 3f);
        DrawColor(rect, FGUIColors.Green);
        // Skips the division when the array is empty.
        if (headerColumns.Length > 0)
        {
            var spaceWidth = rect.width - columnsWidth;
            var width = columnsWidth / headerColumns.Length;

            for (int i = 0; i < headerColumns.Length; i++)
            {
                var iconRect = new Rect(rect.x + spaceWidth + width * i, rect.y, width, rect.height);
                var iconSize = iconRect.height - 10;
                var size = new Vector2(iconSize, iconSize);
                GUI.DrawTexture(new Rect(iconRect.center - size / 2, size), headerColumns[i].icon);
                Forge.FGUI.Tooltip(iconRect, headerColumns[i].title, side: TooltipSide.Top);
            }
        }
    }
    /// <summary>
    /// Draws one player row inside a GUI group, so inner coordinates are relative to rect, and
    /// returns rect unchanged. With a MenuIO, a click anywhere on the row fetches the full user and
    /// navigates to its view, or shows an alert on error. Passing null draws the row without hover
    /// or click.
    /// </summary>
    public static Rect DrawProfile(MenuIO MenuIO, int place, UserExtraEntity profile, Rect rect)
    {
        float columnsWidth = rect.width * (2f / 3f);
        GUI.BeginGroup(rect);

        if (MenuIO != null)
        {
            var hoverRect = new Rect(0, 0, rect.width, rect.height);
            if (UI.Hover(hoverRect))
            {
                DrawColor(hoverRect, FGUIColors.TransparentHover);
                if (UI.Click(hoverRect))
                {
                    APIMethods.GetUser(profile.ID, (user) =>
                    {
                        MenuIO.Nav(new UserView(user, MenuIO));
                    }, (error) =>
                    {
                        MenuIO.Alert("Ошибка получения профиля", error, AlertButtons.OK);
                    });
                }
            }
        }
        // The avatar is a square as tall as the row; text starts 5 units to its right.
        Forge.FGUI.Draw(new Rect(0, 0, rect.height, rect.height), profile.Card.GetAvatar());
        var x = 5f;
        x += rect.height;


        // Only places up to 50 get a coloured badge, shaded in HSV from red to blue by place/50:
        // place 1 gives 0.02, nearly red; place 25 gives 0.5; place 50 gives full blue. The badge
        // pushes the name 33 units right.
        var limit = 50f;
        if (place <= limit)
        {
            var placeRect = new Rect(x, rect.height / 2 - 8, 28, 16);
            var color = FGUIColors.LerpHSV(FGUIColors.Red, FGUIColors.Blue, place / limit);
            x += 33;
            DrawColor(placeRect, color, radius: 10);
            Label(placeRect, place.ToString(), FGUIStyles.LabelSmallMiddleCenter, FGUIColors.White);
        }
        // The nickname rect is the full row width wide, starting at x.
        NicknameUI.DrawNickname(new Rect(x, 0, rect.size.x, rect.size.y), profile.Card, Color.black, FGUIColors.LightGray, FGUIStyles.LabelSmallMiddleLeft);

        (string content, string tooltip)[] items = new[] {
            (Helpers.GetLevel(profile.Experience).ToString(), $"Очки опыта: {profile.Experience}"),
            (TextUtils.GetNumericSuffix(profile.BlocksCreated) + "/" + TextUtils.GetNumericSuffix(profile.BlocksDestroyed), profile.BlocksCreated.ToString() + "/" + profile.BlocksDestroyed.ToString()),
            (TextUtils.GetNumericSuffix(profile.ObjectsCreated) + "/" + TextUtils.GetNumericSuffix(profile.ObjectsDestroyed), profile.ObjectsCreated.ToString() + "/" + profile.ObjectsDestroyed.ToString()),
            (TextUtils.GetNumericSuffix(profile.Kills) + "/" + TextUtils.GetNumericSuffix(profile.Deaths), profile.Kills.ToString() + "/" + profile.Deaths.ToString()),
            (TextUtils.GetTimeUnits(profile.GameTime * 1000L), $"{profile.GameTime / 3600} ч"),
        };
        // Each item pairs a short cell text with an exact tooltip. Counts are shortened with
        // GetNumericSuffix. GameTime is multiplied by 1000 for GetTimeUnits, and its tooltip shows
        // GameTime / 3600 in hours, e.g. 7200 gives "2 ч".
        if (items.Length > 0)
        {
            var spaceWidth = rect.width - columnsWidth;
            var width = columnsWidth / items.Length;

            // Uses the same split as DrawHeader so each value sits under its icon.
            for (int i = 0; i < items.Length; i++)
            {
                var labelRect = new Rect(rect.x + spaceWidth + width * i, 0, width, rect.height);
                GUI.Label(labelRect, items[i].content, FGUIStyles.LabelSmallMiddleCenter);
                Forge.FGUI.Tooltip(labelRect, items[i].tooltip, side: TooltipSide.Bottom);
            }
        }
        // A 1-unit divider on the row's bottom edge, drawn before EndGroup closes the group opened
        // above.
        UI.Divider(new Rect(0, rect.height - 1, rect.width, 1));
        GUI.EndGroup();

        return rect;
    }
    /// <summary>
    /// Clan rows work like player rows, but the hover and click area covers only the left third
    /// (place and name), and the click loads the clan and navigates to its view.
    /// </summary>
    public static Rect DrawClan(MenuIO MenuIO, int place, WebAPI.ClanEntity clan, Rect rect)
    {
        float columnsWidth = rect.width * (2f / 3f);
        GUI.BeginGroup(rect);

        var hoverRect = new Rect(0, 0, rect.width - columnsWidth, rect.height);
        if (UI.Hover(hoverRect) && MenuIO != null)
        {
            DrawColor(hoverRect, FGUIColors.TransparentHover);
            if (UI.Click(hoverRect))
            {
                WebAPI.Clans.Get(clan.ID, (loadedClan) =>
                {
                    MenuIO.Nav(new ClanView(loadedClan, MenuIO));
                }, (error) =>
                {
                    MenuIO.Alert("Ошибка получения клана", error, AlertButtons.OK);
                });
            }
        }
        var x = 5f;


        var limit = 50f;
        if (place <= limit)
        {
            var placeRect = new Rect(x, rect.height / 2 - 8, 28, 16);
            var color = FGUIColors.LerpHSV(FGUIColors.Red, FGUIColors.Blue, place / limit);
            x += 33;
            DrawColor(placeRect, color, radius: 10);
            Label(placeRect, place.ToString(), FGUIStyles.LabelSmallMiddleCenter, FGUIColors.White);
        }
        // The shown title is the name followed by the short title in square brackets.
        var title = clan.Title + " [" + clan.ShortTitle + "]";
        // The clan's own colour is passed to the name renderer.
        NicknameUI.DrawNickname(new Rect(x, 0, rect.size.x, rect.size.y), title, clan.Color, false, Color.black, FGUIColors.LightGray, FGUIStyles.LabelSmallMiddleLeft);

        (string content, string tooltip)[] items = new[] {
            (clan.MembersCount.ToString(), $"Количество членов"),
            (clan.Rating.ToString(), $"Общий рейтинг"),
        };
        if (items.Length > 0)
        {
            var spaceWidth = rect.width - columnsWidth;
            var width = columnsWidth / items.Length;

            for (int i = 0; i < items.Length; i++)
            {
                var labelRect = new Rect(rect.x + spaceWidth + width * i, 0, width, rect.height);
                GUI.Label(labelRect, items[i].content, FGUIStyles.LabelSmallMiddleCenter);
                Forge.FGUI.Tooltip(labelRect, items[i].tooltip, side: TooltipSide.Bottom);
            }
        }
        UI.Divider(new Rect(0, rect.height - 1, rect.width, 1));
        GUI.EndGroup();

        return rect;
    }
}
