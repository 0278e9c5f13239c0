/*
 * Defines an int 3D offset and a 16-bit variant, with explicit conversions between them. Offset3
 * rotates by a rotor holding a count of quarter turns about each axis, applied in a fixed order.
 * ShortOffset3 is the compact form and serves as the key for StaticLight's light table.
 */
using System;
using UnityEngine;

namespace GeoEngine
{
    public struct Offset3 : IOffset
    {
        public int x, y, z;

        public Offset3(int x, int y, int z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public Offset3 AsOffset3()
        {
            return this;
        }

        /// <summary>
        /// Turns go about X first (y, z), then Y (z, x), then Z (x, y), so the order affects the
        /// result. For example, (1, 0, 0) with rotor (0, 0, 1) becomes (0, 1, 0).
        /// </summary>
        public Offset3 Rotate(Offset3 rotor)
        {
            if (rotor.x == 0 && rotor.y == 0 && rotor.z == 0)
            {
                return this;
            }

            var o = this;
            rotor = OffsetHelpers.Normalize(rotor);

            OffsetHelpers.FlatRotate(ref o.y, ref o.z, rotor.x);
            OffsetHelpers.FlatRotate(ref o.z, ref o.x, rotor.y);
            OffsetHelpers.FlatRotate(ref o.x, ref o.y, rotor.z);

            return o;
        }

        /// <summary>
        /// Same rotation for a float vector. vec is a struct parameter, so the caller's value is
        /// unchanged.
        /// </summary>
        public static Vector3 Rotate(Vector3 vec, Offset3 rotor)
        {
            if (rotor.x == 0 && rotor.y == 0 && rotor.z == 0)
            {
                return vec;
            }

            rotor = OffsetHelpers.Normalize(rotor);

            OffsetHelpers.FlatRotate(ref vec.y, ref vec.z, rotor.x);
            OffsetHelpers.FlatRotate(ref vec.z, ref vec.x, rotor.y);
            OffsetHelpers.FlatRotate(ref vec.x, ref vec.y, rotor.z);

            return vec;
        }

        public Offset3 Abs()
        {
            return new Offset3(Math.Abs(x), Math.Abs(y), Math.Abs(z));
        }

        public static explicit operator ShortOffset3(Offset3 offset)
        {
            return new ShortOffset3(offset.x, offset.y, offset.z);
        }

        public override string ToString()
        {
            return $"({x},{y},{z})";
        }

        public override int GetHashCode()
        {
            // Each component is shifted only 8 bits, so components above 255 spread into a
            // neighbour's bits and distinct offsets can share a hash value.
            return x ^ (y << 8) ^ (z << 16);
        }
    }

    public struct ShortOffset3 : IOffset
    {
        public short x, y, z;

        public ShortOffset3(short x, short y, short z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        /// <summary>
        /// Each int is cast to short, keeping the low 16 bits in an unchecked context, so 40000
        /// becomes -25536.
        /// </summary>
        public ShortOffset3(int x, int y, int z)
        {
            this.x = (short) x;
            this.y = (short) y;
            this.z = (short) z;
        }

        public Offset3 AsOffset3()
        {
            return (Offset3) this;
        }

        public static explicit operator Offset3(ShortOffset3 offset)
        {
            return new Offset3(offset.x, offset.y, offset.z);
        }

        public override string ToString()
        {
            return $"({x},{y},{z})";
        }

        public override int GetHashCode()
        {
            return x ^ (y << 8) ^ (z << 16);
        }
    }
}
