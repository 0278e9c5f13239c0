using System;

namespace GeoEngine.Structures
{
    /// <summary>
    /// A small block pattern the generator stamps into the terrain, such as a tree. Cell (0, 0, 0)
    /// is the lowest corner; the pattern is placed so that column (OffsetX, OffsetZ) stands on the
    /// anchor position, with y 0 at the anchor's height.
    /// </summary>
    public class WorldStruct
    {
        private readonly Block[,,] _blocks;

        public int SizeX => _blocks.GetLength(0);
        public int SizeY => _blocks.GetLength(1);
        public int SizeZ => _blocks.GetLength(2);

        public int OffsetX { get; }
        public int OffsetZ { get; }

        /// <summary>
        /// How far the pattern reaches sideways from its anchor column.
        /// </summary>
        public int Radius { get; }

        /// <summary>
        /// block gives the block ID for each cell, 0 for none.
        /// </summary>
        public WorldStruct(int sizeX, int sizeY, int sizeZ, int offsetX, int offsetZ, Func<int, int, int, byte> block)
        {
            _blocks = new Block[sizeX, sizeY, sizeZ];
            OffsetX = offsetX;
            OffsetZ = offsetZ;
            Radius = Math.Max(Math.Max(offsetX, sizeX - 1 - offsetX), Math.Max(offsetZ, sizeZ - 1 - offsetZ));

            for (var x = 0; x < sizeX; x++)
            {
                for (var y = 0; y < sizeY; y++)
                {
                    for (var z = 0; z < sizeZ; z++)
                    {
                        _blocks[x, y, z] = new Block { ID = block(x, y, z) };
                    }
                }
            }
        }

        public bool HasBlock(int x, int y, int z)
        {
            return _blocks[x, y, z].ID != 0;
        }

        public Block GetBlock(int x, int y, int z)
        {
            return _blocks[x, y, z];
        }
    }
}
