/*
 * Builds the mesh for a slim upright column block: a box 0.5 wide and deep and a full unit tall,
 * centred in its cell. Bake rotates the box by the block's rotation and asks a culling model which
 * of its six faces are exposed. It then adds one lit, textured quad per exposed face to the shared
 * mesh data. Top and bottom faces use the block's top tile, and the four sides use its default
 * tile.
 */
using UnityEngine;
using GeoEngine;
using GeoEngine.Render;

namespace GeoEngine.Shapes
{
    public class ColumnShape : RotableShape {
        // Constants
        const float M = 0.5f;       // Side length
        /// <summary>
        /// Both constants are half-extents, so the column spans -0.25..0.25 on X and Z and
        /// -0.5..0.5 on Y; for example, TopRightForward is (0.25, 0.5, 0.25).
        /// </summary>
        const float N = 0.25f;      // Thickness
        const int ShapeMask = 1;    // 1 - Кубоид

        // Local shape values
        private Vector3
        BottomLeftForward = new Vector3(-N, -M, N),
        BottomLeftBack = new Vector3(-N, -M, -N),
        BottomRightForward = new Vector3(N, -M, N),
        BottomRightBack = new Vector3(N, -M, -N),
        TopLeftForward = new Vector3(-N, M, N),
        TopLeftBack = new Vector3(-N, M, -N),
        TopRightForward = new Vector3(N, M, N),
        TopRightBack = new Vector3(N, M, -N);
        /// <summary>
        /// Culling input that sets Top and Bottom to 1 and leaves the other sides at their
        /// defaults.
        /// </summary>
        private CullingSides sides = new CullingSides() {
            Top = 1, Bottom = 1
        };

        #region OVERRIDE
        public override void Bake(int x, int y, int z, World world, Chunk chunk, MeshData context, Block block) {
            var center = GetCenter(x, y, z);
            var rotor = GetRotor(block.Rotation);
            var rotModel = new RotationModel(rotor);
            var culling = new CullingModel(x, y, z, chunk, rotModel, sides);

            // When every face is culled, no light or tile lookups are made.
            if (culling.Any) {
                var light = chunk.LightData.Get(x, y, z, rotor);
                var uvSide = TexturePacker.MainTileSet.GetTilePosition(block.ID, TileSet.Side.Default);
                var uvTop = TexturePacker.MainTileSet.GetTilePosition(block.ID, TileSet.Side.Top);

                if (culling.Top) {
                    context.AddQuad(center, TopLeftBack, TopLeftForward, TopRightForward, TopRightBack, uvTop, rotor, UVProjections.Top, light.Top());
                }

                if (culling.Bottom) {
                    // The bottom reuses the top tile and lists its corners in the reverse
                    // rotational order of the top face.
                    context.AddQuad(center, BottomLeftForward, BottomLeftBack, BottomRightBack, BottomRightForward, uvTop, rotor, UVProjections.Bottom, light.Bottom());
                }

                if (culling.Right) {
                    context.AddQuad(center, BottomRightBack, TopRightBack, TopRightForward, BottomRightForward, uvSide, rotor, UVProjections.Right, light.Right());
                }

                if (culling.Left) {
                    context.AddQuad(center, BottomLeftForward, TopLeftForward, TopLeftBack, BottomLeftBack, uvSide, rotor, UVProjections.Left, light.Left());
                }

                if (culling.Front) {
                    context.AddQuad(center, BottomRightForward, TopRightForward, TopLeftForward, BottomLeftForward, uvSide, rotor, UVProjections.Front, light.Forward());
                }

                if (culling.Back) {
                    context.AddQuad(center, BottomLeftBack, TopLeftBack, TopRightBack, BottomRightBack, uvSide, rotor, UVProjections.Back, light.Back());
                }
            }
        }
        #endregion
    }
}
