/// <summary>
/// Social top states Users, Clans and CreateClan, numbered 0 to 2.
/// </summary>
public enum SocialTopState
{
    Users,

    Clans,

    CreateClan,
}
