/*
 * Captures every Unity log message into a shared list and shows it in a Forge window toggled by F4
 * or the backquote key. Application.logMessageReceived feeds HandleLog, which timestamps each
 * message and keeps only the newest 500. OnGUI rebuilds the window's menus each frame and draws
 * either the log view or the chosen registered page. In the log view, clicking a row selects it,
 * and the lower pane then shows that message in full with its stack trace. Entries, pages,
 * selection and visibility are static, so they are shared across instances, while the scroll
 * heights and the message count are kept per component.
 */
using UnityEngine;
using System.Collections.Generic;
using Forge;

public class DebugConsole : MonoBehaviour
{
    private static readonly List<ConsoleMessage> entries = new List<ConsoleMessage>();
    private static System.Nullable<ConsoleMessage> selectedMessage = null;

    private static DebugConsolePage CurrentPage = null;
    private static readonly List<DebugConsolePage> Pages = new List<DebugConsolePage>();

    /// <summary>
    /// Contains goes through DebugConsolePage.Equals, which compares ToString results, so a second
    /// instance of the same page class is ignored rather than listed twice.
    /// </summary>
    public static void AddPage(DebugConsolePage page)
    {
        // Add Page
        if (!Pages.Contains(page))
            Pages.Add(page);
    }

    private static Vector2 scrollPos;
    private static Vector2 scrollPosMessage;

    private static bool Visible = false;
    private static bool Collapse = false;

    Forge.Window MainWindow;
    void Start()
    {
        // Inside this initializer the right-hand sides read win.Renderer before the new renderer
        // is assigned, so the three copied GUIStyles start from the previous renderer's styles.
        MainWindow = new Forge.Window(win =>
        {
            win.Title = "Console";
            win.Width = 650;
            win.Height = 450;

            win.Renderer = new WindowRenderer()
            {
                style = new FGUIStyle()
                {
                    MainColor = new Color(0.1f, 0.1f, 0.1f, 0.9f),
                    BorderColor = Color.white,
                    BorderRadius = 6,
                },

                shadowStyle = null,

                windowHeader = new GUIStyle(win.Renderer.windowHeader)
                {
                    normal = new GUIStyleState()
                    {
                        textColor = Color.white
                    }
                },

                closeTexture = UIResources.Close,

                menuButton = new GUIStyle(win.Renderer.menuButton),

                sideMenuButton = new GUIStyle(win.Renderer.sideMenuButton)
            };

            // The styles were copied just above, so turning their text white here leaves the
            // styles they were copied from unchanged.
            win.Renderer.menuButton.normal.textColor =
                win.Renderer.menuButton.hover.textColor =
                win.Renderer.menuButton.active.textColor =
                win.Renderer.sideMenuButton.normal.textColor =
                win.Renderer.sideMenuButton.hover.textColor =
                win.Renderer.sideMenuButton.active.textColor = Color.white;
        });

        // Pages is static, so if Start runs again the dedupe in AddPage keeps this page from
        // appearing twice.
        AddPage(new TestConsolePage());
    }

    private void OnEnable()
    {
        Application.logMessageReceived += HandleLog;
    }

    void OnDisable()
    {
        Application.logMessageReceived -= HandleLog;
    }

    private struct ConsoleMessage
    {
        public readonly float time;
        public readonly string messageShort;
        public readonly string message;
        public readonly string stackTrace;
        public readonly LogType type;

        public ConsoleMessage(float time, string message, string stackTrace, LogType type)
        {
            this.time = time;
            // For example, a 100-character message is cut to its first 70 characters plus "...",
            // giving 73 characters for the row label.
            this.messageShort = (message.Length > 70) ? (message.Substring(0, 70) + "...") : message;
            this.message = message;
            this.stackTrace = stackTrace;
            this.type = type;
        }
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.F4) || Input.GetKeyDown(KeyCode.BackQuote))
        {
            Visible = !Visible;
            // Sends the log scroll to its end each time the console is toggled.
            scrollPos = new Vector2(0, -100000000);
        }
    }

    void OnGUI()
    {
        // A lower GUI.depth draws this OnGUI above scripts whose depth is higher.
        GUI.depth = -200;

        if (Visible)
        {
            FGUI.DrawBlur(FGUI.ScreenRect, 2);
            FGUI.DrawColor(FGUI.ScreenRect, new Color(0, 0, 0, 0.4f));

            MainWindow.Draw(win =>
            {
                win.OnClose = () =>
                {
                    Visible = !Visible;
                };

                if (CurrentPage == null)
                {
                    // The Clear and Collapse actions apply only to the log list, so other pages
                    // get an empty menu.
                    win.MenuItems = new MenuItem[]
                    {
                        new MenuItem("Clear", () => entries.Clear(), () => entries.Count == 0),
                        new MenuItem("Collapse", () => Collapse = !Collapse, () => Collapse)
                    };
                }
                else
                {
                    win.MenuItems = new MenuItem[0];
                }

                List<MenuItem> sideMenuItems = new List<MenuItem>();

                sideMenuItems.Add(new MenuItem("Log", () => CurrentPage = null, () => CurrentPage == null));
                // Each loop iteration captures its own page variable, so every side-menu lambda
                // selects the page it was built for.
                foreach (DebugConsolePage page in Pages)
                    sideMenuItems.Add(new MenuItem(page.Title, page.Icon, () => CurrentPage = page, () => CurrentPage == page));

                win.SideMenuItems = sideMenuItems.ToArray();

                if (CurrentPage == null)
                    ConsoleWindow(win);
                else
                    CurrentPage.Draw(win);
            });

            // Marks mouse-up as used so GUI code that handles events after the console ignores
            // clicks while it is open.
            if (Event.current.type == EventType.MouseUp)
                Event.current.Use();
        }
    }

    float scrollHeight;
    float scrollHeightMessage;
    void ConsoleWindow(Window win)
    {
        float height = 100;

        Rect consoleView = win.Rect(0, 0, win.Width, win.Height - height);
        Rect globalScrollRect = new Rect(GUIUtility.GUIToScreenPoint(consoleView.position), consoleView.size);
        // Holds the content height from before this frame's ScrollView call, so the jump test
        // below uses the height the user was scrolled in.
        float lastHeight = scrollHeight;
        scrollPos = FGUI.ScrollView(consoleView, scrollPos, new Rect(0, 0, win.Width, scrollHeight), pos =>
        {
            float y = 0;
            for (int i = 0; i < entries.Count; i++)
            {
                ConsoleMessage entry = entries[i];

                // Only compares with the list's previous entry, so only consecutive identical
                // messages collapse into one row.
                if (Collapse && i > 0)
                {
                    var lastEntry = entries[i - 1];

                    if (entry.message == lastEntry.message)
                        continue;
                }

                Color backColor = Color.white;

                switch (entry.type)
                {
                    case LogType.Error: backColor = FGUIColors.Red; break;
                    case LogType.Exception: backColor = FGUIColors.Red; break;
                    case LogType.Warning: backColor = Color.yellow; break;
                }

                Rect rect = new Rect(0, y, win.Width, 25);

                // Rows outside the visible area are not drawn, but y still advances for them, so
                // 500 uncollapsed rows give a 12500-pixel content height.
                if (FGUI.ContainsRect(globalScrollRect, rect))
                {
                    if (UI.Hover(rect) && Input.GetKeyUp(KeyCode.Mouse0))
                        selectedMessage = entry;

                    // Struct Equals compares field values, so a second entry with the same time,
                    // text, trace and type also shows as selected.
                    if (UI.Hover(rect) || entry.Equals(selectedMessage))
                        FGUI.DrawColor(rect, new Color(0, 0, 0, 0.3f));

                    FGUI.Label(rect, string.Format("<b>{0}:</b> {1}", entry.time, entry.messageShort), backColor);
                }

                y += 25;
            }

            scrollHeight = y;
        });

        if (entries.Count != lastMessagesCount)
        {
            // Jumps to the end on new messages only when the view is within 1000 pixels of the
            // bottom it was scrolled in, so reading older entries is not interrupted.
            if (-scrollPos.y > lastHeight - 1000)
                scrollPos = new Vector2(0, -100000000);

            lastMessagesCount = entries.Count;
        }

        Rect messageView = win.Rect(0, win.Height - height, win.Width, height);
        FGUI.DrawColor(messageView, new Color(0, 0, 0, 0.3f));
        // The content height comes from the measured text, so long stack traces can scroll; with
        // no selection, the last measured height is kept.
        scrollPosMessage = FGUI.ScrollView(messageView, scrollPosMessage, new Rect(0, 0, win.Width, scrollHeightMessage), pos =>
        {
            if (selectedMessage.HasValue)
            {
                ConsoleMessage entry = selectedMessage.Value;

                string messageStr = string.Format("<b>{0}:</b> {1}\n\nStack trace:\n{2}", entry.time, entry.message, entry.stackTrace);
                float textHeight = FGUI.CalcHeight(GUI.skin.label, messageStr, win.Width);

                scrollHeightMessage = textHeight;

                FGUI.Label(new Rect(0, 0, win.Width, textHeight), messageStr, Color.white);
            }
        });
    }

    int lastMessagesCount;
    void HandleLog(string message, string stackTrace, LogType type)
    {
        // The timestamp is seconds since startup rounded to two decimals, so 12.3456 becomes
        // 12.35.
        ConsoleMessage entry = new ConsoleMessage((float)System.Math.Round(Time.realtimeSinceStartup, 2), message, stackTrace, type);
        entries.Add(entry);

        // The oldest entry is dropped once the list passes 500; selectedMessage is a struct copy
        // and stays shown after its entry is dropped.
        if (entries.Count > 500)
            entries.RemoveAt(0);
    }
}
