/// <summary>
/// In-game menu states, Main through Bug, numbered 0 to 8 in order.
/// </summary>
public enum GameMenuState
{
    Main,

    Settings,

    SaveDialog,

    Loading,

    Store,

    Bank,

    Subscriptions,

    Info,

    Bug,
}
