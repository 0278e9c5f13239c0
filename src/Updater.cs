/*
 * Wraps an UpdaterCore in two views that share one lazily created window. Draw shows download
 * progress as an orange bar over a gray track, and DrawWidget offers an update when a newer
 * version exists. Every call rewrites the window's title and size, because both views reuse one
 * instance. Pressing the update button wires the success and error callbacks into the core,
 * requests version info and then starts the core.
 */
using System;
using Forge;
using UnityEngine;

public class Updater
{
    public IViewHost ViewHost { get; set; }
    public UpdaterCore Core { get; private set; }
    public bool Hidden { get; set; }

    public Action Close { get; set; }

    public Updater(IViewHost host)
    {
        this.ViewHost = host;
        this.Core = new UpdaterCore();
    }

    private Window MainWindow;

    public void Draw(Action Close)
    {
        // Stored in the property so the core's success callback, which reads it, invokes the
        // latest close action.
        this.Close = Close;

        if (MainWindow == null)
        {
            MainWindow = new Window("", 300, 300);
        }

        MainWindow.Title = "Загрузка";
        MainWindow.Width = 300;
        MainWindow.Height = 25;

        MainWindow.Draw(win =>
        {
            FGUI.DrawColor(win.Rect(10, 10, win.Width - 20, 5), FGUIColors.LightGray, 3);
            // DownloadProgress scales the bar; for example, 0.5 fills 140 pixels of the 280-pixel
            // track in a 300-wide window.
            FGUI.DrawColor(win.Rect(10, 10, (win.Width - 20) * Core.DownloadProgress, 5), FGUIColors.Orange, 3);
        });
    }

    public bool DrawWidget(Action Update, Action Close)
    {
        this.Close = Close;

        if (MainWindow == null)
        {
            MainWindow = new Window("", 300, 300);
        }

        // Returns true only when the prompt was drawn. Closing it sets Hidden, which keeps it from
        // showing while Hidden stays true.
        if (UpdaterCore.IsSupported && UpdaterCore.HasNewVersion && !Hidden)
        {
            string text = "Ваша версия игры (" + UpdaterCore.CurrentVersion + ") устарела.\nК скачиванию доступна новая версия (" + UpdaterCore.NewVersion + ")";

            MainWindow.Title = "Обновление";
            MainWindow.Width = 400;
            MainWindow.Height = 100;
            MainWindow.OnClose = () => Hidden = true;

            MainWindow.Draw(win =>
            {
                GUI.Label(win.Rect(0, 0, win.Width, win.Height - 40), text, FGUIStyles.LabelMiddleCenter);

                if (GUI.Button(win.Rect(win.Width / 2 - 50, win.Height - 40, 100, 40), "Обновить"))
                {
                    // The callbacks are set before Start so the core finds them when it reports.
                    Core.onSuccess = () => this.Close?.Invoke();
                    Core.onError = e => this.DisplayError(e);

                    UpdaterCore.GetVersionInfo(ver =>
                    {
                        Core.Start();
                    });

                    // Update runs right after the version request, without waiting for the
                    // response.
                    Update();
                }
            });

            return true;
        }
        else
        {
            return false;
        }
    }

    public void DisplayError(string text)
    {
        ViewHost.Alert("Ошибка", text, AlertButtons.OK);
    }
}
