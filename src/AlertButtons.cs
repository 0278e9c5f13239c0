/// <summary>
/// Bit values for alert buttons; YesNo sets both the Yes and No bits.
/// </summary>
public enum AlertButtons
{
    None = 0,
    OK = 1,
    Close = 2,
    Quit = 4,
    Retry = 8,
    Yes = 16,
    Cancel = 32,
    RestartAndQuit = 64,
    No = 128,
    YesNo = Yes | No,
}
