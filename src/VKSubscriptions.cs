/*
 * Draws the premium subscription window: a banner above one column per configured subscription
 * item. Each column shows the period, the price and a discounted price when one applies, plus a
 * subscribe or a purchased-with-cancel control. Subscribing and cancelling go through a
 * browser-side function. SubscriptionToApply remembers the item last chosen so ApplySubscription
 * can later add it to the active set.
 */
using Forge;
using System;
using UnityEngine;

public class VKSubscriptions {
    private Window MainWindow = new Window((win) => {
        win.Title = "Премиум-подписка";
        win.Width = 600;
        win.Height = 350;
    });

    /// <summary>
    /// The ID chosen by the last subscribe click, kept statically so ApplySubscription can read it
    /// after the external flow returns.
    /// </summary>
    public static string SubscriptionToApply = "";

    public void Draw(Action Close) {
        MainWindow.Draw((win) => {
            // OnClose is reassigned on every pass, so it always uses the latest Close delegate.
            win.OnClose = Close;

            FGUI.Draw(new Rect(0, 0, win.Width + 2 * win.Padding, 200), UIResources.PremiumBanner);

            for (int i = 0; i < Global.SubscriptionItems.Count; i++) {
                // The width is split evenly among the items. With width 600 and 3 items, each
                // column is 200 wide, and dividers sit at 200 and 400 only, never after the last
                // column.
                float ItemWidth = win.Width / Global.SubscriptionItems.Count;

                DrawItem(win.Rect(ItemWidth * i, 200, ItemWidth, 150), Global.SubscriptionItems[i]);

                if (i < Global.SubscriptionItems.Count - 1) {
                    UI.Divider(win.Rect(ItemWidth * i + ItemWidth, 210, 1, 130));
                }
            }
        });
    }

    public void DrawItem(Rect rect, SubscriptionItem Item) {
        GUI.Label(new Rect(rect.x, rect.y, rect.width, 40), Item.Period.ToString(), "CenteredBigText");
        GUI.Label(new Rect(rect.x, rect.y + 35, rect.width, 20), "Дней", "CenteredText");

        UI.Draw(new Rect(rect.x + rect.width / 2 - 27, rect.y + 70, 25, 25), UIResources.VKLogo);

        float FinalPrice = Money.CalcPrice(Item.Price, Item.Discount);

        // The listed price is the item's price times the server's conversion ratio.
        GUI.Label(new Rect(rect.x + rect.width / 2 + 2, rect.y + 70, 60, 25), (Item.Price * Global.ServerConfig.VoteRubleRatio) + " руб", "MiddleLeftText");
        
        // When a discount changes the price, a line is drawn over the original and the discounted
        // figure is shown in red beside it.
        if (FinalPrice != Item.Price) {
            UI.Draw(new Rect(rect.x + rect.width / 2, rect.y + 82, 40, 2), UIResources.Dark);
            FGUI.Label(new Rect(rect.x + rect.width / 2 + 20, rect.y + 60, 60, 25), (FinalPrice * Global.ServerConfig.VoteRubleRatio) + " руб", FGUIColors.Red);
        }

        Rect buttonRect = new Rect(rect.x + rect.width / 2 - 50, rect.y + rect.height - 45, 100, 40);
        Rect cancelButtonRect = new Rect(rect.x + rect.width / 2 + 55, rect.y + rect.height - 40, 30, 30);

        if (!isActiveSubscription(Item.ID)) {
            // The pending ID is recorded before the external box opens, so a later
            // ApplySubscription can add it.
            if (FGUI.Button(buttonRect, "Оформить", ButtonStyle.Sky)) {
                SubscriptionToApply = Item.ID;
                ExternalShowSubscriptionsBox(Item.ID, SubscriptionAction.Create);

            }
        } else {
            FGUI.Button(buttonRect, "Куплено", ButtonStyle.Green);

            if (UI.Button(cancelButtonRect, UIResources.CloseDark, "SlimButton")) {
                ExternalShowSubscriptionsBox(Item.ID, SubscriptionAction.Cancel);
            }

            UI.Tooltip(cancelButtonRect, "Отменить подписку", TooltipSide.Bottom);
        }
    }

    public static void ApplySubscription() {
        // The pending ID is added only if it is non-empty and not already active, so repeated
        // calls cause no duplicates.
        if (!isActiveSubscription(SubscriptionToApply) && SubscriptionToApply != "") {
            Global.ActiveSubscriptions.Add(SubscriptionToApply);
        }
    }

    public enum SubscriptionAction { Create, Resume, Cancel };

    public static void ExternalShowSubscriptionsBox(string ID, SubscriptionAction action) {
        // Calls the page's JavaScript function with the lowercased action name and the item ID.
        Application.ExternalCall("showSubscriptionBox", action.ToString().ToLower(), ID);
    }

    public static bool isActiveSubscription(string ID) {
        return Global.ActiveSubscriptions.Contains(ID);
    }

    public static bool isPremium() {
        // Any active subscription counts as premium.
        return Global.ActiveSubscriptions.Count > 0;
    }
}
