using System;

namespace GeoEngine
{
    /// <summary>
    /// The build tools that change many cells at once: a box selected between two corners is
    /// filled through a brush. Cells the player may not build in (World.CanBuild) are skipped.
    /// </summary>
    public class WorldEditor
    {
        public World World { get; private set; }

        public Offset3 SelectionA { get; private set; }
        public Offset3 SelectionB { get; private set; }

        public WorldEditor(World world)
        {
            World = world;
        }

        /// <summary>
        /// The corners may be given in any order; both are inside the selection.
        /// </summary>
        public void Select(Offset3 a, Offset3 b)
        {
            SelectionA = a;
            SelectionB = b;
        }

        /// <summary>
        /// Writes block into the brush's cells of the selection, replacing what is there (the
        /// shapes' stacking rules do not apply). Solid takes every cell, Stroke only the cells on
        /// the surface of the solid (a face neighbour is outside it), Walls only those on its
        /// sides (a horizontal neighbour is outside), so a cube's walls have no floor or ceiling.
        /// Filling with <c>new Block()</c> clears.
        /// </summary>
        public void Fill(Brush brush, Block block, FillMethod method)
        {
            var min = new Offset3(Math.Min(SelectionA.x, SelectionB.x), Math.Min(SelectionA.y, SelectionB.y), Math.Min(SelectionA.z, SelectionB.z));
            var max = new Offset3(Math.Max(SelectionA.x, SelectionB.x), Math.Max(SelectionA.y, SelectionB.y), Math.Max(SelectionA.z, SelectionB.z));
            var rotor = block.Rotation < World.BlockRotations.Length ? World.BlockRotations[block.Rotation] : new Offset3(0, 0, 0);

            for (var x = min.x; x <= max.x; x++)
            {
                for (var y = min.y; y <= max.y; y++)
                {
                    for (var z = min.z; z <= max.z; z++)
                    {
                        if (!brush.Contains(min, max, x, y, z)) continue;

                        if (method == FillMethod.Stroke && !IsOnSurface(brush, min, max, x, y, z, true)) continue;
                        if (method == FillMethod.Walls && !IsOnSurface(brush, min, max, x, y, z, false)) continue;

                        if (!World.CanBuild(x, y, z)) continue;

                        World.SetBlock(x, y, z, block.ID, rotor, block.Shape, true);
                    }
                }
            }
        }

        /// <summary>
        /// Fills a cube of 2 * radius + 1 cells centred on center, and leaves it selected.
        /// </summary>
        public void CubeAround(Offset3 center, int radius, Block block, FillMethod method = FillMethod.Solid)
        {
            SelectAround(center, radius);
            Fill(new Cube(), block, method);
        }

        /// <summary>
        /// Fills the sphere of the given radius around center, and leaves its box selected.
        /// </summary>
        public void SphereAround(Offset3 center, int radius, Block block, FillMethod method = FillMethod.Solid)
        {
            SelectAround(center, radius);
            Fill(new Sphere(), block, method);
        }

        private void SelectAround(Offset3 center, int radius)
        {
            Select(new Offset3(center.x - radius, center.y - radius, center.z - radius),
                   new Offset3(center.x + radius, center.y + radius, center.z + radius));
        }

        private static bool IsOnSurface(Brush brush, Offset3 min, Offset3 max, int x, int y, int z, bool vertical)
        {
            if (!brush.Contains(min, max, x + 1, y, z) || !brush.Contains(min, max, x - 1, y, z)) return true;
            if (!brush.Contains(min, max, x, y, z + 1) || !brush.Contains(min, max, x, y, z - 1)) return true;
            return vertical && (!brush.Contains(min, max, x, y + 1, z) || !brush.Contains(min, max, x, y - 1, z));
        }
    }
}
