/// <summary>
/// Authorization states: sign-in, sign-up, error, loading and session waiting, numbered 0 to 4.
/// </summary>
public enum AuthorizationState
{
    SignIn,
    SignUp,
    Error,
    Loading,
    SessionWaiting,
}
