/*
 * Base for scene controllers that navigate between states. It owns a Navigator router, forwards
 * both Nav overloads to it, and requires subclasses to supply Alert for IViewHost.
 */
using UnityEngine;
using System;

public abstract class MonoNavigator<T> : MonoBehaviour, IViewHost
{
    /// <summary>
    /// Subclasses read Router.State and Router.EntityView while drawing.
    /// </summary>
    public readonly Navigator<T> Router = new Navigator<T>();

    public void Nav(T state)
    {
        Router.Nav(state);
    }

    public void Nav(IEntityView view)
    {
        Router.Nav(view);
    }

    public abstract void Alert(
        string title,
        string text,
        AlertButtons buttons = AlertButtons.OK,
        Action onOK = null,
        Action onClose = null,
        Action onQuit = null
    );
}
