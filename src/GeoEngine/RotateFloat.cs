/*
 * Delegate mapping a pair of floats to a new pair.
 */
namespace GeoEngine
{
    public delegate (float, float) RotateFloat(float a, float b);
}
