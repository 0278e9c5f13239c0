/// <summary>
/// Menu states: sixteen members numbered 0 through 15 in declaration order.
/// </summary>
public enum MenuState
{
    Main,

    Maps,

    Rating,

    Store,

    Bank,

    Subscriptions,

    Settings,

    Top,

    UsersTop,

    Quit,

    Loading,

    RenameDialog,

    ChangePasswordDialog,

    Info,

    Bug,

    Update
}
