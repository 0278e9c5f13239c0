/*
 * Draws an in-game store with Unity's immediate-mode GUI, using two windows. The main window lists
 * items by category or shows the player's purchases. The preview window shows one item with its
 * purchase plans. The Section field picks which window Draw renders on each call, and SelectItem,
 * the side menu, grid cells and purchase rows all change it. Item data comes from
 * Prototypes.StoreItems and ownership from Global.PurchasedItems; a successful purchase writes the
 * new balance and ownership back into Global. StoreProfile renders the balance entry at the top of
 * the side menu.
 */
using System;
using System.Collections.Generic;
using Forge;
using UnityEngine;

public class Store
{
    private readonly IViewHost host;
    /// <summary>
    /// Item shown in the preview section; Draw falls back to the main section when it is null or
    /// its ID matches no prototype.
    /// </summary>
    public StoreItem SelectedItem;
    public StoreSection Section;
    /// <summary>
    /// Category filter for the main grid; the All category's ID turns filtering off.
    /// </summary>
    public int SelectedCategoryID = StoreItemCategories.All.ID;

    /// <summary>
    /// Shared by the main grid and the purchases list, so switching between the two keeps the same
    /// offset.
    /// </summary>
    public Vector2 ScrollOffset = Vector2.zero;
    /// <summary>
    /// Scroll positions of the preview sidebar and of the preview's icon grid.
    /// </summary>
    public Vector2 ItemScrollOffset = Vector2.zero;
    public Vector2 PreviewScrollOffset = Vector2.zero;

    /// <summary>
    /// One renderer instance, reused for the balance entry that Draw puts at the top of the side
    /// menu on every call.
    /// </summary>
    private readonly StoreProfile storeProfileRenderer = new StoreProfile();

    private readonly Window MainWindow = new Window("Магазин", 600, 350);
    private readonly Window PreviewWindow = new Window("", 400, 400);

    public Store(IViewHost host)
    {
        this.host = host;
    }

    /// <summary>
    /// A non-empty ID opens the preview for the item returned by StoreItemPrototype.Get; null or
    /// empty returns to the main section and clears the selection.
    /// </summary>
    public void SelectItem(string itemID)
    {
        if(!string.IsNullOrEmpty(itemID))
        {
            this.Section = StoreSection.ItemPreview;
            this.SelectedItem = StoreItemPrototype.Get(itemID);
        }
        else
        {
            this.Section = StoreSection.Main;
            this.SelectedItem = null;
        }
    }

    /// <summary>
    /// Called on each GUI pass. onClose goes to the main window's close button, and onBank goes to
    /// the bank menu entry and to the insufficient-funds alert. Menus and item lists are rebuilt on
    /// every call rather than cached.
    /// </summary>
    public void Draw(Action onClose, Action onBank)
    {
        if (Section == StoreSection.Main || Section == StoreSection.Purchases)
        {
            MainWindow.Draw(win =>
            {
                // The first entry has an empty title and a no-op action; only storeProfileRenderer
                // draws it.
                win.SideMenuItems = new MenuItem[] {
                    new MenuItem("", () => { })
                    {
                        CustomRenderer = storeProfileRenderer
                    },
                    new MenuItem("Доступные", () => Section = StoreSection.Main, () => Section == StoreSection.Main),
                    new MenuItem("Покупки", () => Section = StoreSection.Purchases, () => Section == StoreSection.Purchases),
                    new MenuItem("Банк", onBank)
                };

                if (Section == StoreSection.Main)
                {
                    List<MenuItem> menu = new List<MenuItem>();

                    foreach (ItemCategory category in StoreItemCategories.Categories)
                    {
                        // Since C# 5 a foreach variable is fresh on each iteration, so every
                        // lambda selects and highlights its own category.
                        menu.Add(new MenuItem(category.Title, () => SelectedCategoryID = category.ID, () => SelectedCategoryID == category.ID));
                    }

                    win.MenuItems = menu.ToArray();
                }
                else
                {
                    // The purchases section has no category menu.
                    win.MenuItems = new MenuItem[0];
                }

                win.OnClose = onClose;

                if (Section == StoreSection.Main)
                {
                    int Horizontal = 5;

                    List<StoreItemPrototype> ItemsList = new List<StoreItemPrototype>();

                    foreach (StoreItemPrototype Item in Prototypes.StoreItems)
                    {
                        if (SelectedCategoryID == StoreItemCategories.All.ID || SelectedCategoryID == Item.Category.ID)
                        {
                            ItemsList.Add(Item);
                        }
                    }

                    // win.Width is an int, so this is integer division: a 600-wide window gives
                    // 120-pixel cells, each 160 tall to fit the title and price below the square
                    // icon.
                    float itemWidth = win.Width / Horizontal;
                    float itemHeight = itemWidth + 40;
                    // Content height is rows times cell height; for example, 12 items give
                    // ceil(12/5) = 3 rows and 480 pixels.
                    float globalHeight = Mathf.Ceil((float)ItemsList.Count/Horizontal) * itemHeight;

                    Rect rect = new Rect(0, 0, win.ContentWidth, win.Height + win.Padding);
                    Rect scrollRect = new Rect(0, 0, rect.width - 20, globalHeight);
                    // The viewport converted to screen coordinates, outside the scroll view.
                    // FGUI.ContainsRect tests each cell against it, and only the cells it accepts
                    // are drawn.
                    Rect globalScrollRect = new Rect(GUIUtility.GUIToScreenPoint(rect.position), rect.size);

                    ScrollOffset = FGUI.ScrollView(rect, ScrollOffset, scrollRect, pos =>
                    {
                        int i = 0;
                        foreach (StoreItemPrototype Item in ItemsList)
                        {
                            // Row-major placement: index 7 gives column 2, row 1, so with 120x160
                            // cells that cell starts at (240, 160).
                            int x = i % Horizontal;
                            int y = (i - x) / Horizontal;

                            Rect itemRect = new Rect(x * itemWidth, y * itemHeight, itemWidth, itemHeight);

                            if (FGUI.ContainsRect(globalScrollRect, itemRect))
                            {
                                // Grid cells pass no onOpen callback; a click only switches the
                                // section and selection.
                                DrawStoreItem(itemRect, Item, null);
                            }
                            i++;
                        }
                    });
                }

                if (Section == StoreSection.Purchases)
                {
                    Rect rect = new Rect(0, 0, win.ContentWidth, win.Height + win.Padding);

                    // Each purchase takes a fixed 70-pixel row.
                    Vector2 elementSize = new Vector2(rect.width - 20, 70);

                    // The content size is computed on demand from the current count; for example,
                    // three purchases give 210 pixels. An ownership with no matching prototype
                    // still takes its row but draws empty.
                    ScrollOffset = FGUI.ScrollView(rect, ScrollOffset, pos =>
                    {
                        int i = 0;
                        foreach (StoreItemOwnership ownership in Global.PurchasedItems)
                        {
                            Rect elementRect = new Rect(new Vector2(0, elementSize.y * i++), elementSize);

                            DrawItemOwnership(elementRect, ownership);
                        }
                    }, 
                    () => new Vector2(elementSize.x, elementSize.y * Global.PurchasedItems.Count));
                }
            });
        }

        if(Section == StoreSection.ItemPreview)
        {
            if(SelectedItem != null)
            {
                // Finds the prototype that matches the selection. The loop does not break, so with
                // duplicate IDs the last match wins.
                StoreItemPrototype Item = null;
                foreach (StoreItemPrototype p in Prototypes.StoreItems)
                {
                    if(p.ID == SelectedItem.ID)
                    {
                        Item = p;
                    }
                }

                if (Item != null)
                {
                    PreviewWindow.Draw(win =>
                    {
                        float SideBarWidth = 160;

                        win.Title = Item.Title;
                        // Title, close action and width are reassigned on every call. Closing
                        // returns to the main section, and the width becomes 160 + 400 = 560.
                        win.OnClose = () => Section = StoreSection.Main;

                        float Width = 400;

                        win.Width = (int)(SideBarWidth + Width);

                        // Textures of the blocks, objects and weapons tied to this item,
                        // recomputed on every call.
                        Texture[] ItemsIcons = Store.FindItems(SelectedItem.ID);

                        // The sidebar minus the window padding on both sides; the icon is drawn
                        // square at this size.
                        float IconWidth = SideBarWidth - win.Padding * 2;

                        Rect rect = new Rect(0, 0, SideBarWidth, win.ContentHeight);

                        ItemScrollOffset = FGUI.ScrollView(rect, ItemScrollOffset, rect, pos =>
                        {
                            // The header bar is green when the item is owned and red otherwise,
                            // with the category title on top.
                            FGUI.DrawColor(new Rect(0, 0, SideBarWidth, 30), Item.IsPurchased() ? FGUIColors.Green : FGUIColors.Red);
                            FGUI.Label(new Rect(0, 0, SideBarWidth, 30), Item.Category.Title, FGUIStyles.LabelMiddleCenter, FGUIColors.White);

                            GUI.BeginGroup(win.Rect(0, 30, IconWidth, win.Height));

                            FGUI.Draw(new Rect(0, 0, IconWidth, IconWidth), Item.Icon, 8);

                            // y is a running vertical cursor that each element advances before it
                            // is placed. The title sits at icon width + 5 and the description 20
                            // below it. Each plan button sits 35 below the previous element, which
                            // leaves 5 pixels between 30-pixel buttons.
                            float y = IconWidth;
                            
                            FGUI.Label(new Rect(0, y += 5, IconWidth, 20), Item.Title);
                            FGUI.Label(new Rect(0, y += 20, IconWidth, 20), Item.Description, FGUIStyles.LabelSmall);

                            if (Item.IsPurchased())
                            {
                                StoreItemOwnership ownership = Item.GetOwnership();

                                if (ownership != null)
                                {
                                    FGUI.Label(new Rect(0, y += 20, IconWidth, 20), "Куплено (" + Store.GetExpirationTimer(ownership) + ")", FGUIStyles.LabelSmallMiddleCenter, FGUIColors.Red);
                                }
                            }

                            // GUI.enabled is global IMGUI state. Plan buttons are disabled during
                            // a web request or once the item is owned. Both this and FGUI.Opacity
                            // are reset after the loop; otherwise everything drawn afterwards
                            // would stay disabled and faded.
                            GUI.enabled = !Web.IsBusy && !Item.IsPurchased();

                            FGUI.Opacity = GUI.enabled ? 1 : 0.8f;

                            for (int i = 0; i < SelectedItem.Plans.Length; i++)
                            {
                                StoreItemPlan Plan = SelectedItem.Plans[i];

                                Rect buttonRect = new Rect(0, y += 35, IconWidth, 30);

                                // The button has no label; the group below draws its content over
                                // it.
                                if (FGUI.Button(buttonRect, "", ButtonStyle.Default))
                                {
                                    // On success, the server's balance replaces the local coins
                                    // and emeralds and the new ownership is appended. The second
                                    // callback offers the bank through the host's alert and is
                                    // skipped when the host is null.
                                    APIMethods.PurchaseItem(Item.ID, Plan.Duration, result =>
                                    {
                                        Global.User.Coins = result.Balance.Coins;
                                        Global.User.Emeralds = result.Balance.Emeralds;
                                        Global.PurchasedItems.Add(result.ItemOwnership);
                                    },
                                    () => this.host?.Alert("Нет монет", "У вас недостаточно валюты для покупки данного товара", AlertButtons.Cancel, onBank));
                                }

                                GUI.BeginGroup(buttonRect);

                                // A plan with a coin price shows coins, otherwise emeralds, so a
                                // plan priced in both shows coins.
                                Texture pcurrency = Plan.Coins != 0 ? UIResources.Coin : UIResources.Emerald;
                                int pprice = Plan.Coins != 0 ? Plan.Coins : Plan.Emeralds;
                                int discounted = Bank.CalcPrice(pprice, Plan.Discount);

                                FGUI.Draw(new Rect(5, 5, 20, 20), pcurrency);
                                FGUI.Label(new Rect(30, 5, 100, 20), discounted.ToString(), FGUIStyles.LabelSmall);

                                Vector2 pricesize = FGUI.CalcSize(FGUIStyles.LabelSmall, discounted.ToString());

                                // When the discount changes the price, the original price is drawn
                                // in red to the right of the discounted one, with a 1-pixel line
                                // through its middle. For example, a 24-pixel-wide discounted
                                // price puts it at x = 59.
                                if (pprice != discounted)
                                {
                                    string nonDiscounted = pprice.ToString();

                                    Vector2 sizebefore = FGUI.CalcSize(FGUIStyles.LabelSmall, nonDiscounted);

                                    Rect pricebeforer = new Rect(35 + pricesize.x, 5, sizebefore.x, sizebefore.y);

                                    Color col = FGUIColors.Red;

                                    FGUI.Label(pricebeforer, pprice.ToString(), FGUIStyles.LabelSmall, col);
                                    FGUI.DrawColor(new Rect(pricebeforer.x, pricebeforer.y + pricebeforer.height / 2, sizebefore.x, 1), col);
                                }

                                // Duration is cast to long before the multiplication by 1000, so
                                // the product can't overflow int. Zero shows a fixed label instead
                                // of a time.
                                string dur = Plan.Duration != 0 ? TextUtils.GetTimeUnits((long)Plan.Duration * 1000) : "Навсегда";

                                Vector2 sized = FGUI.CalcSize(FGUIStyles.LabelSmall, dur);

                                // Right-aligns the duration with a 5-pixel margin.
                                FGUI.Label(new Rect(buttonRect.width - sized.x - 5, 5, 100, 20), dur, FGUIStyles.LabelSmall);

                                GUI.EndGroup();
                            }

                            FGUI.Opacity = 1;
                            GUI.enabled = true;
                            GUI.EndGroup();
                        });

                        // Vertical divider between the sidebar and the icon grid, in the window's
                        // border color.
                        FGUI.DrawColor(new Rect(SideBarWidth, 0, 1, win.Height + win.Padding * 2), win.Renderer.style.BorderColor);

                        // The icon grid is left out when no block, object or weapon refers to the
                        // item.
                        if (ItemsIcons.Length > 0)
                        {
                            int Hor = 4;

                            Rect itemsRect = win.Rect(SideBarWidth, 0, win.Width - SideBarWidth, win.Height);
                            // Four square columns fill the area right of the sidebar, less 20
                            // pixels. For example, a 400-wide area gives 95-pixel cells, and 9
                            // icons need 3 rows, or 285 pixels.
                            float width = itemsRect.width - 20;
                            float iconWidth = width / Hor;
                            float globalHeight = Mathf.Ceil((float)ItemsIcons.Length / Hor) * iconWidth;

                            PreviewScrollOffset = FGUI.ScrollView(itemsRect, PreviewScrollOffset, new Rect(0, 0, width, globalHeight), pos =>
                            {
                                for (int i = 0; i < ItemsIcons.Length; i++)
                                {
                                    int x = i % Hor;
                                    int y = (i - x) / Hor;

                                    // Each icon is inset 5 pixels from every side of its cell.
                                    FGUI.Draw(new Rect(x * iconWidth + 5, y * iconWidth + 5, iconWidth - 10, iconWidth - 10), ItemsIcons[i], 8);
                                }
                            });
                        }
                    });
                }
                else
                {
                    // The selection matches no prototype, so the store returns to the main
                    // section.
                    Section = StoreSection.Main;
                }
            }
            else
            {
                Section = StoreSection.Main;
            }
        }
    }

    /// <summary>
    /// Draws one grid cell: a full-cell button, then the icon, title and first-plan price inside a
    /// 5-pixel inset. A click selects the item's StoreItem for preview and calls onOpen when one is
    /// given. Price and ownership marks are drawn only when GetStoreItem returns non-null.
    /// </summary>
    public void DrawStoreItem(Rect rect, StoreItemPrototype Item, Action onOpen)
    {
        StoreItem item = Item.GetStoreItem();

        // Inset coordinates are rounded to whole pixels.
        float x = Mathf.Round(rect.x + 5);
        float y = Mathf.Round(rect.y + 5);
        float width = Mathf.Round(rect.width - 10);
        float height = Mathf.Round(rect.height - 10);

        // Drawn first so that the icon and labels render on top of it.
        if (GUI.Button(rect, "", FGUIStyles.WindowButton))
        {
            Section = StoreSection.ItemPreview;
            SelectedItem = item;

            onOpen?.Invoke();
        }

        GUILayout.BeginArea(new Rect(x, y, width, height));

        FGUI.Draw(new Rect(0, 0, width, width), Item.Icon, 8);

        GUI.Label(new Rect(0, width, width, 60), Item.Title, FGUIStyles.LabelSmall);

        if (item != null)
        {
            if(item.Plans != null)
            {
                if(item.Plans.Length > 0)
                {
                    StoreItemPlan plan = item.Plans[0];

                    // Shows only the first plan, and only when it has a positive coin or emerald
                    // price.
                    if(plan.Coins > 0 || plan.Emeralds > 0)
                    {
                        Texture pcurrency = plan.Coins != 0 ? UIResources.Coin : UIResources.Emerald;
                        int pprice = plan.Coins != 0 ? plan.Coins : plan.Emeralds;
                        int discounted = Bank.CalcPrice(pprice, plan.Discount);

                        FGUI.Draw(new Rect(0, height - 20, 20, 20), pcurrency);
                        FGUI.Label(new Rect(25, height - 20, 100, 20), discounted.ToString(), FGUIStyles.LabelSmall);

                        Vector2 pricesize = FGUI.CalcSize(FGUIStyles.LabelSmall, discounted.ToString());

                        if (pprice != discounted)
                        {
                            string nonDiscounted = pprice.ToString();

                            Vector2 sizebefore = FGUI.CalcSize(FGUIStyles.LabelSmall, nonDiscounted);

                            // Same strikethrough as in the preview, but with a fixed 100x20 label
                            // rect; the line width still follows the measured text.
                            Rect pricebeforer = new Rect(30 + pricesize.x, height - 20, 100, 20);

                            Color col = FGUIColors.Red;

                            FGUI.Label(pricebeforer, pprice.ToString(), FGUIStyles.LabelSmall, col);
                            FGUI.DrawColor(new Rect(pricebeforer.x, pricebeforer.y + pricebeforer.height / 2, sizebefore.x, 1), col);
                        }

                    }
                }
            }

            // Owned items show a marker whose tooltip gives the time left; the others show a small
            // add button.
            if (Item.IsPurchased())
            {
                UI.Draw(new Rect(width - 20, height - 20, 20, 20), UIResources.On);

                StoreItemOwnership ownership = Item.GetOwnership();

                if(ownership != null)
                {
                    UI.Tooltip(new Rect(width - 20, height - 20, 20, 20), GetExpirationTimer(ownership), TooltipSide.Left, 6);
                }
            }
            else
            {
                FGUI.Button(new Rect(width - 20, height - 20, 20, 20), "", ButtonStyle.Homepage);
                FGUI.Draw(new Rect(width - 15, height - 15, 10, 10), UIResources.Add);
            }
        }

        GUILayout.EndArea();
    }

    /// <summary>
    /// Draws one purchases row: a full-row button that opens the preview, a square icon inset 5
    /// pixels, the title after it and the time left in the last 210 pixels. When no prototype has
    /// the ownership's ID, only the empty group is drawn.
    /// </summary>
    public void DrawItemOwnership(Rect rect, StoreItemOwnership ownership)
    {
        StoreItemPrototype item = null;
        foreach (StoreItemPrototype p in Prototypes.StoreItems)
        {
            if (p.ID == ownership.ID)
            {
                item = p;
            }
        }

        GUI.BeginGroup(rect);

        if (item != null)
        {
            if (GUI.Button(new Rect(0,0,rect.width,rect.height), "", FGUIStyles.WindowButton))
            {
                Section = StoreSection.ItemPreview;
                SelectedItem = item.GetStoreItem();
            }

            float width = rect.width;
            float height = rect.height;

            FGUI.Draw(new Rect(5, 5, height - 10, height - 10), item.Icon, 8);
            FGUI.Label(new Rect(height + 5, 0, 300, height), item.Title, FGUIStyles.LabelMiddleLeft);

            FGUI.Label(new Rect(width - 210, 0, 200, height), GetExpirationTimer(ownership), FGUIStyles.LabelMiddleRight, FGUIColors.Red);
        }

        GUI.EndGroup();
    }

    /// <summary>
    /// Expiration 0 means permanent and returns a fixed label. Otherwise the remaining seconds are
    /// read as a Unix time, so that UTC date's hour, minute and second give the remainder within a
    /// day. For example, 3725 gives 01:02:05, and 90061 gives 1 day and 01:01:01.
    /// </summary>
    public static string GetExpirationTimer(StoreItemOwnership item)
    {
        if(item.Expiration != 0)
        {
            int timeleft = item.Expiration - Global.ServerConfig.ServerTime;

            DateTimeOffset date = DateTimeOffset.FromUnixTimeSeconds(timeleft);

            string sec = date.Second.ToString().PadLeft(2, '0');
            string min = date.Minute.ToString().PadLeft(2, '0');
            string hr = date.Hour.ToString().PadLeft(2, '0');

            if (timeleft < 86400)
            {
                return $"{hr}:{min}:{sec}";
            }
            else
            {
                // timeleft / 86400 is already integer division, so Floor leaves it unchanged.
                int days = (int)Math.Floor((float)(timeleft / 86400));
                return $"{days} дн, {hr}:{min}:{sec}";
            }
        }
        else
        {
            return "Навечно";
        }
    }

    /// <summary>
    /// True for a null or empty ID, for any ID found in Global.PurchasedItems, and for every ID
    /// when isPremium() holds.
    /// </summary>
    public static bool IsPurchased(string ItemID)
    {
        bool purchased = false;
        foreach (StoreItemOwnership ownership in Global.PurchasedItems)
        {
            if(ownership.ID == ItemID)
            {
                purchased = true;
            }
        }

        return string.IsNullOrEmpty(ItemID) || purchased || VKSubscriptions.isPremium();
    }

    /// <summary>
    /// Collects textures in this order: the main texture of each matching block, then the icons of
    /// matching objects and weapons. Returns an empty array when nothing matches.
    /// </summary>
    public static Texture[] FindItems(string storeItem)
    {
        List<Texture> textures = new List<Texture>();

        foreach (BlockPrototype block in Prototypes.Blocks)
        {
            if(block.StoreItem == storeItem)
            {
                textures.Add(block.MainTexture);
            }
        }

        foreach (ObjectPrototype obj in Prototypes.Objects)
        {
            if (obj.StoreItem == storeItem)
            {
                textures.Add(obj.Icon);
            }
        }

        foreach (WeaponPrototype weapon in Prototypes.Weapons)
        {
            if (weapon.StoreItem == storeItem)
            {
                textures.Add(weapon.Icon);
            }
        }

        return textures.ToArray();
    }
}

public class StoreProfile : WindowControlRenderer<MenuItem>
{
    /// <summary>
    /// Fixes the entry's height at 55 pixels and draws coins at the left and emeralds from the
    /// middle, with a bottom border. Returns the adjusted rect so the menu can lay out below it.
    /// </summary>
    public override Rect Draw(MenuItem source)
    {
        this.mainRect.Set(this.mainRect.x, this.mainRect.y, this.mainRect.width, 55);
        GUI.BeginGroup(this.mainRect);

        GUI.Label(new Rect(5, 5, 100, 30), "Ваш баланс:");

        Rect coinRect = new Rect(5, 30, 20, 20);

        UI.Tooltip(coinRect, "Монеты", TooltipSide.Bottom, 16);

        FGUI.Draw(coinRect, UIResources.Coin);
        GUI.Label(new Rect(30, 30, 100, 30), Global.User.Coins.ToString(), FGUIStyles.LabelSmall);

        Rect emeraldRect = new Rect(mainRect.width / 2 + 5, 30, 20, 20);

        UI.Tooltip(emeraldRect, "Изумруды", TooltipSide.Bottom, 16);

        FGUI.Draw(emeraldRect, UIResources.Emerald);
        GUI.Label(new Rect(mainRect.width / 2 + 30, 30, 100, 30), Global.User.Emeralds.ToString(), FGUIStyles.LabelSmall);

        FGUI.DrawColor(new Rect(0, mainRect.height - 1, mainRect.width, 1), window.Renderer.style.BorderColor);

        GUI.EndGroup();

        return mainRect;
    }
}
