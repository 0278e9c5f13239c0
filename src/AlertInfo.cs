/*
 * Carries one alert's title, text, buttons and optional callbacks; any callback left null here is
 * filled from AlertHost's handlers when the alert reaches the front of its queue.
 */
using System;

//информация об алерте
public class AlertInfo {
	public string Title { get; set; }
	public string Text { get; set; }
	public AlertButtons Buttons { get; set; }
	public Action OnOK { get; set; }
	public Action OnClose { get; set; }
	public Action OnQuit { get; set; }

	//конструктор с заголовком и текстом
	public AlertInfo (string title, string text, AlertButtons buttons = AlertButtons.OK, Action onOK = null, Action onClose = null, Action onQuit = null) {
		this.Title = title;
		this.Text = text;
		this.Buttons = buttons;
		this.OnOK = onOK;
		this.OnClose = onClose;
		this.OnQuit = onQuit;
	}
}
