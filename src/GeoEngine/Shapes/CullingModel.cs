namespace GeoEngine.Shapes
{
    /// <summary>
    /// Which faces of a shape at (x, y, z) are to be drawn. Each face is named in the shape's own
    /// frame; its neighbour is found along the rotated axis and tested with chunk.IsAir against
    /// that face's mask from CullingSides.
    /// </summary>
    public class CullingModel
    {
        public bool Top { get; }
        public bool Bottom { get; }
        public bool Right { get; }
        public bool Left { get; }
        public bool Front { get; }
        public bool Back { get; }

        public bool Any => Top || Bottom || Right || Left || Front || Back;

        public CullingModel(int x, int y, int z, Chunk chunk, RotationModel rotation, CullingSides sides)
        {
            var up = rotation.rotY;
            var right = rotation.rotX;
            var front = rotation.rotZ;

            Top = chunk.IsAir(x + up.x, y + up.y, z + up.z, sides.Top);
            Bottom = chunk.IsAir(x - up.x, y - up.y, z - up.z, sides.Bottom);
            Right = chunk.IsAir(x + right.x, y + right.y, z + right.z, sides.Right);
            Left = chunk.IsAir(x - right.x, y - right.y, z - right.z, sides.Left);
            Front = chunk.IsAir(x + front.x, y + front.y, z + front.z, sides.Front);
            Back = chunk.IsAir(x - front.x, y - front.y, z - front.z, sides.Back);
        }
    }
}
