namespace GeoEngine
{
    /// <summary>
    /// The solid a WorldEditor fill takes inside its selection box.
    /// </summary>
    public abstract class Brush
    {
        /// <summary>
        /// Whether the cell lies in the brush's solid for the box from min to max (both
        /// inclusive). Cells outside the box are never inside.
        /// </summary>
        public abstract bool Contains(Offset3 min, Offset3 max, int x, int y, int z);
    }

    /// <summary>
    /// The whole box.
    /// </summary>
    public class Cube : Brush
    {
        public override bool Contains(Offset3 min, Offset3 max, int x, int y, int z)
        {
            return x >= min.x && x <= max.x && y >= min.y && y <= max.y && z >= min.z && z <= max.z;
        }
    }

    /// <summary>
    /// The ellipsoid inscribed in the box, a sphere when the box is a cube: a cell is inside when
    /// its centre is. For a box of 2r + 1 cells the radius reaches to the outer face of the
    /// boundary cells, so the six cells at the middle of the faces are included.
    /// </summary>
    public class Sphere : Brush
    {
        public override bool Contains(Offset3 min, Offset3 max, int x, int y, int z)
        {
            if (x < min.x || x > max.x || y < min.y || y > max.y || z < min.z || z > max.z) return false;

            var dx = Axis(x, min.x, max.x);
            var dy = Axis(y, min.y, max.y);
            var dz = Axis(z, min.z, max.z);
            return dx * dx + dy * dy + dz * dz <= 1f;
        }

        /// <summary>
        /// The cell centre's distance from the box centre, relative to the half extent.
        /// </summary>
        private static float Axis(int v, int min, int max)
        {
            var center = (min + max) / 2f;
            var radius = (max - min + 1) / 2f;
            return (v - center) / radius;
        }
    }
}
