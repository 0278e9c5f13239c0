/// <summary>
/// Map selections Default, EditorsChoice, Official and Candidate, numbered 0 to 3.
/// </summary>
public enum MapSelection
{
    Default,

    EditorsChoice,

    Official,

    Candidate,
}
