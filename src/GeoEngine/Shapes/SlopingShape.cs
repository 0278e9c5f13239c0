/*
 * Builds the mesh for a rotatable ramp block from fixed local corners, with no neighbour checks
 * beyond culling. Bake rotates and culls, looks up the block's Default tile once, and appends one
 * quad per visible face. All faces are lit with MeshData.DefaultLightColors rather than chunk
 * light data.
 */
using UnityEngine;

namespace GeoEngine.Shapes{
    /// <summary>
    /// Ramp rising from the floor at the back edge to the full-height front edge, turned by the
    /// block's rotation.
    /// </summary>
    public class SlopingShape : RotableShape {

        /// <summary>
        /// TopLeftBack and TopRightBack lie at (Zero, Zero) in y and z, midway along the depth. The
        /// Top quad therefore runs from that line to the top front edge, and the Back quad runs
        /// from the bottom back edge up to the same line, so together they cover the incline in two
        /// pieces.
        /// </summary>
        Vector3
        BottomLeftForward = new Vector3(NegHalf, NegHalf, Half),
        BottomLeftBack = new Vector3(NegHalf, NegHalf, NegHalf),
        BottomRightForward = new Vector3(Half, NegHalf, Half),
        BottomRightBack = new Vector3(Half, NegHalf, NegHalf),
        TopLeftForward = new Vector3(NegHalf, Half, Half),
        TopLeftBack = new Vector3(NegHalf, Zero, Zero),
        TopRightForward = new Vector3(Half, Half, Half),
        TopRightBack = new Vector3(Half, Zero, Zero);


        const float V = 0.5f;
        const int ShapeMask = 0b00000001; 
        /// <summary>
        /// Only Bottom, Right, Left and Front are set to 1; Top and Back keep their defaults.
        /// CullingModel receives this set in Bake.
        /// </summary>
        CullingSides sides = new CullingSides{ Bottom = 1, Right = 1, Left = 1, Front = 1 };

        public override void Bake(int x, int y, int z, World world, Chunk chunk, MeshData context, Block block){
            Vector3 center = GetCenter(x, y, z);
            Offset3 rot = GetRotor(block.Rotation);
            RotationModel rotation = new RotationModel(rot);
            CullingModel model = new CullingModel(x, y, z, chunk, rotation, sides);
            
            if(model.Any){
                // One tile serves every face, including the top and bottom.
                Vector2 uv = TexturePacker.MainTileSet.GetTilePosition(block.ID, TileSet.Side.Default);
                
                if(model.Top) context.AddQuad(
                    center, 
                    TopLeftBack, 
                    TopLeftForward, 
                    TopRightForward, 
                    TopRightBack, 
                    uv, 
                    rot, 
                    UVProjections.Top,
                    MeshData.DefaultLightColors
                );
                if(model.Bottom) context.AddQuad(
                    center, 
                    BottomLeftForward, 
                    BottomLeftBack,
                    BottomRightBack,
                    BottomRightForward,
                    uv,
                    rot,
                    UVProjections.Bottom,
                    MeshData.DefaultLightColors
                );


                // Each side wall is a four-corner outline: bottom back, the midpoint TopRightBack,
                // top front, and bottom front. This lets the wall follow the ramp's profile
                // instead of being a full square.
                if(model.Right) context.AddQuad(
                    center, 
                    BottomRightBack,
                    TopRightBack,
                    TopRightForward,
                    BottomRightForward,
                    uv,
                    rot,
                    UVProjections.Right,
                    MeshData.DefaultLightColors
                );

                if(model.Left) context.AddQuad(
                    center, 
                    BottomLeftForward,
                    TopLeftForward,
                    TopLeftBack,
                    BottomLeftBack,
                    uv,
                    rot,
                    UVProjections.Left,
                    MeshData.DefaultLightColors
                );

                if(model.Front) context.AddQuad(
                    center, 
                    BottomRightForward,
                    TopRightForward,
                    TopLeftForward,
                    BottomLeftForward,
                    uv,
                    rot,
                    UVProjections.Front,
                    MeshData.DefaultLightColors
                );


                // Because the top edge of this quad is the TopLeftBack–TopRightBack line, it is
                // the lower part of the incline rather than a vertical wall.
                if(model.Back) context.AddQuad(
                    center,
                    BottomLeftBack,
                    TopLeftBack,
                    TopRightBack,
                    BottomRightBack,
                    uv,
                    rot,
                    UVProjections.Back,
                    MeshData.DefaultLightColors
                );
            }
        }
    }
}
