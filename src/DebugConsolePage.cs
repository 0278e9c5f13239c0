/*
 * A base page for the debug console that shows a notice unless Draw is overridden; equality and
 * hashing use ToString, so by default every instance of a subclass counts as the same page.
 */
using Forge;
using UnityEngine;

public class DebugConsolePage
{
    public string Title { get; set; }
    public Texture Icon { get; set; }

    public virtual void Draw(Window win)
    {
        FGUI.Label(win.Rect(0, 0, win.Width, win.Height), Title + ": " + ToString() + ".Draw(Window) is not overriden!");
    }

    public override bool Equals(object obj)
    {
        return obj != null && obj.ToString() == ToString();
    }

    public override int GetHashCode()
    {
        return ToString().GetHashCode();
    }
}

public class TestConsolePage : DebugConsolePage
{
    public TestConsolePage()
    {
        Title = "Test Page";
    }
}
