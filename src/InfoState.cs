/// <summary>
/// Info states Controls, ChangeLog and Credits, numbered 0 to 2.
/// </summary>
public enum InfoState
{
    Controls,

    ChangeLog,

    Credits,
}
