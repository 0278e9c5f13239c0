namespace GeoEngine.Serializing
{
    /// <summary>
    /// A player's edit as saved in the map: the global position and the block placed there.
    /// The text form is one number holding the position inside its chunk and the block, because
    /// World.SerializeData writes the chunk offset once in front of that chunk's blocks.
    /// </summary>
    public struct UserBlock
    {
        /// <summary>
        /// Local x, y, z (0..15 each), then ID, Shape (World.MAX_SHAPES_COUNT) and Rotation
        /// (an index into World.BlockRotations, which has 12 entries).
        /// </summary>
        private static readonly int[] Radices = { World.CHUNK_SIZE, World.CHUNK_SIZE, World.CHUNK_SIZE, 256, World.MAX_SHAPES_COUNT, 16 };

        public ShortOffset3 Position;
        public Block Block;

        public override string ToString()
        {
            var local = World.GetLocalBlockOffset(Position.x, Position.y, Position.z);
            return Data.Encode(new int[] { local.x, local.y, local.z, Block.ID, Block.Shape, Block.Rotation }, Radices).ToString();
        }

        /// <summary>
        /// Reads the text of ToString back; chunk is the chunk offset the block list was saved
        /// under.
        /// </summary>
        public static UserBlock Parse(string text, ShortOffset3 chunk)
        {
            var values = Data.Decode(int.Parse(text), Radices);
            return new UserBlock
            {
                Position = World.GetGlobalBlockOffset(chunk, new Offset3(values[0], values[1], values[2])),
                Block = new Block
                {
                    ID = (byte)values[3],
                    Shape = (byte)values[4],
                    Rotation = (byte)values[5]
                }
            };
        }
    }
}
