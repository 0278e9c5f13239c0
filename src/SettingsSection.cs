/// <summary>
/// Internal settings sections Main, Display, Sound and Gameplay, numbered 0 to 3.
/// </summary>
internal enum SettingsSection
{
    Main,

    Display,

    Sound,

    Gameplay,
}
