using System;

namespace GeoEngine.Structures
{
    /// <summary>
    /// The structures of the surface types: trees on grass, cacti in the desert, fir trees in the
    /// snow.
    /// </summary>
    public static class WorldStructs
    {
        private const byte OakLog = 9;
        private const byte Leaves = 10;
        private const byte FirLog = 57;
        private const byte Needles = 116;
        private const byte CactusBlock = 120;

        /// <summary>
        /// A trunk of five with a round crown of radius 2 from the third block up, one leaf above
        /// the top.
        /// </summary>
        public static readonly WorldStruct Tree = new WorldStruct(5, 7, 5, 2, 2, (x, y, z) =>
        {
            var dx = x - 2;
            var dz = z - 2;
            if (dx == 0 && dz == 0 && y < 5) return OakLog;
            if (y == 6) return (byte)(Math.Abs(dx) + Math.Abs(dz) <= 1 ? Leaves : 0);
            if (y == 5) return (byte)(dx * dx + dz * dz <= 2 ? Leaves : 0);
            // The corners of the 5 x 5 layers are left out.
            if (y >= 3) return (byte)(Math.Abs(dx) + Math.Abs(dz) < 4 ? Leaves : 0);
            return 0;
        });

        /// <summary>
        /// A column three blocks high.
        /// </summary>
        public static readonly WorldStruct Cactus = new WorldStruct(1, 3, 1, 0, 0, (x, y, z) => CactusBlock);

        /// <summary>
        /// A trunk of seven under a cone of needles that narrows from radius 2 to a single tip.
        /// </summary>
        public static readonly WorldStruct PineTree = new WorldStruct(5, 9, 5, 2, 2, (x, y, z) =>
        {
            var dx = Math.Abs(x - 2);
            var dz = Math.Abs(z - 2);
            if (dx == 0 && dz == 0 && y < 7) return FirLog;
            if (y == 8) return (byte)(dx == 0 && dz == 0 ? Needles : 0);
            if (y == 2 || y == 4) return (byte)(dx + dz <= 3 ? Needles : 0);
            if (y == 3 || y == 5 || y == 6) return (byte)(dx <= 1 && dz <= 1 ? Needles : 0);
            if (y == 7) return (byte)(dx + dz <= 1 ? Needles : 0);
            return 0;
        });
    }
}
