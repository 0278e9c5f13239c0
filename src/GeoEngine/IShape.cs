/*
 * Shape contract: center per coordinate, rotor per rotation byte, baking a block, and stacking
 * blocks.
 */
using UnityEngine;

namespace GeoEngine
{
    public interface IShape
    {
        Vector3 GetCenter(int x, int y, int z);

        Offset3 GetRotor(byte rot);

        void Bake(int x, int y, int z, World world, Chunk chunk, MeshData context, Block block);

        Block OnStack(Block newBlock, Block currentBlock);
    }
}
