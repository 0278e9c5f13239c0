/*
 * Names button looks as single-bit values that can be ORed together and tested with bitwise AND.
 */
namespace Forge
{
    /// <summary>
    /// Bit values, so ModernFill can combine Modern and Fill.
    /// </summary>
    public enum ButtonStyle
    {
        Default = 1,
        Light = 2,
        Orange = 4,
        Red = 8,
        Green = 16,
        Blue = 32,
        White = 64,
        None = 256,
        Modern = 1024,
        Fill = 2048,
        ModernFill = Modern | Fill,
        /// <summary>
        /// Continues right after Fill, which is 1 &lt;&lt; 11. SlimWhite at 1 &lt;&lt; 25 still
        /// fits in the enum's int range.
        /// </summary>
        Primary = 1 << 12,
        Secondary = 1 << 13,
        SecondaryMini = 1 << 14,
        Positive = 1 << 15,
        Sky = 1 << 16,
        Tiny = 1 << 17,
        Flat = 1 << 18,
        Small = 1 << 19,
        Transparent = 1 << 20,
        Right = 1 << 21,
        Homepage = 1 << 22,
        GrayButton = 1 << 23,
        GrayButtonX = 1 << 24,
        SlimWhite = 1 << 25
    }
}
