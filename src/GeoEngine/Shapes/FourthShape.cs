/*
 * Builds the render mesh for a rotatable flat slab that spans the full width and depth but rises
 * only Fourth above its bottom face, and decides how such blocks merge when stacked. Bake rotates
 * and culls the block, fetches light and the side and top tile positions once, then appends one
 * quad for each face that CullingModel reports as visible. OnStack maps the incoming block's Shape
 * number to a new Shape on the block already in place and passes anything it does not handle to
 * the base class.
 */
using UnityEngine;

namespace GeoEngine.Shapes{
    public class FourthShape : RotableShape {

        /// <summary>
        /// Corner positions in the block's unrotated local space. The four Top corners share the
        /// height NegHalf+Fourth, so the top face sits Fourth above the bottom face. Rotation is
        /// not built into these points; each AddQuad call receives rot alongside them.
        /// </summary>
        Vector3
        BottomLeftForward = new Vector3(NegHalf, NegHalf, Half),
        BottomLeftBack = new Vector3(NegHalf, NegHalf, NegHalf),
        BottomRightForward = new Vector3(Half, NegHalf, Half),
        BottomRightBack = new Vector3(Half, NegHalf, NegHalf),
        TopLeftForward = new Vector3(NegHalf, NegHalf+Fourth, Half),
        TopLeftBack = new Vector3(NegHalf, NegHalf+Fourth, NegHalf),
        TopRightForward = new Vector3(Half, NegHalf+Fourth, Half),
        TopRightBack = new Vector3(Half, NegHalf+Fourth, NegHalf);
        const float V = 0.5f;
        const float N = 0.25f;
        const int ShapeMask = 0b00000001; 
        /// <summary>
        /// The object initializer runs after the CullingSides(ShapeMask) constructor, so Top ends
        /// up 0 whatever ShapeMask set for it; Bake hands this set to CullingModel.
        /// </summary>
        CullingSides sides = new CullingSides(ShapeMask){ Top = 0 };

        public override void Bake(int x, int y, int z, World world, Chunk chunk, MeshData context, Block block){
            Vector3 center = GetCenter(x, y, z);
            // The single rot value is used three ways: to build the RotationModel for culling, to
            // fetch light through chunk.LightData.Get, and to orient every quad, which keeps the
            // three in agreement.
            Offset3 rot = GetRotor(block.Rotation);
            RotationModel rotation = new RotationModel(rot);
            CullingModel model = new CullingModel(x, y, z, chunk, rotation, sides);
            // When no face is visible, nothing is added to context and the light and tile lookups
            // are skipped.
            if(model.Any){
                LightCharge charge = chunk.LightData.Get(x, y, z, rot);
                // Only two tiles are looked up. The Default tile covers all four vertical faces,
                // and the Top tile is reused for both the top and the bottom.
                Vector2 side = TexturePacker.MainTileSet.GetTilePosition(block.ID, TileSet.Side.Default);
                Vector2 top = TexturePacker.MainTileSet.GetTilePosition(block.ID, TileSet.Side.Top);
                                    
                // Corners go around the raised face in order: left-back, left-forward,
                // right-forward, right-back.
                if(model.Top) context.AddQuad(
                    center, 
                    TopLeftBack, 
                    TopLeftForward, 
                    TopRightForward, 
                    TopRightBack, 
                    top, 
                    rot, 
                    UVProjections.Top,
                    charge.Top()
                );

                // The bottom face also uses the top tile; only the corner order, the projection
                // and the light value differ.
                if(model.Bottom) context.AddQuad(
                    center, 
                    BottomLeftForward, 
                    BottomLeftBack,
                    BottomRightBack,
                    BottomRightForward,
                    top,
                    rot,
                    UVProjections.Bottom,
                    charge.Bottom()
                );


                if(model.Right) context.AddQuad(
                    center, 
                    BottomRightBack,
                    TopRightBack,
                    TopRightForward,
                    BottomRightForward,
                    side,
                    rot,
                    UVProjections.Right,
                    charge.Right()
                );

                if(model.Left) context.AddQuad(
                    center, 
                    BottomLeftForward,
                    TopLeftForward,
                    TopLeftBack,
                    BottomLeftBack,
                    side,
                    rot,
                    UVProjections.Left,
                    charge.Left()
                );

                // The front face takes its light from charge.Forward().
                if(model.Front) context.AddQuad(
                    center, 
                    BottomRightForward,
                    TopRightForward,
                    TopLeftForward,
                    BottomLeftForward,
                    side,
                    rot,
                    UVProjections.Front,
                    charge.Forward()
                );


                if(model.Back) context.AddQuad(
                    center,
                    BottomLeftBack,
                    TopLeftBack,
                    TopRightBack,
                    BottomRightBack,
                    side,
                    rot,
                    UVProjections.Back,
                    charge.Back()
                );
            }
        }

        /// <summary>
        /// Same-ID stacking: a new Shape 1 turns the current block into Shape 9, a new Shape 2 into
        /// Shape 1, and a new Shape 9 into Shape 0. For example, dropping a Shape 2 block onto a
        /// matching block returns the current block with Shape 1.
        /// </summary>
        public override Block OnStack(Block newBlock, Block currentBlock){ //determines if current block should stack with the new one
            if(currentBlock.ID == newBlock.ID){
                if(newBlock.Shape == 1){
                    // The block returned is currentBlock with only its Shape changed, so fields
                    // such as Rotation come from the block already in place rather than from
                    // newBlock.
                    currentBlock.Shape = 9;
                    return currentBlock;
                } else if(newBlock.Shape == 2){
                    currentBlock.Shape = 1;
                    return currentBlock;
                } else if(newBlock.Shape == 9){
                    currentBlock.Shape = 0;
                    return currentBlock;
                }
            }

            // Reached when the IDs differ or the new Shape is not 1, 2 or 9.
            return base.OnStack(newBlock, currentBlock);
        }
    }
}
