/*
 * Draws a centered window each GUI frame. Window holds size, padding, menus and an easing scale
 * and opacity, and its Draw wraps a caller callback between Begin and End. Begin centers a Width
 * by Height rect on the screen and has a WindowRenderer lay out padding, menu bars, header and
 * frame around it and draw them. Begin then opens a GUI clip on the padding rect, which End
 * closes. The renderer walks the menu arrays through WindowControlRenderer objects, each placed at
 * a running point and returning the space it used.
 */
using System;
using UnityEngine;

namespace Forge
{
    public class Window
    {
        public const float DefaultPadding = 8.0f;

        public static readonly WindowRenderer DefaultRenderer = new WindowRenderer();

        /// <summary>
        /// Last value given to PushState; it starts at 0, so PushState(0) on a new window does not
        /// restart the intro.
        /// </summary>
        private int state;

        public WindowRenderer Renderer { get; set; } = DefaultRenderer;

        public string Title { get; set; }
        public Action OnClose { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }

        /// <summary>
        /// Content plus padding on both sides: Width 400 with Padding 8 gives 416.
        /// </summary>
        public float ContentWidth => Width + Padding * 2;
        public float ContentHeight => Height + Padding * 2;

        public Rect BaseRect => new Rect(0, 0, Width, Height);
        public Rect ContentRect => new Rect(0, 0, ContentWidth, ContentHeight);

        public float Opacity { get; set; }
        public float Scale { get; set; }
        public float Padding { get; set; } = DefaultPadding;
        public bool Enabled { get; set; } = true;

        /// <summary>
        /// Empty by default; the renderer skips menus whose array is null or empty.
        /// </summary>
        public MenuItem[] MenuItems = new MenuItem[0];
        public MenuItem[] SideMenuItems = new MenuItem[0];

        /// <summary>
        /// Field initializers run before this body, so onCreate sees the default renderer, padding
        /// and Enabled value.
        /// </summary>
        public Window(Action<Window> onCreate = null)
        {
            onCreate?.Invoke(this);
        }

        public Window(string Title, int Width, int Height, Action<Window> onCreate = null)
        {
            this.Title = Title;
            this.Width = Width;
            this.Height = Height;
            onCreate?.Invoke(this);
        }

        public void Draw(Action<Window> onDraw = null)
        {
            // Left pointing at this window after Draw returns.
            FGUI.CurrentWindow = this;

            Animate();

            var old = GUI.enabled;
            var oldOpacity = FGUI.Opacity;
            var oldTextOpacity = FGUI.TextOpacity;

            // When Enabled is false, GUI input is off for everything this window draws; the old
            // value is restored below.
            GUI.enabled = Enabled;

            Vector2 center = new Vector2(Screen.width / 2, Screen.height / 2);

            // Scale is rounded to hundredths, so 0.987 becomes 0.99, and is applied around the
            // screen center.
            FGUI.Resize(Mathf.Round(Scale * 100f) / 100f, center);
            FGUI.Opacity = Opacity;
            // Text fades in much later than the box: opacity 0.9 gives a text opacity of about
            // 0.21.
            FGUI.TextOpacity = Mathf.Pow(Opacity, 15f);

            // onDraw runs inside the clip that Begin opens, so its coordinates start at the
            // padding rect's corner; End must follow to close the clip.
            Begin();
            onDraw?.Invoke(this);
            End();

            // Restores the saved FGUI values and undoes the resize, in reverse order of setting.
            FGUI.Opacity = oldOpacity;
            FGUI.TextOpacity = oldTextOpacity;
            FGUI.UndoResize();

            GUI.enabled = old;
        }

        private void Begin()
        {
            // Integer division happens before conversion to float: screen width 1921 and Width 400
            // give x 760.
            float x = (Screen.width - Width) / 2;
            float y = (Screen.height - Height) / 2;

            Rect win = new Rect(x, y, Width, Height);

            // A null Renderer falls back to the shared DefaultRenderer.
            var renderer = Renderer ?? DefaultRenderer;
            renderer.CreateLayout(this, win);
            renderer.Draw();

            GUI.BeginClip(renderer.GetPaddingRect());
        }

        private void End()
        {
            GUI.EndClip();
        }

        /// <summary>
        /// Unscaled time keeps easing when the time scale is zero. At 60 frames per second the step
        /// is about 0.083, closing about 8 percent of the gap to 1 each frame. Scale and Opacity
        /// start at 0, so a new window grows and fades in.
        /// </summary>
        public void Animate()
        {
            float step = Time.unscaledDeltaTime * 5f;
            Scale = Mathf.Lerp(Scale, 1f, step);
            Opacity = Mathf.Lerp(Opacity, 1f, step);

            Scale = Mathf.Clamp01(Scale);
            Opacity = Mathf.Clamp01(Opacity);
        }

        /// <summary>
        /// Only a change of state restarts the intro: opacity drops to 0 and scale to a third, then
        /// Animate eases them back.
        /// </summary>
        public void PushState(int state)
        {
            if (this.state != state)
            {
                Opacity = 0;
                Scale = 0.33f;
                this.state = state;
            }
        }

        /// <summary>
        /// Offsets by Padding so a rect at (0,0) inside onDraw lands on the content corner, not the
        /// padding corner.
        /// </summary>
        public Rect Rect(float x, float y, float width, float height)
        {
            return new Rect(x + Padding, y + Padding, width, height);
        }
    }

    /// <summary>
    /// Lays out and draws a window frame. Layout is stored per call and DefaultRenderer is shared,
    /// so CreateLayout must run right before each Draw.
    /// </summary>
    public class WindowRenderer
    {
        public FGUIStyle style = FGUIStyles.Box;
        /// <summary>
        /// A null shadowStyle turns the shadow off in Draw.
        /// </summary>
        public FGUIStyle shadowStyle = FGUIStyles.BoxShadow;
        public GUIStyle windowHeader = FGUIStyles.WindowHeader;
        public GUIStyle closeButton = FGUIStyles.WindowButton;
        public GUIStyle menuButton = FGUIStyles.WindowButton;
        public GUIStyle sideMenuButton = FGUIStyles.WindowSideButton;
        public DynamicResource<Texture> closeTexture = UIResources.CloseDark;
        /// <summary>
        /// Used for items whose CustomRenderer is null.
        /// </summary>
        public WindowControlRenderer<MenuItem> MenuItemRenderer = new MenuItemRenderer();
        public WindowControlRenderer<MenuItem> SideMenuItemRenderer = new SideMenuItemRenderer();

        /// <summary>
        /// Header band height, which is also the side of the square close button.
        /// </summary>
        private float headerHeight = 45f;

        private Vector2 MenuItemSize = new Vector2(100, 24);
        private Vector2 SideMenuItemSize = new Vector2(150, 40);

        private Window window;
        private Rect contentRect;
        private Rect paddingRect;
        private Rect winRect;
        private Rect menuRect;
        private Rect sideMenuRect;

        /// <summary>
        /// Grows the content rect outward in steps: padding, a 24-pixel menu bar above, a 150-pixel
        /// side menu on the left, then the 45-pixel header. With both menus, padding 8 and content
        /// (760, 390, 400, 300), this gives padding (827, 394, 416, 316), menu (827, 370, 416, 24),
        /// side (677, 370, 150, 340) and window (677, 325, 566, 385).
        /// </summary>
        public virtual void CreateLayout(Window window, Rect contentRect)
        {
            this.window = window;
            this.contentRect = contentRect;
            float padding = window.Padding;
            float padding2 = padding * 2;

            float x = contentRect.x;
            float y = contentRect.y;
            float width = contentRect.width;
            float height = contentRect.height;

            if (window.MenuItems != null && window.MenuItems.Length > 0)
            {
                // Half-size shifts keep content and menu bars centered on the original rect; the
                // header is added above without any shift.
                y += MenuItemSize.y / 2;
            }

            if (window.SideMenuItems != null && window.SideMenuItems.Length > 0)
            {
                x += SideMenuItemSize.x / 2;
            }

            x -= padding;
            y -= padding;

            width += padding2;
            height += padding2;

            paddingRect = new Rect(x, y, width, height);

            // The side menu is built after the menu bar, so it spans the bar's height too. Without
            // items, a menu rect keeps its previous value, which DrawMenu never uses because it
            // then draws nothing.
            if (window.MenuItems != null && window.MenuItems.Length > 0)
            {
                y -= MenuItemSize.y;
                height += MenuItemSize.y;
                menuRect = new Rect(x, y, width, MenuItemSize.y);
            }

            if (window.SideMenuItems != null && window.SideMenuItems.Length > 0)
            {
                x -= SideMenuItemSize.x;
                width += SideMenuItemSize.x;
                sideMenuRect = new Rect(x, y, SideMenuItemSize.x, height);
            }

            y -= headerHeight;
            height += headerHeight;

            winRect = new Rect(x, y, width, height);
        }

        public virtual void Draw()
        {
            FGUI.Box(winRect, (shadowStyle != null), style, shadowStyle);

            GUI.Label(new Rect(winRect.x, winRect.y, winRect.width, headerHeight), window.Title, windowHeader);

            // The close button sits at the right end of the header, inset by the frame's corner
            // radius.
            if (window.OnClose != null && GUI.Button(new Rect(winRect.x + winRect.width - headerHeight - style.BorderRadius, winRect.y, headerHeight, headerHeight), closeTexture.Get(), closeButton))
            {
                window.OnClose();
            }

            FGUI.DrawColor(new Rect(winRect.x, winRect.y + headerHeight - 1, winRect.width, 1), style.BorderColor);

            DrawMenu(menuRect, MenuItemSize, Vector2.right, window.MenuItems, MenuItemRenderer, (rect) =>
            {
                FGUI.DrawColor(new Rect(rect.x, rect.y + rect.height, rect.width, 1), style.BorderColor);
            });

            // Vector2.up is (0, 1) and GUI y grows downward, so side items stack down the side
            // rect.
            DrawMenu(sideMenuRect, SideMenuItemSize, Vector2.up, window.SideMenuItems, SideMenuItemRenderer, (rect) =>
            {
                FGUI.DrawColor(new Rect(rect.x + rect.width - 1, rect.y, 1, rect.height), style.BorderColor);
            });
        }

        /// <summary>
        /// Each item's renderer gets a slot of the default size at the running point, and the point
        /// then advances along direction by the returned width or height. Renderers are reused
        /// across items, so layout comes right before each Draw. OnDraw runs only when there is at
        /// least one item.
        /// </summary>
        private void DrawMenu(Rect rect, Vector2 size, Vector2 direction, MenuItem[] items, WindowControlRenderer<MenuItem> defaultRenderer, Action<Rect> OnDraw = null)
        {
            if (items == null)
            {
                return;
            }

            if (items.Length > 0)
            {
                Vector2 point = new Vector2(rect.x, rect.y);
                foreach (var item in items)
                {
                    var renderer = item.CustomRenderer ?? defaultRenderer;
                    renderer.CreateLayout(window, new Rect(point, size));
                    var r = renderer.Draw(item);

                    // Horizontal example: items measured 60 and 80 wide put the second at x + 60
                    // and leave the point at x + 140.
                    point += new Vector2(r.width * direction.x, r.height * direction.y);
                }

                OnDraw?.Invoke(rect);
            }
        }

        public Rect GetContentRect() => contentRect;
        public Rect GetPaddingRect() => paddingRect;
        public Rect GetWindowRect() => winRect;
    }

    /// <summary>
    /// CreateLayout stores the window and slot; Draw returns the rect it actually used so DrawMenu
    /// can advance.
    /// </summary>
    public class WindowControlRenderer<T>
    {
        protected Rect mainRect;
        protected Window window;

        public virtual void CreateLayout(Window source, Rect rect)
        {
            window = source;
            mainRect = rect;
        }

        public virtual Rect Draw(T source)
        {
            GUI.Button(mainRect, source.ToString());
            return mainRect;
        }
    }

    public class MenuItemRenderer : WindowControlRenderer<MenuItem>
    {
        /// <summary>
        /// Width comes from the text measured in the window renderer's menuButton style; height
        /// stays the slot's 24.
        /// </summary>
        public override Rect Draw(MenuItem item)
        {
            GUIContent content = new GUIContent(item.Text);
            GUIStyle style = window.Renderer.menuButton;
            var size = style.CalcScreenSize(style.CalcSize(content));
            Rect rect = new Rect(mainRect.x, mainRect.y, size.x, mainRect.height);

            if (item.Selected)
            {
                FGUI.Draw(rect, style.hover.background);
            }

            // Disables only this item's button and then restores GUI.enabled, so the next item
            // starts from the window's setting.
            var old = GUI.enabled;
            GUI.enabled = item.Enabled;
            if (GUI.Button(rect, content, style))
            {
                item.OnClick?.Invoke();
            }
            GUI.enabled = old;
            // A 2-pixel underline in the text color marks hover or selection; Selected is
            // evaluated again here.
            if (rect.Hover() || item.Selected)
            {
                FGUI.DrawColor(new Rect(rect.x, rect.y + rect.height - 2, rect.width, 2), style.normal.textColor);
            }

            return rect;
        }
    }

    public class SideMenuItemRenderer : WindowControlRenderer<MenuItem>
    {
        public override Rect Draw(MenuItem item)
        {
            GUIContent content = new GUIContent(item.Text);
            GUIStyle style = window.Renderer.sideMenuButton;
            var rect = mainRect;

            // The shared style's left padding is reset for each item: an icon reserves a square as
            // wide as the row, otherwise it matches the right padding.
            style.padding.left = item.Icon == null ? style.padding.right : (int)rect.height;

            if (item.Selected)
            {
                FGUI.Draw(rect, style.hover.background);
            }

            var old = GUI.enabled;
            GUI.enabled = item.Enabled;
            if (GUI.Button(rect, content, style))
            {
                item.OnClick?.Invoke();
            }
            GUI.enabled = old;
            if (item.Icon != null)
            {
                // The icon is half the row height and centered in the left square: a 40-pixel row
                // gives a 20-pixel icon 10 pixels in from the left and top.
                float size = rect.height / 2f;
                FGUI.Draw(new Rect(rect.x + size / 2f, rect.y + size / 2f, size, size), item.Icon);
            }
            if (rect.Hover() || item.Selected)
            {
                FGUI.DrawColor(new Rect(rect.x + rect.width - 5, rect.y, 4, rect.height), style.normal.textColor);
            }

            // Always reports the full slot, so side items are spaced by their fixed height.
            return mainRect;
        }
    }
}
