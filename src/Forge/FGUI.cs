/*
 * Static immediate-mode drawing helpers on top of Unity IMGUI: boxes with rounded corners
 * assembled from sprite slices, coloured and styled buttons, outlined labels, scroll views with
 * custom scrollbars, virtualised lists, tooltips, GUI scaling and texture drawing. Calls must come
 * from OnGUI, since they read GUI.color, GUI.matrix, Event.current and the current clip. Shared
 * style objects and the reused GUIContent fields are changed for the length of one call and set
 * back before it returns. Tooltip only queues a request during the frame; DrawTooltips later draws
 * the last one queued. ListScrollView measures its content height on each call and stores it in
 * ScrollState for the next call, and Resize and UndoResize are meant to be called as a pair.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Forge
{
    public class FGUI
    {
        /// <summary>
        /// Reused by the Texture and string Button overloads; each clears the fields it does not
        /// set, so no text or image carries over from an earlier call.
        /// </summary>
        private static readonly GUIContent tempContent = new GUIContent();
        public static float Scale { get; private set; } = 1f;
        /// <summary>
        /// The GUI.matrix saved by Resize before any scaling, put back by UndoResize.
        /// </summary>
        private static Matrix4x4 ScaleMatrix;

        #region 绘制

        /// <summary>
        /// Negative sizes are flipped first, and the shadow copy is drawn 8 px right and 8 px down
        /// before the main box so the box covers all but its offset edge.
        /// </summary>
        public static void Box(Rect rect, bool shadow = true, FGUIStyle style = null, FGUIStyle shadowStyle = null)
        {
            rect = NormalizeRect(rect);
            style = style == null ? FGUIStyles.Box : style;
            shadowStyle = shadowStyle == null ? FGUIStyles.BoxShadow : shadowStyle;
            if (shadow)
            {
                DrawBox(new Rect(rect.x + 8, rect.y + 8, rect.width, rect.height), shadowStyle);
            }
            DrawBox(rect, style);
        }

        public static void DrawBox(Rect rect, FGUIStyle style)
        {
            DrawBox(rect, style, GUI.color);
        }

        /// <summary>
        /// Builds the box in nine pieces: a centre inset by the radius, four corners taken as
        /// quarters of one corner sprite, and top, bottom, left and right edges. The radius is
        /// capped at half the shorter side; a 100x40 rect with BorderRadius 30 uses radius 20,
        /// which leaves a 60x0 centre.
        /// </summary>
        public static void DrawBox(Rect rect, FGUIStyle style, Color color)
        {
            var min = Mathf.Min(rect.width, rect.height) / 2;
            var radius = Mathf.Min(style.BorderRadius, min);
            var doubleRadius = radius * 2;
            Draw(new Rect(rect.x + radius, rect.y + radius, rect.width - doubleRadius, rect.height - doubleRadius), style.GetMainSprite(), color);
            if (radius > 0)
            {
                var sprites = style.GetSprites((int)radius);
                var corner = sprites.corner;
                var top = sprites.top;
                var left = sprites.left;
                var rw = rect.width - radius;
                var rh = rect.height - radius;
                // Unity texture coordinates start at the bottom left, so (0, 0.5, 0.5, 0.5) is the
                // upper-left quarter of the corner sprite, used for the top-left corner; the other
                // three pick their matching quarters.
                Draw(new Rect(rect.x, rect.y, radius, radius), corner, new Rect(0, 0.5f, 0.5f, 0.5f), color);
                Draw(new Rect(rect.x + rw, rect.y, radius, radius), corner, new Rect(0.5f, 0.5f, 0.5f, 0.5f), color);
                Draw(new Rect(rect.x, rect.y + rh, radius, radius), corner, new Rect(0, 0, 0.5f, 0.5f), color);
                Draw(new Rect(rect.x + rw, rect.y + rh, radius, radius), corner, new Rect(0.5f, 0, 0.5f, 0.5f), color);

                Draw(new Rect(rect.x + radius, rect.y, rect.width - doubleRadius, radius), top, color);
                // The bottom edge reuses the top sprite with a negative height and the right edge
                // reuses the left sprite with a negative width, which draws each one mirrored onto
                // the far side.
                Draw(new Rect(rect.x + radius, rect.y + rh + radius, rect.width - doubleRadius, -radius), top, color);
                Draw(new Rect(rect.x, rect.y + radius, radius, rect.height - doubleRadius), left, color);
                Draw(new Rect(rect.x + rw + radius, rect.y + radius, -radius, rect.height - doubleRadius), left, color);
            }
        }

        public static bool Button(Rect rect, Texture content, FGUIStyle backStyle = null, GUIStyle style = null)
        {
            tempContent.image = content;
            tempContent.text = null;
            tempContent.tooltip = null;
            return Button(rect, tempContent, backStyle, style);
        }

        public static bool Button(Rect rect, string content, FGUIStyle backStyle = null, GUIStyle style = null)
        {
            tempContent.image = null;
            tempContent.text = content;
            tempContent.tooltip = null;
            return Button(rect, tempContent, backStyle, style);
        }

        /// <summary>
        /// The background state comes from hovering the rect while GUI is enabled, becoming Active
        /// while the left mouse button is held. The background is drawn first, so the GUI.Button
        /// label appears over it, and the click result comes only from GUI.Button.
        /// </summary>
        public static bool Button(Rect rect, GUIContent content, FGUIStyle backStyle = null, GUIStyle style = null)
        {
            style = style == null ? FGUIStyles.ButtonFront : style;
            backStyle = backStyle == null ? FGUIStyles.ButtonBack : backStyle;
            var type = FGUIStyleState.Default;
            if (UI.Hover(rect) && GUI.enabled)
            {
                type = FGUIStyleState.Hover;
                if (Input.GetKey(KeyCode.Mouse0))
                {
                    type = FGUIStyleState.Active;
                }
            }
            backStyle.Draw(rect, type);
            return GUI.Button(rect, content, style);
        }

        public static bool Button(Rect rect, string content, ButtonStyle style)
        {
            tempContent.image = null;
            tempContent.text = content;
            tempContent.tooltip = null;
            return Button(rect, tempContent, style);
        }
        public static bool Button(Rect rect, Texture content, ButtonStyle style)
        {
            tempContent.image = content;
            tempContent.text = null;
            tempContent.tooltip = null;
            return Button(rect, tempContent, style);
        }

        /// <summary>
        /// Works out colours from the flags, writes them into the shared FGUIStyles button styles,
        /// draws through the FGUIStyle overload, then writes the saved colours back so other
        /// callers see the styles unchanged.
        /// </summary>
        public static bool Button(Rect rect, GUIContent content, ButtonStyle style)
        {
            var isModern = style.HasFlag(ButtonStyle.Modern);
            var isFill = style.HasFlag(ButtonStyle.Fill);

            var frontStyle = isModern ? FGUIStyles.ModernButtonFront : FGUIStyles.ButtonFront;
            var backStyle = isModern ? FGUIStyles.ModernButtonBack : FGUIStyles.ButtonBack;
            var mainColor = backStyle.MainColor;
            var hoverColor = backStyle.HoverColor;
            var activeColor = backStyle.ActiveColor;
            var borderColor = backStyle.BorderColor;
            var textColor = frontStyle.normal.textColor;
            var textHColor = frontStyle.hover.textColor;
            var textAColor = frontStyle.active.textColor;

            #region 样式解析
            var backColor = mainColor;
            var backColorHover = mainColor;
            var borderColor_ = borderColor;
            var textColor_ = textColor;

            // Filled buttons get coloured background, hover and text colours; outline buttons get
            // a transparent background with the colour moved to the text, while the border takes
            // the colour in both cases.
            void setAll(Color main, Color hover, Color border, Color fore)
            {
                if (isFill)
                {
                    backColor = main;
                    backColorHover = hover;

                    borderColor_ = border;
                    textColor_ = fore;
                }
                else
                {
                    backColor = FGUIColors.Transparent;
                    backColorHover = FGUIColors.TransparentHover;

                    borderColor_ = border;
                    textColor_ = main;
                }

            }

            // The None and Transparent flags win over every colour flag.
            if (style.HasFlag(ButtonStyle.None) || style.HasFlag(ButtonStyle.Transparent))
            {
                // Forcing the fill branch keeps the background transparent and gives gray text
                // even when Fill was not passed.
                isFill = true;
                setAll(FGUIColors.Transparent, FGUIColors.TransparentHover, FGUIColors.Transparent, FGUIColors.Gray);
            }
            //Default
            else
            {
                // The colour checks all run in turn, so when several colour flags are set the last
                // match wins; Red combined with Green gives green.
                if (style.HasFlag(ButtonStyle.Default) || style.HasFlag(ButtonStyle.Secondary) || style.HasFlag(ButtonStyle.SecondaryMini) || style.HasFlag(ButtonStyle.GrayButton) || style.HasFlag(ButtonStyle.GrayButtonX))
                {
                    setAll(FGUIColors.Gray, FGUIColors.GrayHover, FGUIColors.Gray, FGUIColors.White);
                }
                if (style.HasFlag(ButtonStyle.Light))
                {
                    setAll(FGUIColors.LightGray, FGUIColors.LightGrayHover, FGUIColors.LightGray, FGUIColors.Gray);
                }
                if (style.HasFlag(ButtonStyle.Orange) || style.HasFlag(ButtonStyle.Primary))
                {
                    setAll(FGUIColors.Orange, FGUIColors.OrangeHover, FGUIColors.Orange, FGUIColors.White);
                }
                if (style.HasFlag(ButtonStyle.Red))
                {
                    setAll(FGUIColors.Red, FGUIColors.RedHover, FGUIColors.Red, FGUIColors.White);
                }
                if (style.HasFlag(ButtonStyle.Green) || style.HasFlag(ButtonStyle.Positive))
                {
                    setAll(FGUIColors.Green, FGUIColors.GreenHover, FGUIColors.Green, FGUIColors.White);
                }
                if (style.HasFlag(ButtonStyle.Blue) || style.HasFlag(ButtonStyle.Sky))
                {
                    setAll(FGUIColors.Blue, FGUIColors.BlueHover, FGUIColors.Blue, FGUIColors.White);
                }
                if (style.HasFlag(ButtonStyle.White) || style.HasFlag(ButtonStyle.SlimWhite))
                {
                    setAll(FGUIColors.White, FGUIColors.WhiteHover, FGUIColors.White, FGUIColors.White);
                }
            }
            #endregion

            backStyle.MainColor = backColor;
            backStyle.HoverColor = backColorHover;
            // Active takes the plain background colour, so pressing shows no separate shade.
            backStyle.ActiveColor = backColor;
            backStyle.BorderColor = borderColor_;
            frontStyle.normal.textColor = textColor_;
            frontStyle.hover.textColor = textColor_;
            // All three text states get the same colour, so the text does not change on hover or
            // press.
            frontStyle.active.textColor = textColor_;


            var clicked = Button(rect, content, backStyle, frontStyle);

            backStyle.MainColor = mainColor;
            backStyle.HoverColor = hoverColor;
            backStyle.ActiveColor = activeColor;
            backStyle.BorderColor = borderColor;
            frontStyle.normal.textColor = textColor;
            frontStyle.hover.textColor = textHColor;
            frontStyle.active.textColor = textAColor;

            return clicked;
        }

        public static void Label(Rect rect, string text)
        {
            GUI.Label(rect, text);
        }
        public static void Label(Rect rect, string text, GUIStyle style)
        {
            GUI.Label(rect, text, style);
        }
        public static void Label(Rect rect, string text, Color color)
        {
            Label(rect, text, GUI.skin.label, color);
        }
        /// <summary>
        /// Swaps the style's normal text colour only for this one draw and then restores it,
        /// because the GUIStyle passed in may be shared, as GUI.skin.label is.
        /// </summary>
        public static void Label(Rect rect, string text, GUIStyle style, Color color)
        {
            var temp = style.normal.textColor;
            style.normal.textColor = color;
            GUI.Label(rect, text, style);
            style.normal.textColor = temp;
        }

        /// <summary>
        /// Shared by CalcHeight and CalcSize instead of building a GUIContent for each measurement.
        /// </summary>
        private static readonly GUIContent TempGUIContent = new GUIContent();
        public static float CalcHeight(GUIStyle style, String text, float width)
        {
            TempGUIContent.text = text;
            TempGUIContent.tooltip = null;
            TempGUIContent.image = null;
            return style.CalcHeight(TempGUIContent, width);
        }

        public static Vector2 CalcSize(GUIStyle style, String text)
        {
            TempGUIContent.text = text;
            TempGUIContent.tooltip = null;
            TempGUIContent.image = null;
            return style.CalcSize(TempGUIContent);
        }

        public static void LabelOutline(Rect rect, string text, Color color, int strength = 1)
        {
            LabelOutline(rect, text, GUI.skin.label, color, strength);
        }
        /// <summary>
        /// Draws only the outline in the given colour, as copies of the text shifted around the
        /// edge of a square `strength` pixels from the original; the caller draws the main text on
        /// top.
        /// </summary>
        public static void LabelOutline(Rect rect, string text, GUIStyle style, Color color, int strength = 1)
        {
            var temp = style.normal.textColor;
            style.normal.textColor = color;
            // Left and right columns, corners included: for strength 1 this is x-1 and x+1 at y-1,
            // y and y+1, which is six copies.
            for (var v1 = -strength; v1 <= strength; v1++)
            {
                GUI.Label(new Rect(rect.x - strength, rect.y + v1, rect.width, rect.height), text, style);
                GUI.Label(new Rect(rect.x + strength, rect.y + v1, rect.width, rect.height), text, style);
            }

            // Top and bottom rows without the corners already drawn, so strength 1 adds 2 copies,
            // 8 in all.
            for (var v2 = -strength + 1; v2 <= strength - 1; v2++)
            {
                GUI.Label(new Rect(rect.x + v2, rect.y - strength, rect.width, rect.height), text, style);
                GUI.Label(new Rect(rect.x + v2, rect.y + strength, rect.width, rect.height), text, style);
            }
            style.normal.textColor = temp;
        }

        /// <summary>
        /// The offset is zero or negative, meaning content is shifted up and left by that much.
        /// Content is drawn with the incoming offset first; wheel and drag input then give a new,
        /// clamped offset that the caller must pass back in on the next call.
        /// </summary>
        public static Vector2 ScrollView(Rect rect, Vector2 offset, Rect viewRect, Action<Vector2> onDraw)
        {
            // Positive offsets are cut to zero, since content may not be pushed past its top or
            // left edge.
            if (offset.x > 0)
            {
                offset.Set(0, offset.y);
            }
            if (offset.y > 0)
            {
                offset.Set(offset.x, 0);
            }

            var thumb = FGUIStyles.ScrollThumb;

            var barThickness = 5f;
            var width = viewRect.width;
            var height = viewRect.height;

            // Content smaller than the view is treated as the same size as the view, so nothing
            // scrolls on that axis.
            if (width < rect.width)
            {
                width = rect.width;
            }
            if (height < rect.height)
            {
                height = rect.height;
            }

            var _displayX = width > rect.width;
            var _displayY = height > rect.height;
            GUI.BeginClip(rect, offset, Vector2.zero, false);

            // onDraw receives the offset in use and draws in content coordinates inside the clip.
            onDraw.Invoke(offset);
            GUI.EndClip();

            if (_displayX || _displayY)
            {
                if (width != 0 && height != 0)
                {
                    //判断滚轮事件
                    if (UI.Hover(rect) && Event.current.type == EventType.ScrollWheel)
                    {
                        if (Event.current.delta.y != 0)
                        {
                            // Each wheel step moves 10 px, or 30 px on WebGL.
                            var multip = 10f;
                            if (Application.platform == RuntimePlatform.WebGLPlayer)
                            {
                                multip = 30f;
                            }
                            offset -= new Vector2(0, Event.current.delta.y * multip);
                        }
                        // The wheel event is consumed whenever it occurs over the view, even with
                        // no vertical delta, so any outer scroll view does not also react.
                        Event.current.Use();
                    }

                    // Converts to a positive distance scrolled and clamps it to 0..content-view;
                    // with view 100 and content 400 an offset of -350 becomes 300.
                    var pos_x = -offset.x;
                    var pos_y = -offset.y;

                    if (pos_x < 0)
                    {
                        pos_x = 0;
                    }
                    if (pos_y < 0)
                    {
                        pos_y = 0;
                    }

                    if (pos_x > width - rect.width)
                    {
                        pos_x = width - rect.width;
                    }
                    if (pos_y > height - rect.height)
                    {
                        pos_y = height - rect.height;
                    }

                    if (_displayX)
                    {
                        // The bar returns a new distance while it is being dragged, so the clamp
                        // above applies only on the next call.
                        pos_x = DrawScrollBar(1, new Rect(rect.x, rect.y + rect.height - barThickness, rect.width, barThickness), pos_x, rect.width, width, thumb);
                    }

                    if (_displayY)
                    {
                        pos_y = DrawScrollBar(-1, new Rect(rect.x + rect.width - barThickness, rect.y, barThickness, rect.height), pos_y, rect.height, height, thumb);
                    }

                    offset = new Vector2(-pos_x, -pos_y);
                }
            }
            else
            {
                // With nothing overflowing the view, the offset is reset to zero.
                offset = Vector2.zero;
            }

            return offset;
        }

        /// <summary>
        /// calcViewRect runs on every call, and its result is used as the content size with the
        /// content placed at the origin.
        /// </summary>
        public static Vector2 ScrollView(Rect rect, Vector2 offset, Action<Vector2> onDraw, Func<Vector2> calcViewRect)
        {
            var bodyRect = new Rect(Vector2.zero, calcViewRect.Invoke());
            return ScrollView(rect, offset, bodyRect, onDraw);
        }

        /// <summary>
        /// Dir 1 is horizontal and -1 is vertical. Bar length is view²/content: a view of 100 and
        /// content of 400 gives a 25 bar.
        /// </summary>
        public static float DrawScrollBar(int dir, Rect rect, float offset, float viewLength, float contentLength, FGUIStyle style)
        {
            var factor = viewLength / contentLength;
            var length = viewLength * factor;

            var barSize = Vector2.zero;
            if (dir == 1)
            {
                barSize = new Vector2(length, rect.height);
            }

            if (dir == -1)
            {
                barSize = new Vector2(rect.width, length);
            }

            // The bar sits at the same fraction of the track as the offset is of the content: view
            // 100, content 400 and offset 300 give a 25 px bar at 75 px, ending at the track end.
            var ratio = offset / contentLength;
            Vector2 barOffset = Vector2.zero;
            if (dir == 1)
            {
                barOffset = new Vector2(rect.width * ratio, 0);
            }
            if (dir == -1)
            {
                barOffset = new Vector2(0, rect.height * ratio);
            }
            barOffset += new Vector2(rect.x, rect.y);
            var barRect = new Rect(barOffset, barSize);

            //测试鼠标进入范围
            var type = FGUIStyleState.Default;
            // Hover and press are tested against the whole track, so pressing anywhere on it jumps
            // the bar there.
            if (UI.Hover(rect))
            {
                type = FGUIStyleState.Hover;

                if (Input.GetKey(KeyCode.Mouse0))
                {
                    type = FGUIStyleState.Active;
                    // ScreenToGUIRect of a rect at the screen origin gives the screen origin in
                    // GUI space, and its x and y are added to the cursor position before the track
                    // position is subtracted.
                    var mousePosition = UI.GetCursorPosition();
                    var sca = GUIUtility.ScreenToGUIRect(new Rect(0, 0, 100, 100));
                    var p = new Vector2(mousePosition.x - rect.x + sca.x, mousePosition.y - rect.y + sca.y);
                    if (dir == 1)
                    {
                        // Centres the bar on the cursor and scales back to content units: with the
                        // cursor 50 px along, a 25 px bar and a ratio of 4 the offset is
                        // (50-12.5)*4 = 150. The result is not clamped here.
                        offset = (p.x - barRect.width / 2) * contentLength / viewLength;
                    }
                    if (dir == -1)
                    {
                        offset = ((p.y - barRect.height / 2) * contentLength / viewLength);
                    }
                }
            }

            style.Draw(barRect, type);

            return offset;
        }


        /// <summary>
        /// Given to the item callback: the item, the slot proposed for it in content space, and the
        /// rect of the whole content.
        /// </summary>
        public struct ItemState<T>
        {
            public T item;
            public Rect rect;
            public Rect bodyRect;
        }

        /// <summary>
        /// Lays the items out vertically one after another inside a ScrollView and calls
        /// onItemRender only for items whose slot reaches into the visible area. An item's callback
        /// may return a different rect, and its height sets where the next item goes; items that
        /// are not drawn take elementSize.y. The optional pre and post callbacks add their returned
        /// heights before and after the items.
        /// </summary>
        public static void ListScrollView<T>(Rect mainRect, ref Vector2 scrollOffset, Vector2 elementSize, IEnumerable<T> items, Func<ItemState<T>, Rect> onItemRender, Func<Rect, Rect> onPreRender = null, Func<Rect, Rect> onPostRender = null)
        {
            // The content height comes from ScrollState under this mainRect, with 0 as the
            // fallback, and is the value stored at the end of an earlier call, so a change in
            // content size shows up in the scroll range one call later.
            var offset = ScrollState.Pop(mainRect, 0f);
            // The visible area in screen space, taken outside the clip, so that ContainsRect
            // inside the clip can compare item corners that already include the scroll offset.
            var globalRect = new Rect(GUIUtility.GUIToScreenPoint(mainRect.position), mainRect.size);

            var bodyRect = new Rect(Vector2.zero, new Vector2(mainRect.width, offset));

            scrollOffset = ScrollView(mainRect, scrollOffset, bodyRect, (vec) =>
            {
                // The same variable that held the stored height is reset here to act as the layout
                // cursor; what it holds at the end is the new total height.
                offset = 0;

                if (onPreRender != null)
                {
                    var rect = onPreRender.Invoke(bodyRect);
                    offset += rect.height;
                }

                foreach (var item in items)
                {
                    var itemRect = new Rect(new Vector2(0, offset), elementSize);
                    // Only corners are tested: an item is drawn when at least one corner of its
                    // slot lies inside the visible screen rect.
                    if (ContainsRect(globalRect, itemRect))
                    {
                        itemRect = onItemRender.Invoke(new ItemState<T>()
                        {
                            item = item,
                            rect = itemRect,
                            bodyRect = bodyRect,
                        });
                    }
                    offset += itemRect.height;
                }

                if (onPostRender != null)
                {
                    var rect = onPostRender.Invoke(bodyRect);
                    offset += rect.height;
                }
            });

            // Stores the measured height under the Rect value, so a list whose rect moves or
            // resizes starts again from a new entry.
            ScrollState.Push(mainRect, offset);
        }

        #region 提示器
        public struct TooltipEntity
        {
            public Rect rect;
            public string text;
            public TooltipSide side;
            public int margin;
        }
        /// <summary>
        /// Content height of each ListScrollView, keyed by its Rect.
        /// </summary>
        private static readonly Dictionary<Rect, float> ScrollState = new Dictionary<Rect, float>();
        /// <summary>
        /// Tooltips asked for during the current frame, waiting for DrawTooltips.
        /// </summary>
        private static readonly List<TooltipEntity> TooltipBuffer = new List<TooltipEntity>();
        private static readonly Color TooltipBackColor = FGUIColors.Parse("#000A");
        private static readonly Color TooltipTextColor = FGUIColors.White;
        /// <summary>
        /// Queues a tooltip only when the rect is hovered and the text is non-empty, turning the
        /// rect into screen coordinates so it can be drawn later outside the caller's groups. It
        /// returns the hover state whether or not anything was queued.
        /// </summary>
        public static bool Tooltip(Rect rect, string text, TooltipSide side = TooltipSide.Top, int margin = 6)
        {
            var hovered = UI.Hover(rect);
            if (hovered && (!string.IsNullOrEmpty(text)))
            {
                TooltipBuffer.Add(new TooltipEntity()
                {
                    rect = new Rect(GUIUtility.GUIToScreenPoint(rect.position), rect.size),
                    text = text,
                    side = side,
                    margin = margin,
                });
            }
            return hovered;
        }

        /// <summary>
        /// Places the text box beside the target on the chosen side, separated by margin, then
        /// pushes it back onto the screen, keeping 4 px from every edge. Top with target
        /// (100,200,50,20), 40x18 text and margin 6 gives (105,176).
        /// </summary>
        public static void DrawTooltip(TooltipEntity tooltip)
        {
            //相对于相关矩阵的矩形
            var rect = tooltip.rect;
            //设置
            var side = tooltip.side;
            var margin = tooltip.margin;

            var style = FGUIStyles.LabelMiddleCenter;
            //文本矩形
            var textSize = style.CalcSize(new GUIContent(tooltip.text));
            var textRect = new Rect(0, 0, textSize.x, textSize.y);
            if (side == TooltipSide.Top)
            {
                textRect.position = new Vector2(rect.x + rect.width / 2 - textSize.x / 2, rect.y - textSize.y - margin);
            }
            if (side == TooltipSide.Bottom)
            {
                textRect.position = new Vector2(rect.x + rect.width / 2 - textSize.x / 2, rect.y + rect.height + margin);
            }
            if (side == TooltipSide.Left)
            {
                // Left and right placements start 15 px above the target's vertical centre instead
                // of using the text height.
                textRect.position = new Vector2(rect.x - textSize.x - margin, rect.y + rect.height / 2 - 15);
            }
            if (side == TooltipSide.Right)
            {
                textRect.position = new Vector2(rect.x + rect.width + margin, rect.y + rect.height / 2 - 15);
            }
            const int FINAL_MARGIN = 4;
            if (textRect.x < FINAL_MARGIN)
            {
                textRect.x = FINAL_MARGIN;
            }
            if (textRect.y < FINAL_MARGIN)
            {
                textRect.y = FINAL_MARGIN;
            }

            if (textRect.x + textRect.width > ScreenRect.width - FINAL_MARGIN)
            {
                textRect.x = ScreenRect.width - textRect.width - FINAL_MARGIN;
            }
            if (textRect.y + textRect.height > ScreenRect.height - FINAL_MARGIN)
            {
                textRect.y = ScreenRect.height - textRect.height - FINAL_MARGIN;
            }

            // The background reaches FINAL_MARGIN past the text on each side and has corners of
            // radius 4.
            DrawColor(new Rect(textRect.x - FINAL_MARGIN, textRect.y, textRect.width + FINAL_MARGIN * 2, textRect.height), TooltipBackColor, 4f);
            Label(textRect, tooltip.text, style, TooltipTextColor);
        }

        //绘制提示
        public static void DrawTooltips()
        {
            // Draws only the most recently queued tooltip, one per call. The others queued with it
            // are dropped, so none outlives its hover.
            if (TooltipBuffer.Count > 0)
            {
                DrawTooltip(TooltipBuffer[TooltipBuffer.Count - 1]);
                TooltipBuffer.Clear();
            }
        }
        #endregion
        #endregion



        #region 状态
        /// <summary>
        /// Set by callers; PushState forwards to it and does nothing while it is null.
        /// </summary>
        public static Window CurrentWindow { get; set; } = null;
        /// <summary>
        /// Reads and writes only the alpha of GUI.color, which tints everything drawn after it;
        /// TextOpacity does the same with GUI.contentColor, which affects content only.
        /// </summary>
        public static float Opacity
        {
            get
            {
                return GUI.color.a;
            }
            set
            {
                var co = GUI.color;
                GUI.color = new Color(co.r, co.g, co.b, value);
            }
        }
        public static float TextOpacity
        {
            get
            {
                return GUI.contentColor.a;
            }
            set
            {
                var co = GUI.contentColor;
                GUI.contentColor = new Color(co.r, co.g, co.b, value);
            }
        }
        /// <summary>
        /// The unscaled matrix is saved only while Scale is 1, so nested calls keep the first one
        /// for UndoResize. ScaleAroundPivot multiplies into the current GUI.matrix, so repeated
        /// calls compound, while Scale keeps only the last value.
        /// </summary>
        public static void Resize(float scale, Vector2 pivot)
        {
            if (Scale == 1f)
            {
                ScaleMatrix = GUI.matrix;
            }
            Scale = scale;
            GUIUtility.ScaleAroundPivot(new Vector2(scale, scale), pivot);
        }

        /// <summary>
        /// Does nothing unless Scale differs from 1; otherwise it puts back the matrix saved by
        /// Resize.
        /// </summary>
        public static void UndoResize()
        {
            if (Scale != 1f)
            {
                GUI.matrix = ScaleMatrix;
                Scale = 1f;
            }
        }
        /// <summary>
        /// Screen size in pixels; DrawTooltip uses it as the bounds for tooltips.
        /// </summary>
        public static Rect ScreenRect => new Rect(0, 0, Screen.width, Screen.height);
        #endregion

        #region 功能方法
        public static void PushState(int state)
        {
            if (CurrentWindow != null)
            {
                CurrentWindow.PushState(state);
            }
        }

        private static Texture2D whitePixel;
        private static Material blurMaterial;
        /// <summary>
        /// Created on first use and then shared; the DrawColor methods and DrawBlur draw with it.
        /// </summary>
        public static Texture2D GetWhitePixel()
        {
            if (whitePixel == null)
            {
                whitePixel = CreateColorPixel(Color.white);
            }
            return whitePixel;
        }
        public static Texture2D CreateColorPixel(Color color)
        {
            var texture = new Texture2D(1, 1);
            // Apply uploads the pixel to the GPU; without it the SetPixel change would not appear
            // when drawing.
            texture.wrapMode = TextureWrapMode.Repeat;
            texture.SetPixel(0, 0, color);
            texture.Apply();
            return texture;
        }

        public static void Draw(Rect rect, Texture texture, Color color)
        {
            // Stretches the texture over the rect, tinted by the colour, with alpha blending, no
            // border and no corner radius.
            GUI.DrawTexture(rect, texture, ScaleMode.StretchToFill, true, 0, color, 0, 0);
        }

        /// <summary>
        /// A null texture is skipped here, unlike the other overloads, which pass it straight to
        /// Unity.
        /// </summary>
        public static void Draw(Rect rect, Texture texture)
        {
            if (texture != null)
            {
                GUI.DrawTexture(rect, texture);
            }
        }

        /// <summary>
        /// DrawTextureWithTexCoords takes no colour, so the tint is applied by swapping GUI.color
        /// around the call and then restoring it.
        /// </summary>
        public static void Draw(Rect rect, Texture texture, Rect coords, Color color)
        {
            var temp = GUI.color;
            GUI.color = color;
            Draw(rect, texture, coords);
            GUI.color = temp;
        }
        public static void Draw(Rect rect, Texture texture, Rect coords)
        {
            GUI.DrawTextureWithTexCoords(rect, texture, coords);
        }

        public static void Draw(Rect rect, Texture texture, float radius, float borderWidth = 0f)
        {
            Draw(rect, texture, Color.white, radius, borderWidth);
        }

        /// <summary>
        /// Passes the radius and border width to Unity's DrawTexture, which draws the corners
        /// rounded and, with a border width above zero, only a border of that width.
        /// </summary>
        public static void Draw(Rect rect, Texture texture, Color color, float radius, float borderWidth = 0f)
        {
            GUI.DrawTexture(rect, texture, ScaleMode.StretchToFill, true, 0, color, borderWidth, radius);
        }

        public static void DrawBlur(Rect rect, int radius = 5)
        {
            if (blurMaterial == null)
            {
                // If the material is not found, nothing is drawn and the load is tried again on
                // the next call.
                blurMaterial = Resources.Load<Material>("FGUIBlur");
            }
            if (blurMaterial != null)
            {
                // Writes the blur radius into the shader's _Radius property before drawing the
                // white pixel over the rect.
                blurMaterial.SetInt("_Radius", radius);
                Graphics.DrawTexture(rect, GetWhitePixel(), blurMaterial);
            }
        }


        public static void DrawColor(Rect rect, Color color)
        {
            Draw(rect, GetWhitePixel(), color);
        }

        public static void DrawColor(Rect rect, Color color, float radius, float borderWidth = 0f)
        {
            Draw(rect, GetWhitePixel(), color, radius, borderWidth);
        }
        #endregion

        #region 基础
        /// <summary>
        /// Turns a rect with negative size into the same area with positive size: x 50 and width
        /// -20 become x 30 and width 20.
        /// </summary>
        public static Rect NormalizeRect(Rect rect)
        {
            var x = rect.x;
            var y = rect.y;
            var w = rect.width;
            var h = rect.height;
            if (w < 0)
            {
                x += w;
                w *= -1;
            }
            if (h < 0)
            {
                y += h;
                h *= -1;
            }
            rect.Set(x, y, w, h);
            return rect;
        }

        /// <summary>
        /// A must already be in screen coordinates; B is in the current GUI coordinates and is
        /// converted, so the current clip and matrix apply to B only. Bounds count as inside,
        /// including points on the edges.
        /// </summary>
        public static bool ContainsRect(Rect A, Rect B)
        {
            bool between(Vector2 dot, Vector2 posA, Vector2 posB)
            {
                return (dot.x >= posA.x && dot.y >= posA.y) && (dot.x <= posB.x && dot.y <= posB.y);
            }
            var a = new Vector2(A.x, A.y);
            var b = new Vector2(A.x + A.width, A.y + A.height);

            var a_ = GUIUtility.GUIToScreenPoint(new Vector2(B.x, B.y));
            var b_ = GUIUtility.GUIToScreenPoint(new Vector2(B.x + B.width, B.y + B.height));
            var c_ = GUIUtility.GUIToScreenPoint(new Vector2(B.x, B.y + B.height));
            var d_ = GUIUtility.GUIToScreenPoint(new Vector2(B.x + B.width, B.y));


            return (
                between(a_, a, b) || // A
                between(b_, a, b) || // B
                between(c_, a, b) || // C
                between(d_, a, b)    // D
                );
        }
        #endregion

    }
}
