/// <summary>
/// The two bank sections, Main and Change, numbered 0 and 1.
/// </summary>
public enum BankSection
{
    Main,
    Change,
}
