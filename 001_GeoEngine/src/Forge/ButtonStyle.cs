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
        ModernFill = Modern | Fill
    }
}
