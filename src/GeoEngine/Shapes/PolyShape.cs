/*
 * Builds a softened cube whose corners are pulled inward wherever the surrounding cells are open.
 * Bake first tests the six face neighbours with IsAir. If any is open, it places each of the eight
 * corners with CalcBlockVert, which inspects the seven cells around that corner with IsAirNoSplit
 * and shrinks the corner's axes toward the centre. Only faces whose neighbour is open get a quad,
 * all textured with the default tile and lit per face.
 */
using GeoEngine;
using GeoEngine.Render;
using UnityEngine;

namespace GeoEngine.Shapes
{
    public class PolyShape : NonRotableShape {
        /// <summary>
        /// Mask passed to every air test; it combines bit 0 and bit 15, giving 32769.
        /// </summary>
        const int ShapeMask = 1 + (1 << 15);
        #region OVERRIDE
        public override void Bake(int x, int y, int z, World world, Chunk chunk, MeshData context, Block block) {
            var center = GetCenter(x, y, z);
            var rotor = GetRotor(block.Rotation);

            // Each flag is true when IsAir reports the adjacent cell open under ShapeMask, and
            // only those faces are drawn.
            bool TopB = chunk.IsAir(x, y + 1, z, ShapeMask);
            bool BottomB = chunk.IsAir(x, y - 1, z, ShapeMask);
            bool RightB = chunk.IsAir(x + 1, y, z, ShapeMask);
            bool LeftB = chunk.IsAir(x - 1, y, z, ShapeMask);
            bool FrontB = chunk.IsAir(x, y, z + 1, ShapeMask);
            bool BackB = chunk.IsAir(x, y, z - 1, ShapeMask);

            // When no face neighbour is open, the light lookup and all eight corner calculations
            // are skipped.
            if (TopB | BottomB | RightB | LeftB | FrontB | BackB) {
                var light = chunk.LightData.Get(x, y, z, rotor);

                // vertex calculation
                var size = 0.5f;
                // CalcBlockVert returns each axis within -1..1, so halving it puts an unmoved
                // corner exactly on the cell boundary at ±0.5.
                var cFrontBottomLeft = CalcBlockVert(chunk, x, y, z, -1, -1, +1) * size;
                var cBackBottomLeft = CalcBlockVert(chunk, x, y, z, -1, -1, -1) * size;
                var cFrontBottomRight = CalcBlockVert(chunk, x, y, z, +1, -1, +1) * size;
                var cBackBottomRight = CalcBlockVert(chunk, x, y, z, +1, -1, -1) * size;
                var cFrontTopLeft = CalcBlockVert(chunk, x, y, z, -1, +1, +1) * size;
                var cBackTopLeft = CalcBlockVert(chunk, x, y, z, -1, +1, -1) * size;
                var cFrontTopRight = CalcBlockVert(chunk, x, y, z, +1, +1, +1) * size;
                var cBackTopRight = CalcBlockVert(chunk, x, y, z, +1, +1, -1) * size;
                // A single tile is shared by all six faces.
                var Default = TexturePacker.MainTileSet.GetTilePosition(block.ID, TileSet.Side.Default);

                if (TopB) {
                    context.AddQuad(center, 
                        cBackTopLeft, cFrontTopLeft, cFrontTopRight, cBackTopRight,
                        Default, rotor, UVProjections.Top, light.Top()
                    );
                }

                if (BottomB) {
                    context.AddQuad(center, 
                        cFrontBottomLeft, cBackBottomLeft, cBackBottomRight, cFrontBottomRight,
                        Default, rotor, UVProjections.Bottom, light.Bottom()
                    );
                }

                if (RightB) {
                    context.AddQuad(center, 
                        cBackBottomRight, cBackTopRight, cFrontTopRight, cFrontBottomRight,
                        Default, rotor, UVProjections.Right, light.Right()
                    );
                }

                if (LeftB) {
                    context.AddQuad(center, 
                        cFrontBottomLeft, cFrontTopLeft, cBackTopLeft, cBackBottomLeft,
                        Default, rotor, UVProjections.Left, light.Left()
                    );
                }

                if (FrontB) {
                    context.AddQuad(center, 
                        cFrontBottomRight, cFrontTopRight, cFrontTopLeft, cFrontBottomLeft,
                        Default, rotor, UVProjections.Front, light.Forward()
                    );
                }

                if (BackB) {
                    context.AddQuad(center, 
                        cBackBottomLeft, cBackTopLeft, cBackTopRight, cBackBottomRight,
                        Default, rotor, UVProjections.Back, light.Back()
                    );
                }
            }
        }
        #endregion

        // Calculate shape coordinates
        Vector3 CalcBlockVert(Chunk chunk, int x, int y, int z, int directionX, int directionY, int directionZ)
        {
            // Starts from the raw corner direction, expected to be ±1 on each axis, so every
            // factor below shrinks that axis toward the cell centre.
            float vertX = directionX;
            float vertY = directionY;
            float vertZ = directionZ;

            // Both values are multipliers, and one axis can receive both, ending at 0.3 × 0.5 =
            // 0.15.
            float nearCorner = 0.3f;
            float farCorner = 0.5f;

            bool nearCornerX = false;
            bool nearCornerY = false;
            bool nearCornerZ = false;
            bool farCornerX = false;
            bool farCornerY = false;
            bool farCornerZ = false;

            // Checks the seven cells meeting this corner: three face neighbours (X, Y, Z), three
            // edge neighbours (XY, XZ, YZ) and the diagonal XYZ.
            bool airXY = chunk.IsAirNoSplit(x + directionX, y + directionY, z, ShapeMask);
            bool airY = chunk.IsAirNoSplit(x, y + directionY, z, ShapeMask);
            bool airYZ = chunk.IsAirNoSplit(x, y + directionY, z + directionZ, ShapeMask);
            bool airXYZ = chunk.IsAirNoSplit(x + directionX, y + directionY, z + directionZ, ShapeMask);
            bool airXZ = chunk.IsAirNoSplit(x + directionX, y, z + directionZ, ShapeMask);
            bool airX = chunk.IsAirNoSplit(x + directionX, y, z, ShapeMask);
            bool airZ = chunk.IsAirNoSplit(x, y, z + directionZ, ShapeMask);

            // An axis gets the near factor when all four cells on that axis's side of the corner
            // are open; for example, the Y rule needs Y, XY, YZ and XYZ, which is the whole layer
            // above or below the corner.
            if (airXY && airY && airYZ && airXYZ) { nearCornerY = true; }
            if (airXY && airX && airXZ && airXYZ) { nearCornerX = true; }
            if (airZ && airXZ && airYZ && airXYZ) { nearCornerZ = true; }

            // Each far rule needs six of the seven cells open, all except the face neighbour on
            // the third axis (here Z), and it shrinks the other two axes.
            if (airXY && airX && airY && airXZ && airYZ && airXYZ) {  // OneCorner and three edges
                farCornerX = true;
                farCornerY = true;
            }

            if (airXZ && airX && airZ && airXY && airYZ && airXYZ) {  // OneCorner and three edges
                farCornerX = true;
                farCornerZ = true;
            }

            if (airYZ && airY && airZ && airXY && airXZ && airXYZ) {  // OneCorner and three edges
                farCornerY = true;
                farCornerZ = true;
            }

            // Multiplication order does not matter. For an upper corner where only the Y-side
            // layer is open, vertY = 1 × 0.3 = 0.3, which Bake halves to 0.15, lowering the corner
            // from 0.5.
            if (nearCornerX) { vertX *= nearCorner; }
            if (nearCornerY) { vertY *= nearCorner; }
            if (nearCornerZ) { vertZ *= nearCorner; }

            // If all seven cells are open, every near and far rule fires, so each axis becomes
            // ±0.15 and, after Bake halves it, ±0.075.
            if (farCornerX) { vertX *= farCorner; }
            if (farCornerY) { vertY *= farCorner; }
            if (farCornerZ) { vertZ *= farCorner; }

            return new Vector3(vertX, vertY, vertZ);
        }
    }
}
