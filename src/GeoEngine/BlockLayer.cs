/*
 * Block layers as distinct single bits, Solid 1 through Grass 16.
 */
namespace GeoEngine
{
    public enum BlockLayer
    {
        Solid = 1,

        Transparent = 1 << 1,

        Glowing = 1 << 2,

        Water = 1 << 3,

        Grass = 1 << 4,
    }
}
