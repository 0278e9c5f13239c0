using UnityEngine;

namespace GeoEngine.Shapes
{
    /// <summary>
    /// Base of the shapes that turn with the block: the rotor is the block's entry in
    /// World.BlockRotations.
    /// </summary>
    public abstract class RotableShape : IShape
    {
        /// <summary>
        /// Corner coordinates of a cell around its centre.
        /// </summary>
        protected const float NegHalf = -0.5f;
        protected const float Half = 0.5f;
        protected const float Zero = 0f;
        protected const float Fourth = 0.25f;

        /// <summary>
        /// The centre of cell (x, y, z) in chunk space: a cell spans x to x + 1.
        /// </summary>
        public virtual Vector3 GetCenter(int x, int y, int z)
        {
            return new Vector3(x + Half, y + Half, z + Half);
        }

        /// <summary>
        /// A rotation index outside the table turns nothing.
        /// </summary>
        public virtual Offset3 GetRotor(byte rot)
        {
            return rot < World.BlockRotations.Length ? World.BlockRotations[rot] : new Offset3(0, 0, 0);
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
