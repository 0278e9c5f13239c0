/*
 * Lets the player enter a new nickname and pick its colour from a fixed palette, then submits both
 * through APIMethods.ChangeNickname together with onClose and two callbacks that show a
 * format-error or a name-taken alert. DrawColorPicker is static and writes the chosen palette
 * entry back through a ref string.
 */
using System;
using UnityEngine;
using Forge;

public class ChangeNicknameDialog
{
    public static readonly string[] NicknameColors = { "", "#e84c3d", "#f39c11", "#ff0", "#0f0", "#2dcc70", "#3598db", "#0ff", "#f0f", "#00f", "#808", "#eee" };

	private readonly IViewHost host;

    private Window MainWindow;
    public string newNickname = "";
    public string newColor = "";

    public ChangeNicknameDialog(IViewHost host)
	{
		this.host = host;
	}

	public void Draw(Action onClose)
	{
        // The window is created on the first draw and reused afterwards, while OnClose is
        // reassigned on every pass.
        if (MainWindow == null)
        {
            MainWindow = new Window("Ваш ник в игре", 300, 140);
        }
        MainWindow.OnClose = onClose;
        MainWindow.Draw((Window win) =>
        {
            // Tags are stripped from the stored text before each draw, so any markup typed in is
            // removed on the next pass.
            newNickname = Helpers.StripTags(newNickname);
            newNickname = GUI.TextField(win.Rect(0, 0, win.Width, 40), newNickname, 40, "FormTextField");

            DrawColorPicker(win.Rect(0, 50, win.Width, 20), NicknameColors, ref newColor);

            // Save is disabled while a web request is busy.
            GUI.enabled = !Web.IsBusy;
            if (GUI.Button(win.Rect(win.Width / 2 - 60, win.Height - 40, 120, 40), "СОХРАНИТЬ"))
            {
                APIMethods.ChangeNickname(newNickname, newColor, onClose, () => {
                    host?.Alert("Ошибка", "Ник должен состоять из букв (RU, EN), цифр, '_' и '-'; иметь длину от 3 до 40 символов", AlertButtons.OK);
                }, () => {
                    host?.Alert("Ошибка", "Этот ник уже кем-то занят", AlertButtons.OK);
                });
            }
            GUI.enabled = true;
        });
    }

    public static void DrawColorPicker(Rect baseRect, string[] colors, ref string newColor)
    {
        GUI.BeginGroup(baseRect);
        for (int i = 0; i < colors.Length; i++)
        {
            string c = colors[i];
            var color = FGUIColors.Parse(c, Color.black);
            // Draw a colored button
            Rect selectButtonRect = new Rect(i * 25, 0, 20, 20);
            // Swatches are 20 units wide at 25-unit steps inside the group, so entry 3 sits at x =
            // 75; the colour fill is drawn first, then a grey pass over the same rect.
            FGUI.DrawColor(selectButtonRect, color, 5, 0);
            FGUI.DrawColor(selectButtonRect, Color.gray, 5, 1);

            // Draw check mark if already selected
            if (c == newColor)
            {
                // The entry equal to the current choice gets a check mark; the comparison is by
                // exact string.
                FGUI.Draw(selectButtonRect, UIResources.Check.Get());
            }

            // Handle click action
            if (UI.Click(selectButtonRect))
            {
                newColor = c;
            }
        }
        GUI.EndGroup();
    }
}
