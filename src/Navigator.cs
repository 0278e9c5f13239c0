/// <summary>
/// Adds a current state to entity navigation. Switching state first closes any open entity view and
/// then calls OnStateChange.
/// </summary>
public class Navigator<T> : EntityNavigator
{
    public T State { get; private set; }

    public void Nav(T state)
    {
        CloseEntityView();
        State = state;
        OnStateChange(state);
    }

    public virtual void OnStateChange(T state)
    {
    }
}
