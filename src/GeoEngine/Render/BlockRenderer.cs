namespace GeoEngine.Render
{
    /// <summary>
    /// How a chunk draws one block ID: the layer it goes to and, for blocks whose prototype names
    /// its own shape, that shape in place of World.Shapes[block.Shape].
    /// </summary>
    public class BlockRenderer
    {
        public LayerRenderer Layer;
        public IShape Shape;

        public IShape GetShape(World world, Block block)
        {
            return Shape ?? world.Shapes[block.Shape];
        }
    }
}
