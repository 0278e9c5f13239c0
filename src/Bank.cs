/*
 * Draws the bank window with two sections: buying currency for VK votes and exchanging emeralds
 * for coins. A purchase stores the bought amounts in the static CoinsToSet and EmeraldsToSet and
 * asks the hosting page to show its order box; UpdateMoney adds those pending amounts to the
 * user's balance and clears them. isLowBalance compares the balance with the cheapest store
 * prices.
 */
using UnityEngine;
using System;
using Forge;

public class Bank
{
	private readonly StoreProfile storeProfileRenderer = new StoreProfile();
	Window MainWindow = new Window("Банк", 400, 350);
	public BankSection Section { get; set; }

	/// <summary>
	/// Pending amounts from the last Buy click, waiting for UpdateMoney; a new click overwrites
	/// them rather than adding to them.
	/// </summary>
	public static int CoinsToSet = 0;
	public static int EmeraldsToSet = 0;

	public static void UpdateMoney()
	{
		// Adds the pending amounts and then zeroes them, so a second call adds nothing.
		Global.User.Coins += CoinsToSet;
		Global.User.Emeralds += EmeraldsToSet;
		CoinsToSet = 0;
		EmeraldsToSet = 0;
	}

	public static int CalcPrice(int price, float discount)
	{
		return Money.CalcPrice(price, discount);
	}

	public static bool isLowBalance()
	{
		// Before the game is ready the store data is not consulted and false is returned.
		if (!Global.isGameReady)
		{
			return false;
		}
		// Starting at int.MaxValue lets any non-zero price replace it; if no plan has a non-zero
		// coin price, minCoins stays there and the coin half of the test holds for any smaller
		// balance.
		int minCoins = int.MaxValue;
		int minEmeralds = int.MaxValue;
		foreach (StoreItem item in Global.StoreItems)
		{
			// Only the first plan of each item counts, and zero prices are skipped as not priced
			// in that currency.
			if (item.Plans.Length > 0)
			{
				StoreItemPlan plan = item.Plans[0];
				int coins = CalcPrice(plan.Coins, plan.Discount);
				int emeralds = CalcPrice(plan.Emeralds, plan.Discount);
				if (coins != 0 && coins < minCoins)
				{
					minCoins = coins;
				}
				if (emeralds != 0 && emeralds < minEmeralds)
				{
					minEmeralds = emeralds;
				}
			}
		}

		// Low only when neither currency reaches its cheapest price; e.g. cheapest 100 coins and 5
		// emeralds with a balance of 50 coins and 3 emeralds gives true, while 120 coins gives
		// false.
		return (Global.User.Coins < minCoins) && (Global.User.Emeralds < minEmeralds);
	}
	
	public void Draw(Action onClose, Action onStore, Action onPremium)
	{
		MainWindow.Draw((Window win) =>
		{
			// The side menu is rebuilt on every draw; in the section items the lambda returning a
			// bool reports whether that section is current.
			win.SideMenuItems = new MenuItem[]
			{
					new MenuItem("", () => {}) { CustomRenderer = this.storeProfileRenderer },
                    new MenuItem("Пополнение", () => { 
					    Section = BankSection.Main; 
				    }, () => {
					    return Section == BankSection.Main;
				    }),	
				    new MenuItem("Обмен валюты", () => { 
					    Section = BankSection.Change; 
				    }, () => {
					    return Section == BankSection.Change;
				    }),
                    new MenuItem("Магазин", onStore)
            };

			win.OnClose = onClose;
			float width = win.Width;
			float height = 40;

			// Просмотр
			if (Section == BankSection.Main)
			{
				for (int i = 0; i < Global.BankItems.Count; i++)
				{
					BankItem item = Global.BankItems[i];
					int discountedPrice = CalcPrice(item.Price, item.Discount);
					// Rows are 40 units apart starting at y = 10: row 0 at 10, row 2 at 90.
					float rectY = 10 + height * i;
					
					// VK
					UI.Tooltip(win.Rect(0, rectY, 35, 35), "Валюта ВКонтакте", TooltipSide.Top, 6);
					FGUI.Draw(win.Rect(0, rectY, 35, 35), UIResources.VKLogo.Get());
					GUI.Label(win.Rect(40 + 5, rectY + 5, 80, 20), item.Price + " " + TextUtils.WordByNumber(item.Price, "голос", "голоса", "голосов"));
					// When discounted, a dark line strikes through the original price and the
					// discounted one is drawn in red just above it.
					if (item.Price != discountedPrice)
					{
						FGUI.Draw(win.Rect(40 + 5, rectY + 16, 55, 2), UIResources.Dark);
						FGUI.Label(win.Rect(40 + 20, rectY - 10, 80, 20), discountedPrice + " " + TextUtils.WordByNumber(discountedPrice, "голос", "голоса", "голосов"), FGUIColors.Red);
					}

					// Arrow
					FGUI.Draw(win.Rect(115, rectY + 5 + 11, 25, 3), UIResources.Dark);
					UI.Draw(win.Rect(120, rectY + 5, 25, 25), UIResources.RightDark);

					// Monet/Emerald
					if (item.Emeralds != 0)
					{
						// An item with emeralds shows its emerald amount; otherwise its coin
						// amount is shown.
						UI.Tooltip(win.Rect(145, rectY, 35, 35), "Изумруды", TooltipSide.Top, 6);
						FGUI.Draw(win.Rect(145, rectY, 35, 35), UIResources.Emerald.Get());
						FGUI.Label(win.Rect(190, rectY + 5, 60, 20), item.Emeralds.ToString());
					}
					else 
					{
						UI.Tooltip(win.Rect(145, rectY, 35, 35), "Монеты", TooltipSide.Top, 6);
						FGUI.Draw(win.Rect(145, rectY, 35, 35), UIResources.Coin.Get());
						FGUI.Label(win.Rect(190, rectY + 5, 60, 20), item.Coins.ToString());
					}

					if (FGUI.Button(win.Rect(width - 90, rectY, 90, 35), "Купить", FGUIStyles.ButtonRedFill))
					{
						// The amounts are stored before calling out to the page so UpdateMoney has
						// them to apply.
						CoinsToSet = item.Coins;
						EmeraldsToSet = item.Emeralds;
						ExternalShowOrderBox(item.ID);
					}
				}
			}
			// Обмен
			if (Section == BankSection.Change)
			{
				int[] withdraws = { 1, 2, 5, 10, 50 };
				for (int i = 0; i < withdraws.Length; i++)
				{
					// Each row converts a fixed emerald count into coins at the server ratio; with
					// a ratio of 100, the 5-emerald row shows 500 coins.
					int toConvert = withdraws[i] * Global.ServerConfig.CoinEmeraldRatio;
					float rectY = 10 + height * i;
					
					UI.Tooltip(win.Rect(0, rectY, 35, 35), "Изумруды", TooltipSide.Top, 6);
					UI.Draw(win.Rect(0, rectY, 35, 35), UIResources.Emerald);
					GUI.Label(win.Rect(40 + 5, rectY + 5, 60, 20), withdraws[i].ToString());

					// Arrow
					FGUI.Draw(win.Rect(95, rectY + 5 + 11, 25, 3), UIResources.Dark);
					UI.Draw(win.Rect(100, rectY + 5, 25, 25), UIResources.RightDark);

					// Monet/Emerald
					UI.Tooltip(win.Rect(135, rectY, 35, 35), "Монеты", TooltipSide.Top, 6);
					UI.Draw(win.Rect(135, rectY, 35, 35), UIResources.Coin);
					GUI.Label(win.Rect(170 + 10, rectY + 5, 60, 20), toConvert.ToString());

					if (FGUI.Button(win.Rect(width - 90, rectY, 90, 35), "Обменять", FGUIStyles.ButtonRedFill))
					{
						// Only the emerald count is sent; the coin amount on screen is computed
						// locally.
						APIMethods.ConvertMoney(withdraws[i]);
					}
				}
			}
		});
	}

	public static void ExternalShowOrderBox(string ID)
	{
		// Calls the hosting page's JavaScript function showOrderBox with the item ID.
		Application.ExternalCall("showOrderBox", ID);
	}
}
