/*
 * Rotates coordinate pairs by whole quarter turns using lookup tables of four mappings. Before
 * lookup, it reduces any turn count to 0..3 with a bit mask.
 */
using System.Runtime.CompilerServices;

namespace GeoEngine
{
    public static class OffsetHelpers
    {
        /// <summary>
        /// Entry r applies r quarter turns: r = 1 maps (1, 0) to (0, 1), and r = 2 negates both
        /// coordinates.
        /// </summary>
        private static readonly RotateInt[] _rotateInt = new RotateInt[]
        {
            (x, y) => (x, y),
            (x, y) => (-y, x),
            (x, y) => (-x, -y),
            (x, y) => (y, -x),
        };

        private static readonly RotateFloat[] _rotateFloat = new RotateFloat[]
        {
            (x, y) => (x, y),
            (x, y) => (-y, x),
            (x, y) => (-x, -y),
            (x, y) => (y, -x),
        };

        /// <summary>
        /// r must already be 0..3, because other values index outside the table; callers pass it
        /// through Normalize first.
        /// </summary>
        public static void FlatRotate(ref int a, ref int b, int r)
        {
            (a, b) = _rotateInt[r](a, b);
        }

        public static void FlatRotate(ref float a, ref float b, int r)
        {
            (a, b) = _rotateFloat[r](a, b);
        }

        /// <summary>
        /// The mask equals n modulo div only when div is a power of two, and it gives 0..div-1 even
        /// for negative n: -1 &amp; 3 is 3.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static int Ord(int n, int div)
        {
            return n & (div - 1);
        }

        public static int Normalize(int r)
        {
            return Ord(r, 4);
        }

        public static Offset2 Normalize(Offset2 r)
        {
            return new Offset2(Normalize(r.x), Normalize(r.y));
        }

        public static Offset3 Normalize(Offset3 r)
        {
            return new Offset3(Normalize(r.x), Normalize(r.y), Normalize(r.z));
        }
    }
}
