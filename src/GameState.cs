/// <summary>
/// Top-level game states: thirteen members numbered 0 through 12 in order.
/// </summary>
public enum GameState
{
    Main,

    Loading,

    Generation,

    WorldSetup,

    GameMenu,

    Inventory,

    ObjectSelect,

    Sleep,

    SignEdit,

    Screenshot,

    CarControl,

    Custom,

    PlayersList,
}
