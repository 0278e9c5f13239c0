/// <summary>
/// Tracks at most one open entity view. Nav sets it and CloseEntityView clears it, and each then
/// calls the OnEntityViewChange hook with the new value.
/// </summary>
public abstract class EntityNavigator
{
    public IEntityView EntityView { get; private set; }
    public bool HasEntityView => EntityView != null;

    public void Nav(IEntityView view)
    {
        EntityView = view;
        OnEntityViewChange(view);
    }

    public void CloseEntityView()
    {
        EntityView = null;
        OnEntityViewChange(null);
    }

    public virtual void OnEntityViewChange(IEntityView view)
    {
    }
}
