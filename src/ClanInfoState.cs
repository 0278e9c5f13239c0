/// <summary>
/// Chooses between the Users and About parts of clan information.
/// </summary>
public enum ClanInfoState
{
    Users,

    About,
}
