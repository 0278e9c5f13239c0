/*
 * Builds the render mesh for a rotatable thin plate that covers the full width and depth, with its
 * top face 0.1 above its bottom face. Bake rotates and culls the block, fetches light and two tile
 * positions once, and appends a lit quad for each face that CullingModel marks visible, so hidden
 * faces add no mesh data.
 */
using UnityEngine;

namespace GeoEngine.Shapes{
    public class PlateShape : RotableShape {

        /// <summary>
        /// Local corners before rotation. The Top corners sit at NegHalf+0.1f, so each side quad is
        /// 0.1 tall while the top and bottom are full-size squares. rot is passed to AddQuad
        /// separately.
        /// </summary>
        Vector3
        BottomLeftForward = new Vector3(NegHalf, NegHalf, Half),
        BottomLeftBack = new Vector3(NegHalf, NegHalf, NegHalf),
        BottomRightForward = new Vector3(Half, NegHalf, Half),
        BottomRightBack = new Vector3(Half, NegHalf, NegHalf),
        TopLeftForward = new Vector3(NegHalf, NegHalf+0.1f, Half),
        TopLeftBack = new Vector3(NegHalf, NegHalf+0.1f, NegHalf),
        TopRightForward = new Vector3(Half, NegHalf+0.1f, Half),
        TopRightBack = new Vector3(Half, NegHalf+0.1f, NegHalf);

        const float M = 0.5f;
        const int ShapeMask = 0b00000001; 
        /// <summary>
        /// The initializer runs after the ShapeMask constructor, so Top ends up 0 regardless of the
        /// mask; Bake passes the result to CullingModel.
        /// </summary>
        CullingSides sides = new CullingSides(ShapeMask){ Top = 0 };

        public override void Bake(int x, int y, int z, World world, Chunk chunk, MeshData context, Block block){
            Vector3 center = GetCenter(x, y, z);
            // rot feeds the RotationModel used for culling, the chunk.LightData.Get lookup for the
            // light charge, and every AddQuad call, so all three use the same orientation.
            Offset3 rot = GetRotor(block.Rotation);
            RotationModel rotation = new RotationModel(rot);
            CullingModel model = new CullingModel(x, y, z, chunk, rotation, sides);
            // When no face is visible, the method ends without touching context.
            if(model.Any){
                LightCharge charge = chunk.LightData.Get(x, y, z, rot);
                Vector2 side = TexturePacker.MainTileSet.GetTilePosition(block.ID, TileSet.Side.Default);
                // The Top tile is used for both the top and bottom faces, and the four sides share
                // the Default tile.
                Vector2 top = TexturePacker.MainTileSet.GetTilePosition(block.ID, TileSet.Side.Top);
                                    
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

                // The bottom corners go around the same rectangle in the opposite direction to the
                // top face, forward before back on the left edge.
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
    }
}
