namespace GeoEngine
{
    /// <summary>
    /// One cell of the world. ID 0 is air, so <c>new Block()</c> is an empty cell. Shape indexes
    /// World.Shapes and Rotation indexes World.BlockRotations.
    /// </summary>
    public struct Block
    {
        public byte ID;
        public byte Shape;
        public byte Rotation;
    }
}
