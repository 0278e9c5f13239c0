/*
 * Holds the shared look of the Forge-based UI as static fields. A GUISkin is loaded once from
 * Resources. FGUIStyle shapes (fill, border, radius) cover boxes, buttons and scroll thumbs, and
 * GUIStyle text styles are derived from the skin. Each derived style copies its parent through the
 * GUIStyle copy constructor and then overrides one or two settings. Static initialisers run in
 * text order, so the skin and the transparent textures must stay above the styles that read them.
 */
using UnityEngine;
using static Forge.FGUI;

public class FGUIStyles
{
    /// <summary>
    /// The null-coalescing fallback yields an empty GUISkin when GUI/CommonUI cannot be loaded, so
    /// the styles below always have a non-null skin to copy from.
    /// </summary>
    public static GUISkin CommonSkin = Resources.Load<GUISkin>("GUI/CommonUI") ?? new GUISkin();

    public static readonly Forge.FGUIStyle Box = new Forge.FGUIStyle()
    {
        MainColor = Color.white,
        BorderRadius = 12,
        BorderWidth = 1,
        BorderColor = new Color(.7f, .7f, .7f, 1f),
    };
    public static readonly Forge.FGUIStyle BoxShadow = new Forge.FGUIStyle()
    {
        MainColor = new Color(0, 0, 0, 0.2f),
        BorderRadius = 12,
        BorderWidth = 8,
        IsSmooth = true,
    };

    /// <summary>
    /// One-pixel textures made by CreateColorPixel serve as the WindowButton backgrounds: invisible
    /// at rest, 5% black on hover and 10% black when pressed.
    /// </summary>
    static Texture2D transparent = CreateColorPixel(new Color(0, 0, 0, 0));
    static Texture2D transparent_1 = CreateColorPixel(new Color(0, 0, 0, 0.05f));
    static Texture2D transparent_2 = CreateColorPixel(new Color(0, 0, 0, 0.1f));
    /// <summary>
    /// Keeps the skin's button behaviour but copies the label's text colour into every state, so
    /// window buttons read like labels over the faint backgrounds.
    /// </summary>
    public static readonly GUIStyle WindowButton = new GUIStyle(CommonSkin.button)
    {
        alignment = TextAnchor.MiddleCenter, fontSize = 12,
        normal = new GUIStyleState
        {
            background = transparent,
            textColor = CommonSkin.label.normal.textColor,
        },
        hover = new GUIStyleState
        {
            background = transparent_1,
            textColor = CommonSkin.label.normal.textColor,
        },
        active = new GUIStyleState
        {
            background = transparent_2,
            textColor = CommonSkin.label.normal.textColor,
        },
    };
    public static readonly GUIStyle WindowSideButton = new GUIStyle(WindowButton)
    {
        alignment = TextAnchor.MiddleLeft,
    };
    public static readonly GUIStyle WindowHeader = new GUIStyle(CommonSkin.label)
    {
        alignment = TextAnchor.MiddleCenter,
    };
    public static readonly GUIStyle LabelMiddleCenter = new GUIStyle(CommonSkin.label) { alignment = TextAnchor.MiddleCenter };
    public static readonly GUIStyle LabelMiddleLeft = new GUIStyle(CommonSkin.label) { alignment = TextAnchor.MiddleLeft };
    public static readonly GUIStyle LabelMiddleRight = new GUIStyle(CommonSkin.label) { alignment = TextAnchor.MiddleRight };
    /// <summary>
    /// The cast truncates: a label size of 14 gives 11.9, stored as 11. A size of 0, which Unity
    /// treats as the font's default, stays 0 and is not reduced.
    /// </summary>
    public static readonly GUIStyle LabelSmall = new GUIStyle(CommonSkin.label)
    {
        fontSize = (int)(CommonSkin.label.fontSize * 0.85f),
    };
    public static readonly GUIStyle LabelSmallMiddleCenter = new GUIStyle(LabelSmall) { alignment = TextAnchor.MiddleCenter };
    public static readonly GUIStyle LabelSmallMiddleLeft = new GUIStyle(LabelSmall) { alignment = TextAnchor.MiddleLeft };
    public static readonly GUIStyle LabelSmallMiddleRight = new GUIStyle(LabelSmall) { alignment = TextAnchor.MiddleRight };
    /// <summary>
    /// Centred label with white text in the normal, hover and active states. ModernButtonFront is a
    /// separate copy, so changing one leaves the other untouched.
    /// </summary>
    public static readonly GUIStyle ButtonFront = new GUIStyle(CommonSkin.label)
    {
        alignment = TextAnchor.MiddleCenter,
        normal = new GUIStyleState
        {
            textColor = Forge.FGUIColors.White,
        },
        hover = new GUIStyleState
        {
            textColor = Forge.FGUIColors.White,
        },
        active = new GUIStyleState
        {
            textColor = Forge.FGUIColors.White,
        }
    };
    public static readonly GUIStyle ModernButtonFront = new GUIStyle(ButtonFront);
    public static readonly Forge.FGUIStyle ButtonBack = new Forge.FGUIStyle()
    {
        BorderRadius = 8,
        BorderWidth = 1,
        BorderColor = Forge.FGUIColors.Orange,
        MainColor = Forge.FGUIColors.Orange,
        HoverColor = Forge.FGUIColors.OrangeHover,
        ActiveColor = Forge.FGUIColors.Orange,
    };
    /// <summary>
    /// Differs from ButtonBack only in a radius of 100 and a border width of 2.
    /// </summary>
    public static readonly Forge.FGUIStyle ModernButtonBack = new Forge.FGUIStyle()
    {
        BorderRadius = 100,
        BorderWidth = 2,
        BorderColor = Forge.FGUIColors.Orange,
        MainColor = Forge.FGUIColors.Orange,
        HoverColor = Forge.FGUIColors.OrangeHover,
        ActiveColor = Forge.FGUIColors.Orange,
    };

    public const Forge.ButtonStyle ButtonRedFill = Forge.ButtonStyle.Red | Forge.ButtonStyle.Fill;
    public const Forge.ButtonStyle ButtonGreenFill = Forge.ButtonStyle.Green | Forge.ButtonStyle.Fill;

    /// <summary>
    /// The thumb darkens with interaction: 30% black at rest, 50% on hover and 70% while active,
    /// with no border.
    /// </summary>
    public static Forge.FGUIStyle ScrollThumb = new Forge.FGUIStyle()
    {
        BorderRadius = 10,
        BorderWidth = 0,
        MainColor = new Color(0, 0, 0, 0.3f),
        HoverColor = new Color(0, 0, 0, 0.5f),
        ActiveColor = new Color(0, 0, 0, 0.7f),
    };
}
