/// <summary>
/// Network menu states Rooms and Servers, numbered 0 and 1.
/// </summary>
public enum NetworkMenuState
{
    Rooms,

    Servers
}
