/*
 * Shows a rotating advert for one store item, drawn through Store.DrawStoreItem, with a bar for
 * the time until the next pick. For non-premium players it adds a premium button, but only when
 * Secure.IsVK() or Application.isEditor is true. PopItem runs at the start of each Draw and picks
 * a random unowned prototype once RefreshTimer exceeds RefreshLimit.
 */
using Forge;
using System;
using System.Collections.Generic;
using UnityEngine;

public class StoreAd
{
    public StoreItemPrototype CurrentItem;
    public const float RefreshLimit = 10;
    /// <summary>
    /// Starts equal to the limit, and the check is strictly greater. So the first Draw shows
    /// nothing, and the call after the first repaint picks an item.
    /// </summary>
    public float RefreshTimer = 10;

    public void Draw(Rect rect, Store Store, Action onOpen, Action onOrderFail, Action onPremium)
    {
        // This runs once per GUI call; the timer advances by deltaTime only in the repaint event,
        // so once per frame.
        PopItem();

        try
        {
            if (CurrentItem != null)
            {
                FGUI.Box(rect, true);

                // The advert leaves the bottom 10 pixels of rect for the progress bar.
                Store.DrawStoreItem(new Rect(rect.x, rect.y, rect.width, rect.height - 10), CurrentItem, onOpen);
                // The orange bar's width follows the elapsed share of the refresh interval.
                FGUI.DrawColor(new Rect(rect.x + 5, rect.y + rect.height - 10, (rect.width - 10) * (RefreshTimer / RefreshLimit), 5), FGUIColors.Orange, 5);

                if (!VKSubscriptions.isPremium())
                {
                    if (Secure.IsVK() || Application.isEditor)
                    {
                        FGUI.Box(new Rect(rect.x, rect.y + rect.height + 5, rect.width, 50), true);
                        UI.RedButtons();
                        if (GUI.Button(new Rect(rect.x + 5, rect.y + rect.height + 10, rect.width - 10, 40), "Премиум"))
                        {
                            onPremium();
                        }
                        UI.DefaultButtons();
                    }
                }
            }
        }
        catch { }
    }

    private void PopItem()
    {
        if (RefreshTimer > RefreshLimit)
        {
            List<StoreItemPrototype> products = new List<StoreItemPrototype>();

            foreach (StoreItemPrototype product in Prototypes.StoreItems)
            {
                if (!product.IsPurchased())
                {
                    products.Add(product);
                }
            }

            if (products.Count > 0)
            {
                // The int overload of Random.Range excludes its upper bound, so any index in the
                // list can be chosen.
                CurrentItem = products[UnityEngine.Random.Range(0, products.Count)];
            }
            else
            {
                // When every item is owned, no advert is shown.
                CurrentItem = null;
            }

            // Resetting to zero empties the bar and starts the next interval.
            RefreshTimer = 0;
        }

        if (Event.current.type == EventType.Repaint)
        {
            RefreshTimer += Time.deltaTime;
        }
    }
}
