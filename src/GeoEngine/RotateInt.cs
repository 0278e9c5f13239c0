/*
 * Delegate mapping a pair of ints to a new pair.
 */
namespace GeoEngine
{
    public delegate (int, int) RotateInt(int a, int b);
}
