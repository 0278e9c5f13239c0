/// <summary>
/// Map screen states, Main through NetworkMenu, numbered 0 to 5.
/// </summary>
public enum MapsState
{
    Main,

    Top,

    CreateMap,

    RenameMap,

    CreateRoom,

    NetworkMenu,
}
