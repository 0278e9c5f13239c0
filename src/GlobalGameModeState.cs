/// <summary>
/// Global game modes Sandbox, Survival, TeamFight and PVP, numbered 0 to 3.
/// </summary>
public enum GlobalGameModeState
{
    Sandbox,

    Survival,

    TeamFight,

    PVP,
}
