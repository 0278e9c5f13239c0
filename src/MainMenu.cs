/*
 * Draws the main menu's top bar and bottom tab bar with immediate-mode GUI calls, reading the
 * current user's data from Global and sending every navigation, dialog and alert through the
 * injected MenuIO. The top bar holds the avatar, build version, a clickable nickname that fetches
 * the profile, account buttons, currency counts and a bank button. The bottom bar is a row of tabs
 * drawn by DrawMenuButton, which underlines the tab whose state matches MenuIO.Router.State.
 */
using Forge;
using System;
using UnityEngine;

public class MainMenu
{
	/// <summary>
	/// Set once by the constructor and used for every navigation, dialog and alert this menu
	/// triggers.
	/// </summary>
	MenuIO MenuIO;

	public MainMenu(MenuIO MenuIO)
	{
		this.MenuIO = MenuIO;
	}

	/// <summary>
	/// Each button is drawn and its click checked in the same call, so this must run on every GUI
	/// pass for the menu to show and respond.
	/// </summary>
	public void Draw()
	{
		var backgroundColor = FGUIColors.Parse("#444");
		var backgroundBottomColor = FGUIColors.Parse("#222");
		var tooltipMargin = 16;
		// When both names are empty this yields a single space, which the Trim check below treats
		// as empty, so no avatar tooltip is shown.
		var fullName = string.Format("{0} {1}", Global.User.FirstName, Global.User.LastName);

		FGUI.DrawColor(new Rect(0f, 0f, Screen.width, 40f), backgroundColor);

		FGUI.Label(new Rect(5f, 45f, 200f, 100f), "v " + Global.BuildSettings.VersionFull, FGUIStyles.LabelSmall, Color.white);

		GUI.DrawTexture(new Rect(0f, 0f, 40f, 40f), Global.AvatarImage);
		if (fullName.Trim().Length > 0)
		{
			UI.Tooltip(new Rect(0f, 0f, 40f, 40f), fullName, TooltipSide.Bottom, 6);
		}

		// The nickname's measured width places the buttons after it: rename at x = 55 + w,
		// password at 55 + w + 33 and logout at 55 + w + 66. For w = 80 that gives 135, 168 and
		// 201, each 30 wide with 3-pixel gaps.
		var nicknameSize = NicknameUI.DrawNickname(new Rect(50f, 0f, 100f, 40f), Global.User.Card, Color.white, Color.black, FGUIStyles.LabelMiddleCenter);
		UI.Tooltip(new Rect(50f, 10f, nicknameSize.x + 2, nicknameSize.y), "Просмотр статистики", TooltipSide.Bottom, tooltipMargin);
		if (UI.Click(new Rect(50f, 10f, nicknameSize.x + 2, 30f)))
		{
			// The profile request completes through these callbacks: success opens a UserView for
			// the returned user, and failure shows an alert with the error text.
			Action<UserExtraEntity> success = (user_) =>
			{
				this.MenuIO.Nav(new UserView(user_, MenuIO));
			};
			Action<string> fail = (error) =>
			{
				MenuIO.Alert("Ошибка получения профиля", error, AlertButtons.OK, null, null, null);
			};
			APIMethods.GetUser(Secure.ID, success, fail);
		}

		Rect renameButtonRect = new Rect(55f + nicknameSize.x, 5f, 30f, 30f);
		if (GUI.Button(renameButtonRect, UIResources.Edit, "SlimImageButton"))
		{
			this.MenuIO.ShowRenameDialog(Global.User.Card);
		}
		UI.Tooltip(renameButtonRect, "Сменить ник", TooltipSide.Bottom, tooltipMargin);

		Rect passwordButtonRect = new Rect(55f + nicknameSize.x + 33f, 5f, 30f, 30f);
		Rect logoutButtonRect = new Rect(55f + nicknameSize.x + 66f, 5f, 30f, 30f);

		// Both rects are computed regardless, but the password and logout buttons appear only when
		// this check passes.
		if (Secure.IsStandaloneAuthorizationAllowed())
		{
			if (GUI.Button(passwordButtonRect, UIResources.Lock, "SlimImageButton"))
			{
				this.MenuIO.ShowPasswordDialog();
			}
			UI.Tooltip(passwordButtonRect, "Сменить пароль", TooltipSide.Bottom, tooltipMargin);

			if (GUI.Button(logoutButtonRect, UIResources.Close, "SlimImageButton"))
			{
				// The session is cleared and the game marked not ready before the launcher scene
				// loads.
				Secure.Logout();
				Global.isGameReady = false;
				Helpers.LoadScene(App.LauncherScene);
			}
			UI.Tooltip(logoutButtonRect, "Выйти из аккаунта", TooltipSide.Bottom, tooltipMargin);
		}

		// Right-side items are offset from Screen.width so they follow the window edge. The bank
		// button starts at width − 94 and is 90 wide, leaving a 4-pixel margin.
		var coinsRect = new Rect(Screen.width - 260f, 5f, 30f, 30f);
		UI.Tooltip(coinsRect, "Монеты", TooltipSide.Bottom, tooltipMargin);
		UI.Draw(coinsRect, UIResources.Coin);
		FGUI.Label(new Rect(Screen.width - 225f, 10f, 200f, 30f), Global.User.Coins.ToString(), Color.white);

		var emeraldsRect = new Rect(Screen.width - 180f, 5f, 30f, 30f);
		UI.Tooltip(emeraldsRect, "Изумруды", TooltipSide.Bottom, tooltipMargin);
		UI.Draw(emeraldsRect, UIResources.Emerald);
		FGUI.Label(new Rect(Screen.width - 145f, 10f, 200f, 30f), Global.User.Emeralds.ToString(), Color.white);

		var bankButtonRect = new Rect(Screen.width - 94f, 3f, 90f, 34f);
		if (FGUI.Button(bankButtonRect, "Банк", FGUIStyles.ButtonGreenFill))
		{
			this.MenuIO.Nav(MenuState.Bank);
		}

		FGUI.DrawColor(new Rect(0f, Screen.height - 50f, Screen.width, 50f), backgroundBottomColor);
		// Each tab receives whether the router is already in its state, so the current tab stays
		// underlined without being hovered.
		if (DrawMenuButton(new Rect(0f, Screen.height - 50f, 120f, 50f), UIResources.Play, "Играть", this.MenuIO.Router.State == MenuState.Maps))
		{
			this.MenuIO.Nav(MenuState.Maps);
			this.MenuIO.Maps.Nav(MapsState.Main);
		}
		if (DrawMenuButton(new Rect(120f, Screen.height - 50f, 120f, 50f), UIResources.Store, "Магазин", this.MenuIO.Router.State == MenuState.Store))
		{
			this.MenuIO.Nav(MenuState.Store);
		}
		if (DrawMenuButton(new Rect(240f, Screen.height - 50f, 120f, 50f), UIResources.Top, "Топ карт", this.MenuIO.Router.State == MenuState.Top))
		{
			// The maps top request starts before switching state.
			this.MenuIO.Maps.GetMapsTop();
			this.MenuIO.Nav(MenuState.Top);
			this.MenuIO.Maps.Nav(MapsState.Top);
		}
		if (DrawMenuButton(new Rect(360f, Screen.height - 50f, 140f, 50f), UIResources.Users, "Топ игроков", this.MenuIO.Router.State == MenuState.UsersTop))
		{
			this.MenuIO.UsersTop.LoadProfiles();
			this.MenuIO.Nav(MenuState.UsersTop);
		}
		if (DrawMenuButton(new Rect(Screen.width - 330f, Screen.height - 50f, 50f, 50f), UIResources.Bug, "", this.MenuIO.Router.State == MenuState.Bug))
		{
			this.MenuIO.Nav(MenuState.Bug);
		}
		if (DrawMenuButton(new Rect(Screen.width - 280f, Screen.height - 50f, 100f, 50f), UIResources.Info, "Инфо", this.MenuIO.Router.State == MenuState.Info))
		{
			this.MenuIO.Nav(MenuState.Info);
		}
		if (DrawMenuButton(new Rect(Screen.width - 180f, Screen.height - 50f, 130f, 50f), UIResources.Settings, "Настройки", this.MenuIO.Router.State == MenuState.Settings))
		{
			this.MenuIO.Nav(MenuState.Settings);
		}
		// Passing false means this button is underlined only while hovered.
		if (DrawMenuButton(new Rect(Screen.width - 50f, Screen.height - 50f, 50f, 50f), UIResources.Fullscreen, "Во весь экран", false))
		{
			Helpers.ToggleFullscreen();
		}
	}

	bool DrawMenuButton(Rect rect, Texture face, string tip, bool active)
	{
		// The underline is a 3-pixel strip along the bottom edge, drawn before the button so the
		// button sits on top.
		if (UI.Hover(rect) || active)
		{
			int width = 3;
			UI.Draw(new Rect(rect.x, rect.y + rect.height - width, rect.width, width), UIResources.White);
		}

		bool pressed = GUI.Button(rect, "", "MainMenuButton");

		// For a 50-high button, spacing is 12.5, so the icon is 25×25 at (12.5, 12.5). The label
		// starts at x = 50 and takes the remaining width.
		float spacing = rect.height / 4f;

		GUI.BeginGroup(rect);
		FGUI.Draw(new Rect(spacing, spacing, spacing * 2, spacing * 2), face);
		FGUI.Label(new Rect(rect.height, 0, rect.width - rect.height, rect.height), tip, FGUIStyles.LabelMiddleLeft, Color.white);
		GUI.EndGroup();

		return pressed;
	}
}
