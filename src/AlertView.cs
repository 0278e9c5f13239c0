/*
 * Draws a modal alert over a dimmed screen, using one shared window that is created on first use
 * and reused after that. Each call sizes the window to the message text and counts the buttons
 * whose flags are set in info.Buttons. It then lays those buttons out centred along the bottom, in
 * WinButtons order. A click runs the callback mapped to that button type and then asks the host to
 * close the alert.
 */
using UnityEngine;
using Forge;

public static class AlertView
{
    /// <summary>
    /// Created lazily by Draw. Its title and height are overwritten on every call, so nothing from
    /// one alert carries into the next.
    /// </summary>
    static Window Window = null;

    /// <summary>
    /// This order is the left-to-right order on screen. Draw filters it by flag, so each entry is
    /// drawn at most once.
    /// </summary>
    readonly static Button[] WinButtons = new []
    {
        new Button(AlertButtons.OK, "OK", ButtonStyle.Green),
        new Button(AlertButtons.Close, "Продолжить", ButtonStyle.Orange),
        new Button(AlertButtons.Quit, "Выйти", ButtonStyle.Red),
        new Button(AlertButtons.Retry, "Повторить", ButtonStyle.Orange),
        new Button(AlertButtons.Yes, "Да", ButtonStyle.Green),
        new Button(AlertButtons.No, "Нет", ButtonStyle.Orange),
        new Button(AlertButtons.Cancel, "Отмена", ButtonStyle.Orange),
        new Button(AlertButtons.RestartAndQuit, "Выйти", ButtonStyle.Red)
    };

    struct Button
    {
        public AlertButtons type;
        public string text;
        public ButtonStyle style;

        public Button(AlertButtons type, string text, ButtonStyle style)
        {
            this.type = type;
            this.text = text;
            this.style = style;
        }
    }

    public static void Draw(AlertHost host, AlertInfo info)
    {
        if (Window == null)
            Window = new Window("", 400, 100);

        FGUI.DrawColor(FGUI.ScreenRect, new Color(0, 0, 0, 0.8f));

        Window.Title = info.Title;

        var height = FGUI.CalcHeight(GUI.skin.label, info.Text, Window.Width);
        // The extra 90 pixels leave room for the 40-pixel button row, which sits below a label
        // that takes the window height minus 40.
        Window.Height = (int)(height + 90);

        int buttonsCount = 0;
        foreach (var button in WinButtons)
            if (info.Buttons.HasFlag(button.type))
                buttonsCount++;

        Window.Draw(win =>
        {
            GUI.Label(win.Rect(0, 0, win.Width, win.Height - 40), info.Text, FGUIStyles.LabelMiddleCenter);

            var buttonSize = new Vector2(110, 40);
            float margin = 10;
            // Margins go only between buttons, not at the ends. Three buttons give (110+10)*3-10 =
            // 350 pixels, which are then centred in the 400-wide window.
            float buttonsWidth = (buttonSize.x + margin) * buttonsCount - margin;

            GUI.BeginGroup(win.Rect((win.Width - buttonsWidth) / 2, win.Height - buttonSize.y, buttonsWidth, buttonSize.y));
            int k = 0;

            foreach (var button in WinButtons)
            {
                if (info.Buttons.HasFlag(button.type))
                {
                    if (FGUI.Button(new Rect(new Vector2((buttonSize.x + margin) * k, 0), buttonSize), button.text, button.style | ButtonStyle.ModernFill))
                    {
                        // Retry, Yes and Cancel all fire OnOK, and RestartAndQuit fires OnQuit.
                        // Each callback may be null.
                        switch (button.type)
                        {
                            case AlertButtons.OK:
                            case AlertButtons.Retry:
                            case AlertButtons.Yes:
                            case AlertButtons.Cancel:
                                info.OnOK?.Invoke();
                                break;
                            case AlertButtons.Close:
                                info.OnClose?.Invoke();
                                break;
                            case AlertButtons.Quit:
                            case AlertButtons.RestartAndQuit:
                                info.OnQuit?.Invoke();
                                break;
                        }

                        // Whichever button was pressed, the host is closed after its callback has
                        // run.
                        host.Close();
                    }

                    k++;
                }
            }

            GUI.EndGroup();
        });
    }
}
