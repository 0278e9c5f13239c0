/*
 * Alert host contract; buttons default to OK and every callback to null.
 */
using System;

public interface IViewHost
{
    void Alert(string title, string text, AlertButtons buttons = AlertButtons.OK, Action onOK = null, Action onClose = null, Action onQuit = null);
}
