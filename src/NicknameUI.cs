/*
 * Queues world positions paired with a card, and each Draw call turns them into nickname labels on
 * screen. Push can be called at any time; Draw drains the static queue, skips points behind the
 * main camera, and scales and fades each label by distance. With no main camera, Draw leaves the
 * queue untouched, so entries wait for a later call. The rect-based DrawNickname overloads chain
 * down to one that shrinks the rect to the text width, draws an optional outline and the label,
 * and adds a VIP badge. That overload returns the full width used.
 */
using Forge;
using System.Collections.Generic;
using UnityEngine;

public class NicknameUI
{
    /// <summary>
    /// One queued request: the world position to project and the card supplying nickname and
    /// colour.
    /// </summary>
    struct Entity
    {
        public UnityEngine.Vector3 pos;
        public CardEntity card;
    }

    private const float MaxDistance = 50f;
    private const float ScaleMin = 0.5f;
    private const float ScaleMax = 1f;
    /// <summary>
    /// Static and shared by every caller; Push adds entries and only Draw removes them.
    /// </summary>
    private static readonly Queue<Entity> queue = new Queue<Entity>();

    public static void Push(Vector3 pos, CardEntity card)
    {
        queue.Enqueue(new Entity { pos = pos, card = card });
    }

    public static void Draw()
    {
        if (Camera.main != null)
            while (queue.Count > 0)
            {
                // Each entry is dequeued before the checks run, so entries behind the camera or
                // with a null card are dropped, not kept.
                var item = queue.Dequeue();

                if (IsVisible(item.pos) && item.card != null)
                {
                    Color color = FGUIColors.Parse(item.card.color, Color.white);
                    Vector3 p = Camera.main.WorldToScreenPoint(item.pos);

                    float distance = Vector3.Distance(Camera.main.transform.position, item.pos);
                    // t is distance as a fraction of MaxDistance. At 25 units t is 0.5, giving
                    // scale Lerp(1, 0.5, 0.5) = 0.75 and opacity 0.5. Mathf.Lerp clamps t to
                    // [0,1], so beyond 50 units scale stays 0.5 and opacity 0.
                    float t = distance / MaxDistance;
                    float s = Mathf.Clamp(Mathf.Lerp(ScaleMax, ScaleMin, t), ScaleMin, ScaleMax);
                    float o = Mathf.Clamp(Mathf.Lerp(1f, 0f, t), 0f, 1f);

                    string nickname = Helpers.StripTags(item.card.nickname);

                    DrawNickname(p, nickname, color, s, o);
                }
            }
    }

    public static Vector2 DrawNickname(Vector2 pos, string text, Color color, float scale = 1f, float opacity = 1f)
    {
        // WorldToScreenPoint measures y from the bottom of the screen, while GUI rects measure it
        // from the top, so y is flipped.
        pos = new Vector2(pos.x, Screen.height - pos.y);

        Vector2 nameSize = FGUI.CalcSize(FGUIStyles.LabelMiddleCenter, text) * 1.2f;
        // The box is 1.2 times the text size and centred on the projected point.
        Rect nameRect = new Rect(pos - (nameSize / 2f), nameSize);

        // Scaling is applied around the label centre and must be paired with the UndoResize below.
        // The previous TextOpacity is restored so later labels keep their own opacity.
        FGUI.Resize(scale, pos);

        float ot = FGUI.TextOpacity;
        FGUI.TextOpacity = opacity;

        var ls = FGUIStyles.LabelMiddleCenter;

        // The outline is drawn first so the coloured label sits on top of it.
        FGUI.LabelOutline(nameRect, text, ls, Color.black, 1);
        FGUI.Label(nameRect, text, ls, color);

        FGUI.TextOpacity = ot;

        FGUI.UndoResize();
        return nameSize;
    }

    public static Vector2 DrawNickname(Rect rect, CardEntity card, Color defaultColor, Color outlineColor)
    {
        return DrawNickname(rect, card, defaultColor, outlineColor, FGUIStyles.LabelMiddleLeft);
    }

    public static Vector2 DrawNickname(Rect rect, CardEntity card, Color defaultColor, Color outlineColor, GUIStyle style)
    {
        string nickname = Helpers.StripTags(card.nickname);
        return DrawNickname(rect, nickname, card.color, card.vip, defaultColor, outlineColor, style);
    }

    public static Vector2 DrawNickname(Rect rect, string text, string color_, bool is_vip, Color defaultColor, Color? outlineColor, GUIStyle style)
    {
        Color color = FGUIColors.Parse(color_, defaultColor);

        return DrawNickname(rect, text, color, is_vip, outlineColor, style);
    }

    /// <summary>
    /// The rect keeps its position and height but takes the measured text width, so the badge
    /// starts right after the text. The returned width includes the badge. For example, text 80
    /// wide with a badge text 20 wide gives 80 + 6 + 20 + 6 = 112.
    /// </summary>
    public static Vector2 DrawNickname(Rect rect, string text, Color color, bool is_vip, Color? outlineColor, GUIStyle style)
    {
        Vector2 pos = rect.position;
        Vector2 len = FGUI.CalcSize(style, text);
        rect = new Rect(pos.x, pos.y, len.x, rect.height);

        if (outlineColor != null)
        {
            FGUI.LabelOutline(rect, text, style, (Color)outlineColor, 1);
        }

        FGUI.Label(rect, text, style, color);

        if (is_vip)
        {
            float pad = 6f;
            var size = DrawBadge("VIP", rect, pad, FGUIColors.Orange, FGUIColors.White, outlineColor, style);
            len.x += pad + size.x + pad;
        }

        return len;
    }

    /// <summary>
    /// The badge box starts pad to the right of rect and is centred on it vertically. Its width is
    /// the text width plus half the text height, and the text rect is inset by a quarter height on
    /// each side. For a size of (20, 14), hpd is 7, br is 27 wide and tr starts 3.5 in. The text
    /// size is returned, not the box width.
    /// </summary>
    public static Vector2 DrawBadge(string badgeText, Rect rect, float pad, Color backColor, Color foreColor, Color? outlineColor, GUIStyle style)
    {
        Vector2 size = FGUI.CalcSize(style, badgeText);
        float hpd = size.y / 2;

        float bh = size.y;
        Rect br = new Rect(rect.x + pad + rect.width, rect.y + rect.height / 2f - size.y / 2f, size.x + hpd, size.y);
        Rect tr = new Rect(br.x + hpd / 2f, br.y, br.width - hpd, br.height);

        FGUI.DrawColor(br, backColor, bh, 0f);
        if (outlineColor != null)
        {
            FGUI.DrawColor(br, (Color)outlineColor, bh, 1f);
        }
        FGUI.Label(tr, badgeText, style, foreColor);

        return size;
    }

    /// <summary>
    /// Tests only which side of the camera the point lies on, not the view frustum. A point level
    /// with the camera plane (dot of 0) still counts as visible.
    /// </summary>
    public static bool IsVisible(Vector3 pos)
    {
        if (Camera.main != null)
        {
            Vector3 camForward = Camera.main.transform.forward;
            Vector3 camToPoint = pos - Camera.main.transform.position;

            if (Dot(camForward, camToPoint) >= 0) return true;
        }
        return false;
    }

    public static float Dot(Vector3 a, Vector3 b)
    {
        return (a.x * b.x) + (a.y * b.y) + (a.z * b.z);
    }
}
