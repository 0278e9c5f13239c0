/*
 * Shows the map browser and its dialogs as immediate-mode GUI windows, and acts as a navigator
 * whose current MapsState picks which window Draw renders each frame. The main view lists the
 * user's own maps from Global.Maps. The top view pages through server results that
 * APIMethods.GetMapsTop returns asynchronously into MapsList, with TopOffset and CurrentCategory
 * tracking what has been loaded. The create, rename and room windows write into shared fields
 * (newMapName, newColor, SelectedMap) and then call the API or start a game. DrawMap and its
 * helpers are static, so other screens can draw map rows through a MenuIO reference.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Forge;
using UnityEngine;
using static Forge.FGUI;
using static Helpers;
using static NetworkMenu;

public class Maps : Navigator<MapsState>
{
    /// <summary>
    /// One entry in the top-maps menu: a title plus the filter code and argument that are passed
    /// unchanged to APIMethods.GetMapsTop.
    /// </summary>
    public class Category
    {
        public string Title;
        public int Filter;
        public string FilterArg;
        /// <summary>
        /// The integer argument is stored as a string because GetMapsTop takes the filter argument
        /// as text, and search reuses that slot for the query.
        /// </summary>
        public Category(string title, int filt, int filtArg)
        {
            Title = title;
            Filter = filt;
            FilterArg = filtArg.ToString();
        }
    }

    public MenuIO MenuIO;
    private readonly Window MainWindow = new Window("", 600, 350);
    private readonly Window RenameMapWindow = new Window("Переименование", 300, 130);
    private readonly Window CreateRoomWindow = new Window("Создание сессии", 300, 110);

    public Map SelectedMap;
    public Vector2 ScrollOffset = Vector2.zero;
    public List<Map> MapsList = new List<Map>();
    public string newMapName = "";
    public string newColor = "";

    /// <summary>
    /// The period categories pass a window length in seconds. Day gives "86400", week "604800",
    /// month "2592000" (30 days) and year "31536000". Index 0 is the default that GetMapsTop falls
    /// back to.
    /// </summary>
    private static readonly Category[] Categories = new Category[] {
        new Category("Новые", 1, 0),
        new Category("День", 0, 24 * 60 * 60),
        new Category("Неделя", 0, 7 * 24 * 60 * 60),
        new Category("Месяц", 0, 30 * 24 * 60 * 60),
        new Category("Год", 0, 365 * 24 * 60 * 60),
    };
    /// <summary>
    /// These categories sit outside Categories. Draw and GetMapsTop tell categories apart by
    /// reference, so these static instances are the only values that match.
    /// </summary>
    private static readonly Category EditorsChoice = new Category("Выбор редакции", 3, 0);
    private static readonly Category Official = new Category("Официальные", 4, 0);
    private static readonly Category SearchCategory = new Category("Поиск", 2, 0);
    private static readonly Category CandidatesCategory = new Category("Кандидаты", 5, 0);

    /// <summary>
    /// Category whose results fill MapsList, or null after a reset. Draw's menu predicates read its
    /// Title, so it must be set before the top view is shown.
    /// </summary>
    private Category CurrentCategory = null;
    /// <summary>
    /// Number of results already loaded for CurrentCategory. It becomes the offset of the next page
    /// request, and zero marks a fresh listing.
    /// </summary>
    private int TopOffset = 0;
    /// <summary>
    /// Page size for top requests.
    /// </summary>
    private const int TopStep = 60;

    /// <summary>
    /// The top and search menus are built once on first draw and reused. The user menu is also
    /// built once, but it reads MapsList when clicked, so it stays current.
    /// </summary>
    MenuItem[] userMenu = null;
    MenuItem[] topMenu = null;
    MenuItem[] searchMenu = null;
    public NetworkMenu NetworkMenu = null;

    public Maps(MenuIO MenuIO)
    {
        this.MenuIO = MenuIO;
        NetworkMenu = MenuIO.GetComponent<NetworkMenu>();
    }

    /// <summary>
    /// Forces a fresh load of the default category. Clearing CurrentCategory makes the overload
    /// below treat Categories[0] as a new category, even when it was already current.
    /// </summary>
    public void GetMapsTop()
    {
        MapsList.Clear();
        CurrentCategory = null;

        GetMapsTop(null);
    }

    public void GetMapsTop(Category category)
    {
        if (category == null)
        {
            category = Categories[0];
        }

        // A new category discards the old list and requests page one. The same category requests
        // the next page. For example, after a first page of 60, a second call asks for offset 60
        // and appends.
        if (category != CurrentCategory)
        {
            MapsList.Clear();
            TopOffset = 0;

            // The callback replaces the list rather than appending to it, so a page arriving after
            // the clear still leaves exactly one page shown.
            APIMethods.GetMapsTop(category.Filter, category.FilterArg, TopStep, TopOffset, maps => {
                MapsList = new List<Map>(maps);
                TopOffset = MapsList.Count;
            });
            // Set right away, before the response arrives, so a repeated click while the request
            // is pending takes the append branch.
            CurrentCategory = category;

            return;
        }

        // Requesting at offset MapsList.Count and appending continues the listing. The offset is
        // recalculated from the real count, so a short last page shrinks the next step.
        APIMethods.GetMapsTop(category.Filter, category.FilterArg, TopStep, TopOffset, maps => {
            MapsList.AddRange(maps);
            TopOffset = MapsList.Count;
        });
    }

    public void SearchMaps(string text)
    {
        // Search pages are twice the top page size. The query text travels in the filter-argument
        // slot of the same API call used for the top lists.
        int pageSize = 120;

        // The list is cleared only on a new search. SearchRenderer resets TopOffset to 0 before
        // calling, while any later call with a nonzero offset appends.
        if (TopOffset == 0)
        {
            MapsList.Clear();
        }
        CurrentCategory = SearchCategory;

        APIMethods.GetMapsTop(CurrentCategory.Filter, text, pageSize, TopOffset, maps => {
            MapsList.AddRange(maps);
            TopOffset = MapsList.Count;
        });
    }

    /// <summary>
    /// Called every GUI frame. Each state block checks State again, so a Nav inside one window
    /// takes effect on a later check or on the next frame. onStore runs when the user accepts the
    /// map-limit alert.
    /// </summary>
    public void Draw(Action onClose, Action onStore = null)
    {
        if (State == MapsState.Main || State == MapsState.Top)
        {
            MainWindow.Draw(win => {
                win.OnClose = onClose;

                if (State == MapsState.Main)
                {
                    win.Title = "Карты";
                    // The main view copies Global.Maps into MapsList each frame, which overwrites
                    // any top or search results left there.
                    MapsList = new List<Map>(Global.Maps);
                    if (userMenu == null)
                    {
                        userMenu = new MenuItem[] {
                            new MenuItem("Создать карту", () => {
                                // The limit is checked in a fixed order: unlimited first, then the
                                // 10 pack, then the 20 pack, then 5. A user who owns both packs
                                // therefore gets 10. Creation is allowed only while the count is
                                // below the limit.
                                int newMapsMax = Store.IsPurchased("infinite_maps") ? int.MaxValue : (Store.IsPurchased("maps_10") ? 10 : (Store.IsPurchased("maps_20") ? 20 : 5));

                                if (MapsList.Count < newMapsMax)
                                {
                                    newMapName = GenerateMapName();
                                    Nav(MapsState.CreateMap);
                                }
                                else
                                {
                                    MenuIO.Alert("Лимит карт", $"Превышен лимит на создание карт ({newMapsMax})! Купите 'Карты+' для получения безлимита.", AlertButtons.OK, () => onStore?.Invoke());
                                }
                            })
                        };
                    }
                    win.MenuItems = userMenu;

                    // The side menu is rebuilt every frame. Its last lambda of each item decides
                    // which entry is highlighted from the current State.
                    win.SideMenuItems = new MenuItem[]
                    {
                        new MenuItem("Мои карты", UIResources.Blocks, () => Nav(MapsState.Main), () => State == MapsState.Main),
                        new MenuItem("Сетевая игра", UIResources.Multiplayer, () => Nav(MapsState.NetworkMenu), () => State == MapsState.NetworkMenu),
                        new MenuItem("Топ карт", UIResources.Rating, () => {
                            GetMapsTop();
                            Nav(MapsState.Top);
                        }, () => State == MapsState.Top),
                    };

                    if (MapsList?.Count > 0)
                    {
                        Rect area = new Rect(0, 0, win.ContentWidth, win.Height + win.Padding);
                        Vector2 size = new Vector2(area.width, Maps.ItemHeight);

                        // Each row is drawn by the static DrawMap, which may reassign SelectedMap
                        // through the ref and returns the row's real height (expanded or
                        // collapsed).
                        FGUI.ListScrollView(area, ref ScrollOffset, size, MapsList, (state) => Maps.DrawMap(MenuIO, state.rect, state.item, ref SelectedMap));
                    }
                    else
                    {
                        float width = win.Width / 2;
                        float height = win.Height / 2;

                        if (FGUI.Button(win.Rect(width - 60, height - 20, 120, 40), "Создать карту", ButtonStyle.Green))
                        {
                            newMapName = GenerateMapName();
                            Nav(MapsState.CreateMap);
                        }
                    }
                }
                if (State == MapsState.Top)
                {
                    win.Title = "Топ карт";
                    if (topMenu == null)
                    {
                        List<MenuItem> menu = new List<MenuItem>();
                        foreach (var category in Categories)
                        {
                            // Each iteration's lambdas capture that iteration's category. The
                            // highlight compares titles, which assumes CurrentCategory is already
                            // non-null, as GetMapsTop guarantees before Nav(MapsState.Top).
                            menu.Add(new MenuItem(category.Title, () => GetMapsTop(category), () => category.Title == CurrentCategory.Title));
                        }
                        topMenu = menu.ToArray();
                    }

                    if (searchMenu == null)
                    {
                        searchMenu = new MenuItem[]
                        {
                            new MenuItem()
                            {
                                CustomRenderer = new SearchRenderer(this)
                            }
                        };
                    }

                    // The top menu bar depends on the category. Search gets the text box, editors'
                    // choice and official get no bar, and every other category (the periods and
                    // candidates) gets the period tabs.
                    if (CurrentCategory == SearchCategory)
                    {
                        win.MenuItems = searchMenu;
                    }
                    else if (CurrentCategory == EditorsChoice || CurrentCategory == Official)
                    {
                        win.MenuItems = null;
                    }
                    else
                    {
                        win.MenuItems = topMenu;
                    }

                    List<MenuItem> items = new List<MenuItem>();

                    // The main-top entry stays highlighted while any of the five period categories
                    // is current, and clicking it restarts at the default category.
                    items.Add(new MenuItem("Основной топ", UIResources.Rating, () => GetMapsTop(), () => Categories.Contains(CurrentCategory)));
                    items.Add(new MenuItem(EditorsChoice.Title, UIResources.EditorsChoice, () => GetMapsTop(EditorsChoice), () => CurrentCategory == EditorsChoice));
                    items.Add(new MenuItem(Official.Title, UIResources.Official, () => GetMapsTop(Official), () => CurrentCategory == Official));
                    items.Add(new MenuItem(SearchCategory.Title, UIResources.SearchDark, () => GetMapsTop(SearchCategory), () => CurrentCategory == SearchCategory));
                    // The candidates list is offered only to admin users.
                    if (Global.User.isAdmin)
                    {
                        items.Add(new MenuItem(CandidatesCategory.Title, UIResources.ProfileDark, () => GetMapsTop(CandidatesCategory), () => CurrentCategory == CandidatesCategory));
                    }

                    win.SideMenuItems = items.ToArray();

                    if (MapsList?.Count > 0)
                    {
                        Rect area = new Rect(0, 0, win.ContentWidth, win.Height + win.Padding);
                        Vector2 size = new Vector2(area.width, Maps.ItemHeight);

                        FGUI.ListScrollView(area, ref ScrollOffset, size, MapsList, (state) => Maps.DrawMap(MenuIO, state.rect, state.item, ref SelectedMap),
                        onPostRender: rect => {
                            if (State == MapsState.Top)
                            {
                                // The load-more button is drawn at the end of the list. Clicks are
                                // ignored while a web request is busy, which prevents overlapping
                                // page requests with the same offset.
                                if (FGUI.Button(win.Rect(rect.width / 2 - 60, rect.height - 40, 120, 30), "Загрузить ещё", ButtonStyle.Green) && !Web.IsBusy)
                                {
                                    GetMapsTop(CurrentCategory);
                                }

                                // The returned rect reserves 50 extra pixels at the bottom of the
                                // scroll content for the button. An empty rect reserves nothing.
                                return new Rect(0, 0, 0, 50);
                            }

                            return new Rect();
                        });
                    }
                    else
                    {
                        float width = win.Width / 2;
                        float height = win.Height / 2;

                        // An empty list means either a request is still in flight (show the
                        // spinner) or the server returned nothing (show the not-found label).
                        if (Web.IsBusy)
                        {
                            UI.Preloader(win.Rect(width - 30, height - 30, 60, 60), UIResources.PreloaderDark, Time.realtimeSinceStartup);
                        }
                        else
                        {
                            FGUI.Label(win.Rect(0, 0, win.Width, 100), "Карты не найдены");
                        }
                    }
                }
            });
        }
        if (State == MapsState.CreateMap || State == MapsState.RenameMap)
        {
            string actionText = State == MapsState.CreateMap ? "Создать" : "Переименовать";

            RenameMapWindow.Draw(win => {
                win.OnClose = () => Nav(MapsState.Main);

                // Tags are stripped from the name every frame before editing, so markup typed in
                // or prefilled from a map title never reaches the API. The field caps the length
                // at 40 characters.
                newMapName = Helpers.StripTags(newMapName);
                newMapName = GUI.TextField(win.Rect(0, 0, win.Width, 40), newMapName, 40, "FormTextField");
                ChangeNicknameDialog.DrawColorPicker(win.Rect(0, 50, win.Width, 20), ChangeNicknameDialog.NicknameColors, ref newColor);

                // The action button is disabled while a request is busy or the name is empty, and
                // GUI.enabled is restored afterwards so later controls are not left disabled.
                GUI.enabled = !Web.IsBusy && newMapName.Length != 0;
                if (FGUI.Button(win.Rect(win.Width / 2 - 70, win.Height - 40, 140, 40), actionText, ButtonStyle.Green |
                    ButtonStyle.Right))
                {
                    if (State == MapsState.CreateMap)
                    {
                        APIMethods.CreateMap(newMapName, newColor, () => Nav(MapsState.Main));
                    }
                    else
                    {
                        APIMethods.RenameMap(SelectedMap, newMapName, newColor, () => Nav(MapsState.Main));
                    }
                }

                GUI.enabled = true;
            }
            );
        }
        if (State == MapsState.CreateRoom)
        {
            CreateRoomWindow.Draw(win => {
                win.OnClose = () => Nav(MapsState.Main);

                GUI.Label(win.Rect(0, 0, win.Width, 30), $"Максимальное количество игроков: {PlayersInRoom}");
                // The slider works in pairs of players. It shows PlayersInRoom / 2 over 1..5,
                // truncates, and doubles the result, so only even counts from 2 to 10 are
                // possible. A slider value of 3.7 gives 3, which stores 6.
                PlayersInRoom = (byte)((int)GUI.HorizontalSlider(win.Rect(0, 30, win.Width, 30), PlayersInRoom / 2, 1, 5) * 2);

                if (FGUI.Button(win.Rect(win.Width / 2 - 60, win.Height - 40, 120, 40), "СОЗДАТЬ"))
                {
                    // The room is started for the map selected by the multiplayer button in
                    // DrawMap, and closing the window returns to the main state.
                    PlayOnline(SelectedMap);
                    win.OnClose?.Invoke();
                }
            }
            );
        }
        if (State == MapsState.NetworkMenu)
        {
            NetworkMenu.DrawWindow(() => Nav(MapsState.Main));
        }
    }

    /// <summary>
    /// Runs as the yes-callback of the delete alert. The map to delete is whatever
    /// DrawMapExtendedMenu put into SelectedMap, and the selection is cleared only after the server
    /// confirms.
    /// </summary>
    void DeleteSelected()
    {
        APIMethods.DeleteMap(SelectedMap, () => {
            Nav(MapsState.Main);
            SelectedMap = null;
        });
    }

    /// <summary>
    /// Custom menu-bar control for search: a text box across the content width with a square search
    /// button at its right end. The query persists in the field across frames.
    /// </summary>
    class SearchRenderer : WindowControlRenderer<MenuItem>
    {
        Maps Maps;
        string text = "";

        public SearchRenderer(Maps Maps)
        {
            this.Maps = Maps;
        }

        public override Rect Draw(MenuItem source)
        {
            mainRect.Set(mainRect.x, mainRect.y, window.ContentWidth, mainRect.height);

            Vector2 btnSize = new Vector2(mainRect.height, mainRect.height);
            // The button is as wide as the bar is tall, so the text box gives up exactly that
            // width on the right.
            text = GUI.TextField(new Rect(mainRect.position, mainRect.size - new Vector2(mainRect.height, 0)), text, 100);

            Rect searchBtnRect = new Rect(mainRect.position + mainRect.size - btnSize, btnSize);
            if (GUI.Button(searchBtnRect, "", window.Renderer.menuButton))
            {
                // Resetting the offset makes SearchMaps clear the old results and start a new
                // search, instead of appending to them.
                Maps.TopOffset = 0;
                Maps.SearchMaps(text);
            }

            FGUI.Draw(searchBtnRect, UIResources.SearchDark);

            return mainRect;
        }
    }

    public const float ItemHeight = 65f;
    public const float SelectedItemHeight = 150f;
    /// <summary>
    /// Draws one map row and returns the rect it used, so list views can stack rows of different
    /// heights. A selected row returns height 150: the 65-pixel row plus the 85-pixel extended menu
    /// drawn below it. MenuIO may be null, in which case navigation and multiplayer controls are
    /// disabled or skipped.
    /// </summary>
    public static Rect DrawMap(MenuIO MenuIO, Rect rect, Map map, ref Map selectedMap)
    {
        bool hover = UI.Hover(rect);

        float offsetX = 0;
        float offsetY = 0;

        Rect rowRect = new Rect(rect.x, rect.y, rect.width, ItemHeight);
        Rect extendedMenuRect = new Rect(rect.x, rect.y + ItemHeight, rect.width, 85);

        // Selection is read before the params button can toggle it below, so a toggle changes this
        // row's height from the next frame on.
        bool selected = map == selectedMap;
        Vector2 size = new Vector2(rect.width, selected ? SelectedItemHeight : ItemHeight);

        // Everything inside this group is drawn in coordinates relative to rowRect. The orange bar and
        // the author area are placed with rect's size and rowRect-local origin, not rect's absolute
        // position.
        GUI.BeginGroup(rowRect);

        // The left 260 pixels, which cover the thumbnail and title, act as a link that loads the
        // full map and opens its view. Errors are shown as an alert.
        Rect authorRect = new Rect(0, 0, 260, rect.height);
        if (UI.Hover(authorRect) && MenuIO != null)
        {
            DrawColor(authorRect, FGUIColors.TransparentHover);
            if (UI.Click(authorRect))
            {
                APIMethods.GetMap(map.ID, false, map_ => {
                    MenuIO.Nav(new MapView(map_, MenuIO));
                }, error => {
                    MenuIO.Alert("Ошибка получения карты", error);
                });
            }
        }

        // The thumbnail is a square as tall as the incoming rect, and the text columns start to
        // its right.
        Rect mapthumb = new Rect(0, 0, rect.height, rect.height);
        offsetX += mapthumb.width;

        UI.Draw(mapthumb, map.GetThumbnail());

        if (hover || selected)
        {
            DrawColor(new Rect(0, 0, 5, rect.height), FGUIColors.Orange);
        }

        // The title uses the map's own colour, falling back to gray when parsing fails. A light
        // outline is added only when a colour is set, to keep custom colours readable.
        Color titleTextColor = FGUIColors.Parse(map.Color, FGUIColors.Gray);
        string title = Helpers.StripTags(map.Title);
        Vector2 titleSize = FGUI.CalcSize(GUI.skin.label, title);

        Rect titleRect = new Rect(offsetX + 10, 5, titleSize.x, titleSize.y);

        if (map.Color != "")
        {
            LabelOutline(titleRect, title, FGUIColors.LightGray);
        }

        Label(titleRect, title, titleTextColor);

        // The selection badge is drawn only for editors' choice or official maps, because
        // GetSelectionIcon returns null for every other value.
        Texture titleTex = GetSelectionIcon(map.Selection);
        if (titleTex != null)
        {
            FGUI.Draw(new Rect(offsetX + 10 + titleSize.x + 4, 9, titleSize.y - 8, titleSize.y - 8), titleTex);
        }

        Color labelsTextColor = FGUIColors.Parse("#888");

        // Stats are placed 25 pixels above the bottom of the row. Views, rating, size and owner
        // use fixed x offsets from the text start.
        offsetY = rowRect.height - 25;
        FGUI.Draw(new Rect(offsetX + 10, offsetY, 20, 20), UIResources.ViewsLight, labelsTextColor);
        Label(new Rect(offsetX + 40, offsetY, 100, 20), map.Views.ToString(), FGUIStyles.LabelSmall, labelsTextColor);

        if (map.Published)
        {
            FGUI.Draw(new Rect(offsetX + 80, offsetY, 20, 20), UIResources.RatingLight, labelsTextColor);
            Label(new Rect(offsetX + 110, offsetY, 100, 20), map.Rating.ToString(), FGUIStyles.LabelSmall, labelsTextColor);
        }

        // Maps owned by someone else show the owner's nickname, which opens that user's profile
        // when clicked.
        if (!map.IsOwned())
        {
            string ownerName = Helpers.StripTags(map.OwnerNickname);
            Vector2 ownerSize = FGUI.CalcSize(FGUIStyles.LabelSmall, ownerName);

            Rect ownerRect = new Rect(offsetX + 220, offsetY, ownerSize.x, ownerSize.y);
            if (UI.Hover(ownerRect))
            {
                DrawColor(ownerRect, FGUIColors.TransparentHover);
                if (UI.Click(ownerRect) && MenuIO != null)
                {
                    APIMethods.GetUser(map.Owner, profile_ => {
                        MenuIO.Nav(new UserView(profile_, MenuIO));
                    }, error => {
                        MenuIO.Alert("Ошибка получения профиля", error);
                    });
                }
            }

            Label(ownerRect, ownerName, FGUIStyles.LabelSmall, labelsTextColor);
        }

        if (map.MapSize > 0)
        {
            // Integer division truncates to whole kilobytes, so 1536000 bytes shows as 1500 KB.
            // Sizes of zero or less show nothing.
            int size_in_kb = map.MapSize / 1024;
            Label(new Rect(offsetX + 150, offsetY, 100, 20), size_in_kb.ToString() + " KB", FGUIStyles.LabelSmall, labelsTextColor);
        }

        // While a room is still being created and no server connection exists, the multiplayer
        // buttons are replaced by a spinner.
        bool isCreating = !NetworkEngine.ServerConnected && needCreateRoom;

        offsetY = (rect.height - 35) / 2;
        // Right-aligned controls from right to left: params toggle, play, then one or two square
        // buttons. Non-owned rows put the vote button in roomRect and shift multiplayer one slot
        // further left to roomRect1.
        Rect menuRect = new Rect(rect.width - 40, offsetY, 35, 35);
        Rect targetRect = new Rect(rect.width - 120, offsetY, 70, 35);
        Rect roomRect = new Rect(rect.width - 160, offsetY, 35, 35);
        Rect roomRect1 = new Rect(rect.width - 200, offsetY, 35, 35);

        if (map.IsOwned())
        {
            if (!isCreating)
            {
                GUI.enabled = MenuIO != null;
                if (Button(roomRect, UIResources.Multiplayer))
                {
                    // Jumps to the maps screen in the create-room state, so the row works from any
                    // screen that has a MenuIO.
                    MenuIO.Nav(MenuState.Maps);
                    MenuIO.Maps.Nav(MapsState.CreateRoom);
                    MenuIO.Maps.SelectedMap = map;
                }
                GUI.enabled = true;
            }
            else
            {
                UI.Preloader(roomRect, UIResources.PreloaderDark);
            }
            UI.Tooltip(roomRect, "Играть по сети", TooltipSide.Left);
        }
        else
        {
            // Voting is disabled once the map has been voted on.
            GUI.enabled = !map.IsVoted();
            if (Button(roomRect, UIResources.Top, ButtonStyle.Right | ButtonStyle.Transparent))
            {
                APIMethods.VoteMap(map);
            }
            GUI.enabled = true;

            if (!isCreating)
            {
                GUI.enabled = MenuIO != null;
                if (Button(roomRect1, UIResources.Multiplayer))
                {
                    MenuIO.Nav(MenuState.Maps);
                    MenuIO.Maps.Nav(MapsState.CreateRoom);
                    MenuIO.Maps.SelectedMap = map;
                }
                GUI.enabled = true;
                Tooltip(roomRect1, "Играть по сети", TooltipSide.Left);
            }
            else
            {
                UI.Preloader(roomRect1, UIResources.PreloaderDark);
            }
        }

        if (Button(targetRect, "Играть", ButtonStyle.Fill))
        {
            PlayOffline(map);
        }

        // The params button toggles the extended menu for this row by writing through the ref.
        // Selecting one row replaces any previous selection.
        if (Button(menuRect, UIResources.Params))
        {
            if (selectedMap == map)
            {
                selectedMap = null;

            } else
                selectedMap = map;
        }
        GUI.EndGroup();

        // The extended menu is drawn outside the row group in the caller's coordinates, directly
        // beneath the 65-pixel row.
        if (selected)
        {
            DrawMapExtendedMenu(MenuIO, extendedMenuRect, map);
        }

        // The divider sits on the last pixel of the row's current height, so it follows the row
        // when it expands.
        UI.Divider(new Rect(rect.x, rect.y + size.y - 1, rect.width, 1));
        return new Rect(rect.x, rect.y, size.x, size.y);
    }

    /// <summary>
    /// Draws the extra actions for a selected row inside rect, so its coordinates are local to that
    /// rect. Owners get rename, delete, publish toggle, online play and candidate nomination.
    /// Others get a vote button. Everyone gets the share link, and admins get the selection
    /// switches.
    /// </summary>
    public static void DrawMapExtendedMenu(MenuIO MenuIO, Rect rect, Map map)
    {
        GUI.BeginGroup(rect);
        if (map.IsOwned())
        {
            GUI.enabled = MenuIO != null;
            if (Button(new Rect(rect.width - 130, 10, 120, 30), "Переименовать", ButtonStyle.Green))
            {
                // The stored Global.Maps instance with the same ID is preferred over the row's
                // object, so rename and delete act on the entry the main list shows. The name and
                // colour fields are prefilled before switching state.
                MenuIO.Maps.SelectedMap = Global.Maps.Find(m => m.ID == map.ID) ?? map;
                MenuIO.Nav(MenuState.Maps);
                MenuIO.Maps.newMapName = map.Title;
                MenuIO.Maps.newColor = map.Color;
                MenuIO.Maps.Nav(MapsState.RenameMap);
            }
            if (Button(new Rect(rect.width - 130, 50, 120, 30), "Удалить", ButtonStyle.Red))
            {
                MenuIO.Maps.SelectedMap = Global.Maps.Find(m => m.ID == map.ID) ?? map;
                // Deletion is only confirmed here. DeleteSelected runs on yes and reads the
                // SelectedMap set just above.
                MenuIO.Alert("Удаление", "Карта будет безвозвратно удалена", AlertButtons.YesNo, MenuIO.Maps.DeleteSelected);
            }
            GUI.enabled = true;

            if (!map.Published)
            {
                if (Button(new Rect(10, 10, 160, 30), "Опубликовать в топе", ButtonStyle.Green))
                {
                    APIMethods.PublishMap(map, () => { });
                }
            }
            else
            {
                if (Button(new Rect(10, 10, 160, 30), "Убрать из топа", ButtonStyle.Red))
                {
                    APIMethods.UnpublishMap(map, () => { });
                }
            }

            if (Button(new Rect(180, 10, 160, 30), "Играть по сети", ButtonStyle.Orange))
            {
                PlayOnline(map);
            }

            // Nomination as a candidate is offered only while the map has no selection yet.
            GUI.enabled = map.Selection == MapSelection.Default;
            if (Button(new Rect(350, 10, 30, 30), UIResources.EditorsChoice, ButtonStyle.Default))
            {
                APIMethods.SetMapSelection(map, MapSelection.Candidate, null);
            }
            UI.Tooltip(new Rect(350, 10, 30, 30), "Сделать кандидатом в 'Выбор редакции'", TooltipSide.Top);
            GUI.enabled = true;

        }
        else
        {
            UI.GreenButtons();
            GUI.enabled = !map.IsVoted();
            if (GUI.Button(new Rect(10, 10, 160, 30), "Голосовать за карту"))
            {
                APIMethods.VoteMap(map);
            }
            GUI.enabled = true;
            UI.DefaultButtons();
        }

        // Highlights the admin button that matches the map's current selection, and every other
        // button keeps the default style.
        ButtonStyle getStyle(MapSelection selection)
        {
            if (map.Selection != selection)
            {
                return ButtonStyle.Default;
            }

            return ButtonStyle.Transparent | ButtonStyle.Green;
        }

        // The share link is built from the map ID.
        string mapLink = $"vk.com/appVK_APP_ID#map_{map.ID}";
        Rect linkRect = new Rect(10, 50, 250, 30);

        // Off the web platform, hovering the link field turns it into a copy button, which puts
        // the text on the system clipboard through a temporary TextEditor. On the web the field is
        // only shown for manual copying.
        if (!Platform.isWeb())
        {
            if (!UI.Hover(linkRect))
            {
                GUI.TextField(linkRect, mapLink);
            }
            else if (GUI.Button(linkRect, "Копировать ссылку"))
            {
                var editor = new TextEditor()
                {
                    text = mapLink
                };

                editor.SelectAll();
                editor.Copy();
            }
        }
        else
        {
            GUI.TextField(linkRect, mapLink);
        }

        // Admin-only switches that set the map's selection directly, and getStyle marks the one
        // currently set.
        if (Global.User.isAdmin)
        {
            if (Button(new Rect(270, 50, 30, 30), UIResources.Rating, getStyle(MapSelection.Default)))
            {
                APIMethods.SetMapSelection(map, MapSelection.Default, null);
            }
            if (Button(new Rect(305, 50, 30, 30), UIResources.EditorsChoice, getStyle(MapSelection.EditorsChoice)))
            {
                APIMethods.SetMapSelection(map, MapSelection.EditorsChoice, null);
            }
            if (Button(new Rect(340, 50, 30, 30), UIResources.Official, getStyle(MapSelection.Official)))
            {
                APIMethods.SetMapSelection(map, MapSelection.Official, null);
            }
        }

        GUI.EndGroup();
    }

    /// <summary>
    /// Compact map card with a thin orange frame, thumbnail, title, stats, owner and a vote button.
    /// Unlike DrawMap, it uses absolute coordinates and has no selection or navigation.
    /// </summary>
    public static void DrawMapWidget(Rect rect, Map map)
    {
        // The frame comes from drawing orange one pixel larger on every side and then white over
        // the inner rect.
        UI.Draw(new Rect(rect.x - 1, rect.y - 1, rect.width + 2, rect.height + 2), UIResources.Orange);
        UI.Draw(rect, UIResources.White);

        UI.Draw(new Rect(rect.x, rect.y, rect.height, rect.height), map.GetThumbnail());

        float offsetX = rect.x + rect.height;

        GUI.Label(new Rect(offsetX + 10, rect.y + 5, rect.width - 100, 40), map.Title);

        UI.Draw(new Rect(offsetX + 10, rect.y + rect.height - 30, 25, 25), UIResources.Views);
        GUI.Label(new Rect(offsetX + 40, rect.y + rect.height - 26, 100, 25), map.Views.ToString(), "SmallText");

        if (map.Published)
        {
            UI.Draw(new Rect(offsetX + 80, rect.y + rect.height - 30, 25, 25), UIResources.Rating);
            GUI.Label(new Rect(offsetX + 110, rect.y + rect.height - 26, 100, 25), map.Rating.ToString(), "SmallText");
        }

        GUI.Label(new Rect(offsetX + 145, rect.y + rect.height - 26, 200, 25), map.OwnerNickname, "SmallText");

        UI.GreenButtons();
        GUI.enabled = !map.IsVoted();
        Rect voteRect = new Rect(rect.x + rect.width - 50, rect.y + (rect.height / 2) - 20, 40, 40);

        if (GUI.Button(voteRect, UIResources.Top))
        {
            APIMethods.VoteMap(map);
        }
        UI.Tooltip(voteRect, "Голосовать!", TooltipSide.Left);

        GUI.enabled = true;
        UI.DefaultButtons();
    }

    /// <summary>
    /// Returns the badge texture for editors' choice and official maps, and null for any other
    /// selection.
    /// </summary>
    public static Texture GetSelectionIcon(MapSelection selection)
    {
        Texture texture = null;
        switch (selection)
        {
            case MapSelection.EditorsChoice:
                texture = UIResources.EditorsChoice;
                break;
            case MapSelection.Official:
                texture = UIResources.Official;
                break;
        }

        return texture;
    }

    /// <summary>
    /// Random.Range with int bounds excludes the upper bound, so the suffix is a four-digit number
    /// from 1000 to 9999.
    /// </summary>
    public string GenerateMapName() => $"Новая карта {UnityEngine.Random.Range(1000, 10000)}";

    public static void PlayOffline(Map map) => PlayOffline(map.ID);
    /// <summary>
    /// The chosen map is passed to the game scene through Global.MapID, which is set before the
    /// scene loads.
    /// </summary>
    public static void PlayOffline(int mapID)
    {
        Global.MapID = mapID;
        Helpers.LoadScene(App.GameScene);
    }

    /// <summary>
    /// Sets Global.MapID the same way as offline play and then creates a network room named after
    /// the map.
    /// </summary>
    public static void PlayOnline(Map map)
    {
        Global.MapID = map.ID;
        CreateRoom(map.Title, map.ID);
    }
}
