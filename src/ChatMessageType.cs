/// <summary>
/// Chat message kinds: user or server, each plain, warning or error.
/// </summary>
public enum ChatMessageType
{
    User,

    UserWarning,

    UserError,

    Server,

    ServerWarning,

    ServerError,
}
