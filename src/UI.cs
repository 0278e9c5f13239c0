/*
 * Immediate-mode GUI helpers, called from OnGUI. BeginWindow draws a window centered on the screen
 * and stores its content area; Rect and the Window properties then place controls inside that area
 * until EndWindow clears it, so the two calls go in pairs. Cursor positions come from Input with y
 * flipped to GUI coordinates. The colored-button methods change the shared skin for every later
 * button. Rotate and EndRotate save and restore GUI.matrix around one drawing call.
 */
using System;
using UnityEngine;
using FGUI = Forge.FGUI;
using ButtonStyle = Forge.ButtonStyle;

public class UI
{
    #region FGUI

    /// <summary>
    /// A zero size means no window is open; WindowWidth and WindowHeight then fall back to the
    /// screen size.
    /// </summary>
    private static Vector2 WindowContentOffset = new Vector2(0, 0);
    private static Vector2 WindowContentSize = new Vector2(0, 0);

    /// <summary>
    /// Moves only the next BeginWindow, which resets it to zero afterwards.
    /// </summary>
    public static Vector2 WindowOffset = new Vector2(0, 0);

    public const float WindowPadding = 8;

    public const float PreloaderSmall = 15;
    public const float PreloaderMedium = 30;
    public const float PreloaderBig = 60;

    public static float WindowX { get { return WindowContentOffset.x; } }
    public static float WindowY { get { return WindowContentOffset.y; } }

    public static float WindowWidth { get { if (WindowContentSize.x == 0) return Screen.width; else return WindowContentSize.x; } }
    public static float WindowHeight { get { if (WindowContentSize.y == 0) return Screen.height; else return WindowContentSize.y; } }

    /// <summary>
    /// Tests the hit area itself with Input and returns true on the frame any of the three mouse
    /// buttons is released over rect. Edges are excluded because the comparisons are strict. Style
    /// 0 uses orange textures and any other value uses green.
    /// </summary>
    public static bool Button(Rect rect, Texture Content, int Style = 0, string Tooltip = "", int TooltipSide = 0)
    {
        Vector2 MP = GetCursorPosition();

        bool Up = false, Down = false;
        bool Hover = false;

        if (MP.x > rect.x && MP.y > rect.y && MP.x < rect.x + rect.width && MP.y < rect.y + rect.height)
        {
            Hover = true;
            if (Input.GetKey(KeyCode.Mouse0) || Input.GetKey(KeyCode.Mouse1) || Input.GetKey(KeyCode.Mouse2)) Down = true;
            if (Input.GetKeyUp(KeyCode.Mouse0) || Input.GetKeyUp(KeyCode.Mouse1) || Input.GetKeyUp(KeyCode.Mouse2)) Up = true;
        }

        Texture Tex = (Style == 0) ? UIResources.Orange : UIResources.Green;
        if (Hover) Tex = (Style == 0) ? UIResources.OrangeHover : UIResources.GreenHover;
        // While a button is held the normal texture returns, so the hover look shows only while
        // not pressed.
        if (Down) Tex = (Style == 0) ? UIResources.Orange : UIResources.Green;
        if (Tooltip != "" & Hover)
        {
            // Width is about 12 px per character plus 6, so "Save" gets 54 px. Side 0 is above, 1
            // below, 2 left and 3 right, each 30 px tall with a 6 px gap; any other side leaves a
            // zero-size box.
            float width = Tooltip.Length * 12 + 6;
            Rect box = new Rect();
            if (TooltipSide == 0) { box = new Rect(rect.x + rect.width / 2 - width / 2, rect.y - 30 - 6, width, 30); }
            if (TooltipSide == 1) { box = new Rect(rect.x + rect.width / 2 - width / 2, rect.y + rect.height + 6, width, 30); }
            if (TooltipSide == 2) { box = new Rect(rect.x - width - 6, rect.y + rect.height / 2 - 15, width, 30); }
            if (TooltipSide == 3) { box = new Rect(rect.x + rect.width + 6, rect.y + rect.height / 2 - 15, width, 30); }
            GUI.Box(box, Tooltip);
        }

        // The button is drawn after the tooltip, and its content is inset 4 px on each side.
        GUI.DrawTexture(rect, Tex);
        GUI.DrawTexture(new Rect(rect.x + 4, rect.y + 4, rect.width - 8, rect.height - 8), Content);
        return Up;
    }

    public static bool Hover(Rect rect)
    {
        Vector2 MP = GetCursorPosition();
        // ScreenToGUIPoint turns the flipped cursor into the current GUI space, taking groups and
        // GUI.matrix into account; edges count here, unlike Button.
        MP = GUIUtility.ScreenToGUIPoint(MP);
        return MP.x >= rect.x && MP.y >= rect.y && MP.x <= rect.x + rect.width && MP.y <= rect.y + rect.height;
    }

    public static bool Click(Rect rect)
    {
        bool click = false;
        Event E = Event.current;
        // Only a MouseUp event counts, and a hit consumes the event so later controls do not
        // receive it.
        if (E != null) if (E.type == EventType.MouseUp)
            {
                click = Hover(rect);
                if (click) E.Use();
            }
        return click;
    }

    public static bool Tooltip(Rect rect, string tip, TooltipSide side = TooltipSide.Top, int margin = 6)
    {
        return FGUI.Tooltip(rect, tip, side, margin);
    }

    public static bool TooltipButton(Rect rect, Texture Content, string Tooltip, int TooltipSide = 0)
    {
        Vector2 MP = GetCursorPosition();
        // Clicking is left to GUI.Button; the cursor test below only decides whether to draw the
        // tooltip, using the same sizes and sides as Button.
        bool Up = GUI.Button(rect, Content);
        if (MP.x > rect.x && MP.y > rect.y && MP.x < rect.x + rect.width && MP.y < rect.y + rect.height)
        {
            if (Tooltip != "")
            {
                float width = Tooltip.Length * 12 + 6;
                Rect box = new Rect();
                if (TooltipSide == 0) { box = new Rect(rect.x + rect.width / 2 - width / 2, rect.y - 30 - 6, width, 30); }
                if (TooltipSide == 1) { box = new Rect(rect.x + rect.width / 2 - width / 2, rect.y + rect.height + 6, width, 30); }
                if (TooltipSide == 2) { box = new Rect(rect.x - width - 6, rect.y + rect.height / 2 - 15, width, 30); }
                if (TooltipSide == 3) { box = new Rect(rect.x + rect.width + 6, rect.y + rect.height / 2 - 15, width, 30); }
                GUI.Box(box, Tooltip);
            }
        }
        return Up;
    }

    public static bool SelectableButton(Rect rect, string text, bool active = false)
    {
        // "SlimButton" is looked up by name in the active skin; an active button gets a 2 px
        // underline along its bottom edge.
        bool clicked = GUI.Button(rect, text, "SlimButton");
        if (active) FGUI.Draw(new Rect(rect.x, rect.y + rect.height - 2, rect.width, 2), UIResources.Charcoal);
        return clicked;
    }

    public static bool SelectableButtonX(Rect rect, string text, bool active = false)
    {
        return FGUI.Button(rect, text, active ? ButtonStyle.GrayButtonX : ButtonStyle.GrayButton);
    }

    public static bool SelectableButton(Rect rect, Texture icon, bool active = false)
    {
        bool clicked = GUI.Button(rect, icon, "SlimButton");
        if (active) Draw(new Rect(rect.x, rect.y + rect.height - 2, rect.width, 2), UIResources.Charcoal);
        return clicked;
    }

    public static void BeginWindow(float width, float height, string title, Action CloseCallback = null)
    {
        // For a 400 x 300 window on a 1920 x 1080 screen, x = 760 and y = 390; the content area
        // starts at (768, 439) and is 384 x 243, which is 300 - 16 - 41.
        float titleHeight = 41;

        var x = (Screen.width - width) / 2f;
        var y = (Screen.height - height) / 2f;

        var windowRect = new Rect(WindowOffset.x + x, WindowOffset.y + y, width, height);
        WindowContentOffset = new Vector2(windowRect.x + WindowPadding, windowRect.y + titleHeight + WindowPadding);
        WindowContentSize = new Vector2(windowRect.width - WindowPadding * 2, windowRect.height - WindowPadding * 2 - titleHeight);
        // Rounding keeps the content area on whole pixels.
        WindowContentOffset = new Vector2(Mathf.Round(WindowContentOffset.x), Mathf.Round(WindowContentOffset.y));
        WindowContentSize = new Vector2(Mathf.Round(WindowContentSize.x), Mathf.Round(WindowContentSize.y));

        GUI.Box(windowRect, "");
        GUI.Label(new Rect(windowRect.x, windowRect.y, width, titleHeight), title, "WindowHeader");

        if (CloseCallback != null)
        {
            // The close button is a square as tall as the title bar, placed 6 px from the right
            // edge.
            if (GUI.Button(new Rect(windowRect.x + width - titleHeight - 6, windowRect.y + 00, titleHeight, titleHeight), UIResources.CloseDark.Get(), "WindowButton"))
            {
                CloseCallback();
            }
        }

        Divider(new Rect(windowRect.x, windowRect.y + titleHeight - 1, windowRect.width, 1));

        WindowOffset = new Vector2(0, 0);
    }

    public static void EndWindow()
    {
        WindowContentOffset = new Vector2(0, 0);
        WindowContentSize = new Vector2(0, 0);
    }

    public static Rect Rect(float x, float y, float width, float height)
    {
        // x and y are relative to the open window's content area; with no window open they are
        // screen coordinates.
        return new Rect(WindowContentOffset.x + x, WindowContentOffset.y + y, width, height);
    }

    public static void Divider(float x, float y, float width, float height = 1)
    {
        GUI.DrawTexture(new Rect(x, y, width, height), UIResources.Gray);
    }

    public static void Divider(Rect rect)
    {
        Divider(rect.x, rect.y, rect.width, rect.height);
    }

    public static void Draw(Rect R, Texture T)
    {
        GUI.DrawTexture(R, T);
    }

    public static void Draw(Rect R, Forge.DynamicResource<Texture> T)
    {
        GUI.DrawTexture(R, T.Get());
    }

    public static bool Button(Rect position, string text)
    {
        return GUI.Button(position, text);
    }

    public static bool Button(Rect position, string text, GUIStyle style)
    {
        return GUI.Button(position, text, style);
    }

    public static bool Button(Rect position, GUIContent content)
    {
        return GUI.Button(position, content);
    }

    public static bool Button(Rect position, GUIContent content, GUIStyle style)
    {
        return GUI.Button(position, content, style);
    }

    public static bool Button(Rect position, Texture image)
    {
        return GUI.Button(position, image);
    }

    public static bool Button(Rect position, Texture image, GUIStyle style)
    {
        return GUI.Button(position, image, style);
    }

    public static bool Button(Rect position, Forge.DynamicResource<Texture> image)
    {
        return GUI.Button(position, image.Get());
    }

    public static bool Button(Rect position, Forge.DynamicResource<Texture> image, GUIStyle style)
    {
        return GUI.Button(position, image.Get(), style);
    }

    public static float FirstAnim = 0;
    public static float SecondAnim = 0;

    public static void Animate(int animation = 1)
    {
    }

    public static void UpdateAnimations()
    {
        if (Time.timeScale != 0)
        {
            // Lerp(0, v, t) scales v down by t each frame; at deltaTime 0.016, t = 0.32 turns 10
            // into 3.2. Once deltaTime reaches 0.05, t clamps to 1 and the value stays the same.
            if (FirstAnim != 0) FirstAnim = Mathf.Lerp(0, FirstAnim, Time.deltaTime * 20);
            if (SecondAnim != 0) SecondAnim = Mathf.Lerp(0, SecondAnim, Time.deltaTime * 20);
        }
        else { FirstAnim = 0; SecondAnim = 0; }
    }

    public static Rect ARect(float x, float y, float w, float h)
    {
        // Only the y position is shifted by SecondAnim.
        return new Rect(x, y + SecondAnim, w, h);
    }

    /// <summary>
    /// There is a single saved matrix, so a Rotate must be closed by EndRotate before the next
    /// Rotate.
    /// </summary>
    private static Matrix4x4 TempMatrix;

    public static void Rotate(float angle, Vector2 pivot)
    {
        TempMatrix = GUI.matrix;
        GUIUtility.RotateAroundPivot(angle, pivot);
    }

    public static void EndRotate()
    {
        GUI.matrix = TempMatrix;
    }

    public static void Preloader(Rect rect, Texture texture, float progress)
    {
        // progress is measured in turns, so the realtime-based overloads spin the image once per
        // second.
        Rotate(progress * 360, new Vector2(rect.x + rect.width / 2, rect.y + rect.height / 2));
        Draw(rect, texture);
        EndRotate();
    }

    public static void Preloader(Rect rect, float width, Texture texture, float progress)
    {
        Vector2 size = new Vector2(width, width);
        // Draws a square of the given width centered in rect.
        Preloader(new Rect(rect.center - size * 0.5f, size), texture, progress);
    }

    public static void Preloader(Rect rect, Texture texture)
    {
        Preloader(rect, texture, Time.realtimeSinceStartup);
    }

    public static void Preloader(Rect rect)
    {
        Preloader(rect, UIResources.Preloader);
    }

    public static void Preloader(Rect rect, float width, Texture texture)
    {
        Preloader(rect, width, texture, Time.realtimeSinceStartup);
    }



    public static void DefaultButtons()
    {
        GUISkin GS = UIResources.CommonSkin;
        // Changes the shared CommonSkin in place, so every later button using it has these
        // backgrounds until another of these methods runs.
        GS.button.normal.background = (Texture2D)UIResources.Button;
        GS.button.hover.background = (Texture2D)UIResources.ButtonHover;
        GS.button.active.background = (Texture2D)UIResources.Button;
    }

    public static void GreenButtons()
    {
        GUISkin GS = UIResources.CommonSkin;
        GS.button.normal.background = (Texture2D)UIResources.GreenButton;
        GS.button.hover.background = (Texture2D)UIResources.GreenButtonHover;
        GS.button.active.background = (Texture2D)UIResources.GreenButton;
    }

    public static void RedButtons()
    {
        GUISkin GS = UIResources.CommonSkin;
        GS.button.normal.background = (Texture2D)UIResources.RedButton;
        GS.button.hover.background = (Texture2D)UIResources.RedButtonHover;
        GS.button.active.background = (Texture2D)UIResources.RedButton;
    }

    public static void BlueButtons()
    {
        GUISkin GS = UIResources.CommonSkin;
        GS.button.normal.background = (Texture2D)UIResources.BlueButton;
        GS.button.hover.background = (Texture2D)UIResources.BlueButtonHover;
        GS.button.active.background = (Texture2D)UIResources.BlueButton;
    }

    public static Vector2 GetCursorPosition()
    {
        // Input measures y from the bottom and GUI from the top; with a 1080 px screen, a mouse at
        // y = 100 gives 980.
        return new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
    }
    #endregion
}
