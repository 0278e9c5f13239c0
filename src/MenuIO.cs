/*
 * Runs the main menu scene. Start creates the menu panels and sets Router to Main. Each OnGUI
 * draws either the panel for Router.State or an open entity view, then the shared main menu,
 * popups and tooltips. Panels get callbacks that call Nav, so navigation happens inside draw
 * calls. Every frame it also restores time and the cursor, runs the shared Helpers update, starts
 * a requested offline map once the game is ready and pushes the state number to FGUI.
 */
using System;
using Forge;
using UnityEngine;

public class MenuIO : MonoNavigator<MenuState>
{
    /// <summary>
    /// Set once the invalid-nickname warning has been raised, so it is not raised again on every
    /// GUI pass.
    /// </summary>
    public bool InvalidNicknameShown = false;

    public string Password = "";
    public string PasswordConfirm = "";

    public Maps Maps;
    public SocialTop UsersTop;
    public Settings Settings;
    public Store Store;
    public StoreAd StoreAd;
    public Bank Bank;
    public VKSubscriptions VKSubscriptions;
    public Updater Updater;
    public Info Info;
    public ChangeNicknameDialog ChangeNicknameDialog;
    public BugReport BugReport;
    public SaleDay SaleDay;
    public MainMenu MainMenu;

    /// <summary>
    /// Alert component added to this GameObject in Start. Alert does nothing while it is null.
    /// </summary>
    private AlertHost AlertHost;

    void Start()
    {
        Maps = new Maps(this);
        UsersTop = new SocialTop(this);
        Settings = new Settings();
        Store = new Store(this);
        StoreAd = new StoreAd();
        Bank = new Bank();
        VKSubscriptions = new VKSubscriptions();
        Updater = new Updater(this);
        Info = new Info();
        ChangeNicknameDialog = new ChangeNicknameDialog(this);
        BugReport = new BugReport(this);
        SaleDay = new SaleDay();
        MainMenu = new MainMenu(this);
        // The host is added before Core.Start and the first Nav, so alerts raised from this point
        // on have somewhere to go.
        AlertHost = AddAlertHost();
        Core.Start();
        Nav(MenuState.Main);
    }

    void Update()
    {
        Helpers.NormalTime();
        Helpers.SwitchCursor(true);
        Helpers.Update();
        if (Global.isGameReady) {
            // A nonzero map id is launched offline and then reset to 0, so it starts only once.
            if (Global.RequestedMapID != 0) {
                global::Maps.PlayOffline(Global.RequestedMapID);
                Global.RequestedMapID = 0;
            }
        }
        FGUI.PushState((int)Router.State);
    }

    public void ShowRenameDialog(CardEntity card)
    {
        // Fills the dialog with the card's current nickname and colour before switching to it.
        ChangeNicknameDialog.newNickname = card.nickname;
        ChangeNicknameDialog.newColor = card.color;
        Nav(MenuState.RenameDialog);
    }

    public void ShowPasswordDialog()
    {
        // Clears both fields so input from an earlier visit does not reappear.
        Password = "";
        PasswordConfirm = "";
        Nav(MenuState.ChangePasswordDialog);
    }

    public void OnGUI()
    {
        // Does nothing until the game is ready. When the updater widget returns true, the sale and
        // nickname popups are skipped for that pass.
        void DrawPopupWindows()
        {
            if (!Global.isGameReady) {
                return;
            }
            
            if (Updater.DrawWidget(() => Nav(MenuState.Update), () => Nav(MenuState.Main))) {
                return;
            }
            // The sale popup takes priority over the nickname warning. The warning's OK action
            // opens the rename dialog for the user's own card.
            if (Global.ServerConfig.isSaleDay) {
                SaleDay.Draw(() => Nav(MenuState.Store));
            } else if (Global.User.isValidNickname == false && this.InvalidNicknameShown == false) {
                this.Alert(
                    "Предупреждение",
                    "Ваш ник имеет невереный формат, что может сказаться на корректности его отображения",
                    AlertButtons.OK,
                    () => ShowRenameDialog(Global.User.Card)
                );
                this.InvalidNicknameShown = true;
            }
        }

        GUI.skin = UIResources.CommonSkin;
        var state = Router.State;
        // An open entity view replaces the state panel. Its close action passes a null cast to
        // IEntityView, so the entity overload of Nav is chosen.
        if (!Router.HasEntityView)
        {
            if (state == MenuState.Main) {
                // A missing user and an unclaimed bonus both fall through to the popups.
                if (Global.User?.Bonus ?? false) {
                    float width = 350f;
                    float size = 0f;
                    UI.BeginWindow(width, 180, "Ежедневный бонус", () => Global.User.Bonus = false);
                    string text = "Вы получили бонус: {0} {1}!";
                    // The template has one pair of placeholders, so the first non-zero currency
                    // fills it; if both are non-zero the coins leave a second pair for the
                    // emeralds.
                    if (Global.User.BonusObject.Coins != 0) {
                        text = string.Format(
                            text, 
                            Global.User.BonusObject.Coins,
                            TextUtils.WordByNumber(
                                Global.User.BonusObject.Coins,
                                "монета",
                                "монеты",
                                "монет"
                            ) + (Global.User.BonusObject.Emeralds != 0 ? " и {0} {1}" : "")
                        );
                    }
                    // Example: with 10 coins and 2 emeralds the text becomes "Вы получили бонус:
                    // 10 монет и 2 изумруда!". With emeralds only, this call fills the template's
                    // original placeholders.
                    if (Global.User.BonusObject.Emeralds != 0) {
                        text = string.Format(
                            text, 
                            Global.User.BonusObject.Emeralds,
                            TextUtils.WordByNumber(
                                Global.User.BonusObject.Emeralds,
                                "изумруд",
                                "изумруда",
                                "изумрудов"
                            )
                        );
                    }
                    // Each bonus cell is the window width divided by the number of bonuses, capped
                    // at 50 px. Six bonuses in 300 px get 50 px each, and ten get 30.
                    size = (UI.WindowWidth/Global.User.Bonuses.Length); 
                    if (size > 50) {
                        size = 50;
                    }
                    GUI.Label(UI.Rect(0,0, UI.WindowWidth, UI.WindowHeight-size), text, "CenteredText");
                    for (int i = 0; i < Global.User.Bonuses.Length; i++) {
                        Rect r = UI.Rect(i*size, UI.WindowHeight-size, size, size);
                        Money bonus = Global.User.Bonuses[i];
                        Texture img = Prototypes.MissingTexture;
                        int amount = 0;
                        // A bonus with both currencies shows emeralds, since they are checked
                        // second. A bonus with neither shows the missing texture and 0.
                        if (bonus.Coins > 0) {
                            img = UIResources.Coin;
                            amount = bonus.Coins;
                        }
                        if (bonus.Emeralds > 0) {
                            img = UIResources.Emerald;
                            amount = bonus.Emeralds;
                        }
                        UI.Draw(new Rect(r.x + r.width/2 - 25/2, r.y,      25, 25), img);
                        GUI.Label(new Rect(     r.x,             r.y+25, r.width,  25),  amount.ToString(), "CenteredText");
                        // The cell matching today's award gets a pulsing green underline, 1 to 4
                        // px high, driven by |sin(3t)|.
                        if ((Global.User.BonusObject.Coins == bonus.Coins) && (Global.User.BonusObject.Emeralds == bonus.Emeralds)) {
                            float percent = Mathf.Abs(Mathf.Sin(Time.realtimeSinceStartup * 3));
                            UI.Draw(new Rect(   r.x,             r.y + r.height, r.width,  1 + 3*percent), UIResources.Green);
                        }
                        // Dividers go only between cells, not after the last one.
                        if (i != Global.User.Bonuses.Length-1) {
                            UI.Divider(new Rect(r.x+r.width - 1, r.y + 5,            1,        r.height - 10));
                        }
                    }
                    UI.EndWindow();
                } else {
                    DrawPopupWindows();
                }
                // The store ad is drawn in the Main state whether or not the bonus window is open.
                StoreAd.Draw(new Rect(Screen.width - 150, 50, 140, 200), Store, () => Nav(MenuState.Store), () => Nav(MenuState.Bank), () => Nav(MenuState.Subscriptions));
            } else if (state == MenuState.Settings) {
                Settings.Draw(() => Nav(MenuState.Main));
            } else if (state == MenuState.Info) {
                Info.Draw(() => Nav(MenuState.Main));
            } else if (state == MenuState.UsersTop) {
                UsersTop.Draw(() => Nav(MenuState.Main));
            } else if (state == MenuState.Store) {
                Store.Draw(() => Nav(MenuState.Main), () => Nav(MenuState.Bank));
            } else if (state == MenuState.Bank) {
                Bank.Draw(() => Nav(MenuState.Main), () => Nav(MenuState.Store), () => Nav(MenuState.Subscriptions));
            } else if (state == MenuState.Subscriptions) {
                VKSubscriptions.Draw(() => Nav(MenuState.Bank));
            } else if (state == MenuState.RenameDialog) {
                ChangeNicknameDialog.Draw(() => Nav(MenuState.Main));
            } else if (state == MenuState.ChangePasswordDialog) {
                UI.BeginWindow(300, 230, "Смена пароля", () => Nav(MenuState.Main));
                if (Secure.IsStandaloneAuthorizationAllowed()) {
                    GUI.Label(UI.Rect(0,0,  UI.WindowWidth,30), "Новый пароль", "CenteredText");
                    Password = GUI.PasswordField(UI.Rect(0,30, UI.WindowWidth,30), Password, '•', 50, "FormTextField");
                    GUI.Label(UI.Rect(0,60, UI.WindowWidth,30), "Новый пароль ещё раз", "CenteredText");
                    PasswordConfirm = GUI.PasswordField(UI.Rect(0,90, UI.WindowWidth,30), PasswordConfirm, '•', 50, "FormTextField");
                    // Save stays disabled until both fields match. Two matching empty fields
                    // enable it, but the empty check below ignores the click. On success the
                    // callback returns to Main.
                    GUI.enabled = Password == PasswordConfirm;
                    if (GUI.Button(UI.Rect(UI.WindowWidth/4,135, UI.WindowWidth/2,40), "Сохранить")) {
                        if (Password != "") {
                            APIMethods.ChangePassword(Password, () => Nav(MenuState.Main));
                        }
                    }
                    GUI.enabled = true;
                } else {
                    GUI.Label(UI.Rect(0,0, UI.WindowWidth,60), "Ввод пароля запрещен правилами текущей платформы");
                }
                UI.EndWindow();
            } else if (state == MenuState.Maps) {
                Maps.Draw(
                    () => Nav(MenuState.Main),
                    () => {
                        Nav(MenuState.Store);
                        // The category is set after navigating, so the store opens on the maps
                        // category.
                        Store.SelectedCategoryID = StoreItemCategories.Maps.ID;
                    }
                );
            } else if (state == MenuState.Top) {
                // The Top state reuses the Maps panel, forced into its Top view on every pass and
                // given no store callback.
                Maps.Nav(MapsState.Top);
                Maps.Draw(() => Nav(MenuState.Main), null);
            } else if (state == MenuState.Update) {
                Updater.Draw(() => Nav(MenuState.Main));
            } else if (state == MenuState.Bug) {
                BugReport.Draw(() => Nav(MenuState.Main));
            }
        } else {
            Router.EntityView.Draw(() => Nav((IEntityView)null));
        }

        // The main menu appears in every state except Loading, which shows the full-screen
        // preloader instead.
        if (state != MenuState.Loading) {
            MainMenu.Draw();
        }

        if (state == MenuState.Loading) {
            UI.Preloader(FGUI.ScreenRect, UI.PreloaderBig, UIResources.Preloader);
        }

        FGUI.DrawTooltips();
    }

    public AlertHost AddAlertHost ()
    {
        return gameObject.AddComponent<AlertHost>();
    }

    /// <summary>
    /// Wraps the arguments in an AlertInfo and hands it to the host. Calls made before Start has
    /// added the host are dropped.
    /// </summary>
    public override void Alert(
        string title,
        string text,
        AlertButtons buttons = AlertButtons.OK,
        Action onOK = null,
        Action onClose = null,
        Action onQuit = null
    ) {
        if (AlertHost != null) {
            AlertHost.Create(
                new AlertInfo(title, text, buttons, onOK, onClose, onQuit)
            );
        }
    }

    /// <summary>
    /// Runs the same Core shutdown as quitting before switching scenes.
    /// </summary>
    public void LoadLevel (int id)
    {
        OnApplicationQuit();
        Helpers.LoadScene(id);
    }

    void OnApplicationQuit ()
    {
        Core.OnApplicationQuit();
    }
}
