/*
 * Shows a bug report form with a title and a message, sends them joined by a separator line
 * through WebAPI.Bugs.Report, and closes on success or alerts through the host on failure.
 */
using UnityEngine;
using System;
using Forge;

public class BugReport
{
	Window MainWindow = new Window("Отчёт о баге", 400, 300);

	private IViewHost host;
    private string title = "";
	private string message = "";

	public BugReport(IViewHost host)
	{
		this.host = host;
	}

	public void Draw(Action onClose)
	{
		this.MainWindow.Draw((Window win) =>
		{
            win.OnClose = onClose;
			// The grey placeholder is drawn first and the text field, styled as a label, is drawn
			// over it while the field is empty.
			if (this.title.Length == 0)
			{
				FGUI.Label(win.Rect(0, 0, win.Width, 40), "Заголовок", FGUIStyles.LabelMiddleCenter, Color.gray);
			}
			this.title = GUI.TextField(win.Rect(0, 0, win.Width, 40), this.title, 50, FGUIStyles.LabelMiddleCenter);
			
			if (this.message.Length == 0)
			{
				FGUI.Label(win.Rect(0, 45, win.Width, win.Height - 90), "Ваше сообщение (внятно и развёрнуто)", Color.gray);
			}
			this.message = GUI.TextArea(win.Rect(0, 45, win.Width, win.Height - 90), this.message, 1024, GUI.skin.label);
            
			// Send is enabled only for a title over 10 characters and a message over 20.
			GUI.enabled = this.title.Length > 10 && this.message.Length > 20;
			if (FGUI.Button(win.Rect(win.Width / 2 - 50, win.Height - 40, 100, 40), "ОТПРАВИТЬ", null, null))
			{
				string report = this.title + "\n----------------------------------------\n" + this.message;
				WebAPI.Bugs.Report("HUMAN", report, delegate(bool state)
				{
					if (state)
					{
						// Fields are cleared only on success, so a failed send keeps the text for
						// another try.
						this.title = this.message = "";
						if (onClose != null)
						{
							onClose();
						}
					}
					else
					{
						this.host?.Alert("Ошибка", "Не удалось отправить отчёт", AlertButtons.OK);
					}
				});
			}
			GUI.enabled = true;
		});
	}
}
