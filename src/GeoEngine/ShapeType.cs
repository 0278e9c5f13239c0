/*
 * Shape kinds Cube and Sphere, numbered 0 and 1.
 */
namespace GeoEngine
{
    public enum ShapeType
    {
        Cube,

        Sphere,
    }
}
