/*
 * Integer 2D offset with quarter-turn rotation through OffsetHelpers, a text form, a hash, and a
 * helper that orders values outward from a midpoint.
 */
using UnityEngine;

namespace GeoEngine
{
    public struct Offset2
    {
        public int x;
        public int y;

        public Offset2(int x, int y)
        {
            this.x = x;
            this.y = y;
        }

        /// <summary>
        /// rotor counts quarter turns and is normalized to 0..3, so -1 acts as 3. Rotor 1 maps (1,
        /// 0) to (0, 1).
        /// </summary>
        public Offset2 Rotate(int rotor)
        {
            if (rotor == 0)
            {
                return this;
            }

            var o = this;
            rotor = OffsetHelpers.Normalize(rotor);

            OffsetHelpers.FlatRotate(ref o.x, ref o.y, rotor);

            return o;
        }

        public static Vector2 Rotate(Vector2 v, int rotor)
        {
            if (rotor == 0)
            {
                return v;
            }

            var o = v;
            rotor = OffsetHelpers.Normalize(rotor);

            OffsetHelpers.FlatRotate(ref o.x, ref o.y, rotor);

            return o;
        }

        public override string ToString()
        {
            return $"({x},{y})";
        }

        public override int GetHashCode()
        {
            return x ^ (y << 8);
        }

        /// <summary>
        /// Walks outward from the midpoint, alternating sides: with min 0 and max 10, n = 0, 1, 2,
        /// 3 give 5, 4, 6, 3.
        /// </summary>
        public static int Divergent(int n, int min, int max)
        {
            var o = n - min;
            var p = ((o + 1) / 2 * (o % 2 == 0 ? 1 : -1));
            return (min + max) / 2 + p;
        }
    }
}
