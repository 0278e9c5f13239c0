/// <summary>
/// Game mode states Build, Weapons and Editor, numbered 0 to 2.
/// </summary>
public enum GameModeState
{
    Build,

    Weapons,

    Editor,
}
