using UnityEngine;

namespace GeoEngine.Shapes
{
    /// <summary>
    /// Base of the shapes that look the same whatever the block's rotation: the rotor is always
    /// zero.
    /// </summary>
    public abstract class NonRotableShape : IShape
    {
        public virtual Vector3 GetCenter(int x, int y, int z)
        {
            return new Vector3(x + 0.5f, y + 0.5f, z + 0.5f);
        }

        public virtual Offset3 GetRotor(byte rot)
        {
            return new Offset3(0, 0, 0);
        }

        public abstract void Bake(int x, int y, int z, World world, Chunk chunk, MeshData context, Block block);

        /// <summary>
        /// With no merge rule the new block takes the cell.
        /// </summary>
        public virtual Block OnStack(Block newBlock, Block currentBlock)
        {
            return newBlock;
        }
    }
}
