/*
 * Exercises the Forge UI in a Unity scene: the Section field picks which demo OnGUI draws, and a
 * row of buttons along the bottom switches it. Start creates the two Window objects once. OnGUI
 * passes them a draw callback on every GUI event, and that callback sets their size, close handler
 * and menu items. The Main demo shows opacity samples, a centred grid of every button colour and
 * preset, and blurs. The window demos return to Main when closed.
 */
using UnityEngine;
using Forge;

public class FGUITest : MonoBehaviour
{
    public enum TestSection
    {
        Main,
        Window,
        WindowWithMenuItems,
        LegacyWindow,
    }
    public TestSection Section;
    public enum WinSection
    {
        Wow1,
        Wow2,
        Wow3,
    }
    public WinSection WSection;
    public Window TestWin;
    public Window TestWin2;
    private void Start()
    {
        // The constructor lambda only sets the title; size and content come later from each Draw
        // call in OnGUI.
        TestWin = new Window((win) =>
        {
            win.Title = "Test Window";
        });
        TestWin2 = new Window((win) =>
        {
            win.Title = "Test Window #2";
        });
    }
    private void Update()
    {
        // The section's enum value (Main = 0 up to LegacyWindow = 3) is passed as an int every
        // frame.
        FGUI.PushState((int)Section);
    }

    FGUIStyle style = new FGUIStyle()
    {
        BorderRadius = 100,
        BorderWidth = 5,
        BorderColor = Color.red,
        MainColor = Color.white,
    };
    FGUIStyle shadowStyle = new FGUIStyle()
    {
        BorderRadius = 100,
        BorderWidth = 8,
        IsSmooth = true,
        MainColor = new Color(0, 0, 0, 1),
    };
    
    void OnGUI()
    {
        // Assigned at the start of each OnGUI call so every GUI.Button and GUI.Box below uses the
        // shared skin.
        GUI.skin = FGUIStyles.CommonSkin;

        if (Section == TestSection.Main)
        {
            FGUIStyles.Box.DebugDraw(Vector2.zero);
            FGUIStyles.BoxShadow.DebugDraw(Vector2.zero + new Vector2(0, 50));

            // Eleven rows, with i from 0 to 10, give opacities from 0 to 1.0 in steps of 0.1, each
            // row 30 px below the last. Opacity is reset to 1 after each pair so later drawing is
            // not faded.
            for (int i = 0; i < 11; i++)
            {
                FGUI.Opacity = .1f * i;

                GUI.Button(new Rect(10, 10 + 30 * i, 100, 30), FGUI.Opacity.ToString());
                GUI.Box(new Rect(150, 10 + 30 * i, 100, 30), FGUI.Opacity.ToString());

                FGUI.Opacity = 1;
            }

            FGUI.DrawColor(new Rect(100, 100, 100, 100), new Color(.7f, .7f, .7f, 1));

            var types = new ButtonStyle[] { ButtonStyle.Default, ButtonStyle.Light, ButtonStyle.Orange, ButtonStyle.Red, ButtonStyle.Green, ButtonStyle.Blue };
            var presets = new ButtonStyle[] { ButtonStyle.Default, ButtonStyle.Fill, ButtonStyle.Modern, ButtonStyle.ModernFill };

            // Four presets by six types gives 700 by 270 px, centred by subtracting half of each
            // size from the screen centre.
            float width = 175 * presets.Length;
            float height = 45 * types.Length;
            var mainRect = new Rect(Screen.width / 2 - width / 2, Screen.height / 2 - height / 2, width, height);

            // The blur and the grey tint reach 10 px past the grid on every side and are drawn
            // before the group, so they sit behind the buttons.
            FGUI.DrawBlur(new Rect(mainRect.x - 10, mainRect.y - 10, mainRect.width + 20, mainRect.height + 20), 8);
            FGUI.DrawColor(new Rect(mainRect.x - 10, mainRect.y - 10, mainRect.width + 20, mainRect.height + 20), new Color(.5f, .5f, .5f, .5f));

            GUI.BeginGroup(mainRect);

            for (int i = 0; i < presets.Length; i++)
            {
                for (int j = 0; j < types.Length; j++)
                {
                    // Cells step 175 by 45 px but buttons are 170 by 40, which leaves a 5 px gap.
                    // The style is the bitwise OR of a colour flag and a preset flag, so each pair
                    // appears once.
                    FGUI.Button(new Rect(i * 175, j * 45, 170, 40), $"{types[j]} - {presets[i]}", types[j] | presets[i]);
                }
            }

            GUI.EndGroup();

            // Blurs a 100 px square whose top-left corner follows the cursor, drawn after the grid
            // so it lies over it.
            Vector2 pos = UI.GetCursorPosition();
            FGUI.DrawBlur(new Rect(pos.x, pos.y, 100, 100), 10);
        }
        if (Section == TestSection.Window)
        {
            TestWin.Draw((win) =>
            {
                win.Width = 400;
                win.Height = 300;
                // Set inside the draw callback, so it is reassigned on every GUI event; closing
                // the window switches back to the Main demo.
                win.OnClose = delegate
                {
                    Section = TestSection.Main;
                };

                if (GUI.Button(win.Rect(0, 0, 100, 30), "123"))
                {
                    // Unity's integer Random.Range excludes the upper bound, so the pushed state
                    // is between 1 and 999.
                    win.PushState(Random.Range(1, 1000));
                }
                GUI.Button(win.Rect(win.Width - 100, win.Height - 30, 100, 30), "456");
            });
        }
        if (Section == TestSection.WindowWithMenuItems)
        {
            TestWin2.Draw((win) =>
            {
                win.Width = 400;
                win.Height = 300;
                win.OnClose = delegate
                {
                    Section = TestSection.Main;
                };
                // Each item pairs a title with a lambda that sets WSection and one that compares
                // against it.
                win.MenuItems = new MenuItem[]
                {
                    new MenuItem("Wow!", ()=>WSection = WinSection.Wow1, ()=>WSection==WinSection.Wow1),
                    new MenuItem("Wow! #2", ()=>WSection = WinSection.Wow2, ()=>WSection==WinSection.Wow2),
                    new MenuItem("Wow! #3", ()=>WSection = WinSection.Wow3, ()=>WSection==WinSection.Wow3),
                };
                // The last three side items all set and test Wow3, so choosing any one of them
                // makes all three match.
                win.SideMenuItems = new MenuItem[]
                {
                    new MenuItem("Wow!", UIResources.ENG, ()=>WSection = WinSection.Wow1, ()=>WSection==WinSection.Wow1),
                    new MenuItem("Wow! #2", UIResources.RUS, ()=>WSection = WinSection.Wow2, ()=>WSection==WinSection.Wow2),
                    new MenuItem("Wow! #3", UIResources.ENG, ()=>WSection = WinSection.Wow3, ()=>WSection==WinSection.Wow3),
                    new MenuItem("Wow! #4", ()=>WSection = WinSection.Wow3, ()=>WSection==WinSection.Wow3),
                    new MenuItem("Wow! #5", ()=>WSection = WinSection.Wow3, ()=>WSection==WinSection.Wow3),
                };

                GUI.Button(win.Rect(0, 0, 100, 30), "123");
                GUI.Button(win.Rect(win.Width - 100, win.Height - 30, 100, 30), "456");
            });
        }
        if (Section == TestSection.LegacyWindow)
        {
            // The delegate passed here sets Section back to Main; BeginWindow is paired with
            // EndWindow with nothing drawn between them.
            UI.BeginWindow(400, 300, "Legacy Window",
                        delegate
                        {
                            Section = TestSection.Main;
                        });

            UI.EndWindow();
        }

        var keys = new TestSection[] { TestSection.Main, TestSection.Window, TestSection.WindowWithMenuItems, TestSection.LegacyWindow };
        for (int i = 0; i < keys.Length; i++)
        {
            // Buttons are 120 px wide on a 125 px pitch from x = 5, placed 35 px above the bottom
            // edge. A click sets Section, which takes effect on the next OnGUI pass because the
            // demos above are already drawn.
            if (GUI.Button(new Rect(5 + 125 * i, Screen.height - 35, 120, 30), keys[i].ToString()))
            {
                Section = keys[i];
            }
        }
    }
}
