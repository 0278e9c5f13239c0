/*
 * Builds the mesh for a block three quarters of a cell tall: full width and depth, from the cell
 * floor up to 0.25 above centre. Bake rotates it by the block's rotation, lets a culling model
 * pick the exposed faces and adds one lit quad per face. Top and bottom use the top tile, and the
 * sides use the default tile. OnStack changes what happens when a same-ID block with Shape 2 is
 * placed onto this one.
 */
using UnityEngine;
using GeoEngine;
using GeoEngine.Render;

namespace GeoEngine.Shapes
{
    public class ThreeQuartersShape : RotableShape {
        // Constants
        const float V = 0.5f;       // Full height
        /// <summary>
        /// N is the top face's height above centre, so the block spans y from -0.5 to 0.25, a
        /// height of 0.75, while V is the half-extent on every other side.
        /// </summary>
        const float N = 0.25f;      // Half height
        const int ShapeMask = 1;    // 1 - Кубоид

        // Local shape values
        private Vector3
        BottomLeftForward = new Vector3(-V, -V, V),
        BottomLeftBack = new Vector3(-V, -V, -V),
        BottomRightForward = new Vector3(V, -V, V),
        BottomRightBack = new Vector3(V, -V, -V),
        TopLeftForward = new Vector3(-V, N, V),
        TopLeftBack = new Vector3(-V, N, -V),
        TopRightForward = new Vector3(V, N, V),
        TopRightBack = new Vector3(V, N, -V);
        /// <summary>
        /// Built from CullingSides(1) with Top then set to 0; the top is the one face that stops
        /// short of the cell boundary.
        /// </summary>
        private CullingSides sides = new CullingSides(1) {
            Top = 0
        };

        #region OVERRIDE
        public override void Bake(int x, int y, int z, World world, Chunk chunk, MeshData context, Block block) {
            var center = GetCenter(x, y, z);
            var rotor = GetRotor(block.Rotation);
            var rotModel = new RotationModel(rotor);
            var culling = new CullingModel(x, y, z, chunk, rotModel, sides);

            // When every face is culled, the light and tile lookups are skipped.
            if (culling.Any) {
                var light = chunk.LightData.Get(x, y, z, rotor);
                var uvSide = TexturePacker.MainTileSet.GetTilePosition(block.ID, TileSet.Side.Default);
                var uvTop = TexturePacker.MainTileSet.GetTilePosition(block.ID, TileSet.Side.Top);

                if (culling.Top) {
                    context.AddQuad(center, TopLeftBack, TopLeftForward, TopRightForward, TopRightBack, uvTop, rotor, UVProjections.Top, light.Top());
                }

                if (culling.Bottom) {
                    // The bottom reuses the top tile, with its corners listed in the reverse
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
        public override Block OnStack(Block newBlock, Block currentBlock) {
            // Placing a same-ID block whose Shape is 2 keeps the current block, sets its Shape to
            // 0 and returns it; every other case falls back to the base rule.
            if (currentBlock.ID == newBlock.ID && newBlock.Shape == 2) {
                currentBlock.Shape = 0;
                return currentBlock;
            }

            return base.OnStack(newBlock, currentBlock);
        }
        #endregion
    }
}
