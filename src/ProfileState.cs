/// <summary>
/// Profile states Main and Statistics, numbered 0 and 1.
/// </summary>
public enum ProfileState
{
    Main,

    Statistics,
}
