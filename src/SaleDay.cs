/*
 * Shows a dismissible sale banner with a countdown to the next local midnight. The midnight target
 * is fixed when the object is constructed. Each Draw recomputes the remaining time and renders the
 * banner inside a Forge window. Clicking the banner or closing the window hides it for the life of
 * the object; a banner click also runs the caller's callback.
 */
using Forge;
using System;
using UnityEngine;

public class SaleDay
{
    private Window WND;
    /// <summary>
    /// Computed once in the constructor as the start of the day after construction.
    /// </summary>
    private DateTime midnight;
    private GUIStyle timerStyle;
    /// <summary>
    /// Once set, Draw returns immediately; nothing here clears it.
    /// </summary>
    private bool Hidden;

    public SaleDay()
    {
        midnight = DateTime.Today.Add(TimeSpan.FromDays(1));

        WND = new Window((win) =>
        {
            win.Width = 450;
            win.Height = 250;
            win.Title = "Sale Day";
        });
    }

    public void Draw(Action onClick)
    {
        if (Hidden) return;
        // The style copies GUI.skin.label, so it is created lazily from inside a GUI call rather
        // than in the constructor.
        if (timerStyle == null) CreateStyles();

        var now = DateTime.Now;
        var timeToMidnight = midnight - now;

        // Only the hours are left unpadded, so 5 h 3 m 9 s remaining renders as "5:03:09".
        var h = timeToMidnight.Hours.ToString();
        var m = timeToMidnight.Minutes.ToString().PadLeft(2, '0');
        var s = timeToMidnight.Seconds.ToString().PadLeft(2, '0');

        var timerText = $"До окончания акции <b>{h}:{m}:{s}</b>";

        WND.OnClose = () => Hidden = true;
        WND.Draw((win) =>
        {
            // The banner spans the window width plus both paddings at a 4:1 ratio; a 450 wide
            // window with 10 padding gives 470 by 117.5.
            var bannerWidth = win.Width + win.Padding * 2f;
            var bannerHeight = bannerWidth / 4f;

            var bannerRect = new Rect(0, 0, bannerWidth, bannerHeight);
            UI.Draw(bannerRect, UIResources.SaleDayBanner);
            if (UI.Click(bannerRect))
            {
                Hidden = true;
                onClick();
            }

            // Drawn over the banner and anchored bottom-right by timerStyle.
            GUI.Label(bannerRect, timerText, timerStyle);

            GUI.Label(win.Rect(0, bannerHeight, win.Width, 30), "Только сегодня! В рамках акции Sale Day в игровом магазине \n32424\n32424\n32424");
        });
    }

    private void CreateStyles()
    {
        timerStyle = new GUIStyle(GUI.skin.label)
        {
            fontSize = 12,
            alignment = TextAnchor.LowerRight,
            padding = new RectOffset(10, 10, 5, 5),
            richText = true
        };

        timerStyle.normal.textColor = Color.white;
    }
}
