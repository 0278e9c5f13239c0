/*
 * Draws the world-loading overlay: a dimmed screen with an exit button, then a spinner while Info
 * is empty, or else a window showing Info as scrollable text.
 */
using UnityEngine;
using Forge;


public class WorldLoading
{
    public string Info { get; set; }

    readonly GameIO GameIO;
    readonly Window InfoWindow;

    private Vector2 scrollPos = Vector2.zero;

    public WorldLoading(GameIO GameIO)
    {
        this.GameIO = GameIO;

        InfoWindow = new Window("Ошибка загрузки", 400, 300);
    }

    public void Draw()
    {
        FGUI.DrawColor(FGUI.ScreenRect, new Color(0, 0, 0, 0.8f));
        if (FGUI.Button(new Rect(Screen.width - 100, 10, 90, 40),
            "ВЫХОД", ButtonStyle.Small | ButtonStyle.Transparent))
        {
            GameIO.LoadMenuScene();
        }

        if (string.IsNullOrEmpty(Info))
        {
            UI.Preloader(new Rect(Screen.width / 2 - 20, Screen.height / 2 - 20, 40, 40),
                    UIResources.Preloader, Time.realtimeSinceStartup
                );
            return;
        }

        // Content height is measured at the window width, so the scroll area matches the wrapped
        // text.
        var height = FGUI.CalcHeight(GUI.skin.label, Info, InfoWindow.Width);
        InfoWindow.Draw(win =>
        {
            scrollPos = FGUI.ScrollView(win.Rect(0, 0, win.Width, win.Height), scrollPos,
                    new Rect(0, 0, win.Width, height), pos =>
                    {
                        // The text area's returned text is discarded, so Info is never changed by
                        // the user.
                        GUI.TextArea(win.Rect(0, 0, win.Width, height), Info, GUI.skin.label);
                    }
                );
            
        });
    }
}
