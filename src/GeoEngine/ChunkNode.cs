namespace GeoEngine
{
    /// <summary>
    /// A chunk's record in World.Chunks: its 16³ blocks, and the Chunk body once it has a mesh.
    /// </summary>
    public class ChunkNode
    {
        /// <summary>
        /// Chunk coordinates (block coordinates divided by 16).
        /// </summary>
        public ShortOffset3 Offset;

        /// <summary>
        /// Block coordinates of the chunk's lowest corner.
        /// </summary>
        public Offset3 Position;

        public Block[,,] Blocks;

        public Chunk Body;

        public World World;
    }
}
