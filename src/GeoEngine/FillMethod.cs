/*
 * Fill methods Solid, Stroke and Walls, numbered 0 to 2.
 */
namespace GeoEngine
{
    public enum FillMethod
    {
        Solid,

        Stroke,

        Walls,
    }
}
