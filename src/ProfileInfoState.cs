/// <summary>
/// Profile info states Maps and About, numbered 0 and 1.
/// </summary>
public enum ProfileInfoState
{
    Maps,

    About,
}
