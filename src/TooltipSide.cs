/// <summary>
/// Tooltip sides Top, Bottom, Left and Right, numbered 0 to 3.
/// </summary>
public enum TooltipSide
{
    Top,

    Bottom,

    Left,

    Right,
}
