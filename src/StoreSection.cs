/// <summary>
/// Store sections Main, Purchases and ItemPreview, numbered 0 to 2.
/// </summary>
public enum StoreSection
{
    Main,

    Purchases,

    ItemPreview,
}
