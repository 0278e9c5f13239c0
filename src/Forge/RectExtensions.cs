/*
 * Adds a Hover extension to Rect that returns what UI.Hover gives for that rectangle.
 */
using UnityEngine;

namespace Forge
{
    public static class RectExtensions
    {
        public static bool Hover(this Rect rect)
        {
            return UI.Hover(rect);
        }
    }
}
