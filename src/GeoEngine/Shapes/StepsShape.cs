/*
 * Builds the mesh for a rotatable two-step stair: a full-height front half and a half-height back
 * half, which gives an L-shaped profile from the sides. Bake rotates and culls, reads the Default
 * tile once, and emits the bottom and front as single quads. Top, back, right and left each take
 * two quads, one per step. Every quad is lit with MeshData.DefaultLightColors.
 */
using UnityEngine;

namespace GeoEngine.Shapes{
    public class StepsShape : RotableShape {

        /// <summary>
        /// Corners in unrotated local space. The Middle* points sit at height Zero, while the
        /// *Middle points mark depth Zero, where the upper step ends. For example, TopLeftMiddle is
        /// at full height and BottomLeftMiddle is on the floor, both at z Zero.
        /// </summary>
        Vector3
        BottomLeftForward = new Vector3(NegHalf, NegHalf, Half),
        BottomLeftBack = new Vector3(NegHalf, NegHalf, NegHalf),
        BottomRightForward = new Vector3(Half, NegHalf, Half),
        BottomRightBack = new Vector3(Half, NegHalf, NegHalf),
        TopLeftForward = new Vector3(NegHalf, Half, Half),
        TopRightForward = new Vector3(Half, Half, Half),
        MiddleLeftBack = new Vector3(NegHalf, Zero, NegHalf),
        MiddleRightBack = new Vector3(Half, Zero, NegHalf),
        MiddleLeft = new Vector3(NegHalf, Zero, Zero),
        MiddleRight = new Vector3(Half, Zero, Zero),
        TopLeftMiddle = new Vector3(NegHalf, Half, Zero),
        TopRightMiddle = new Vector3(Half, Half, Zero),
        BottomLeftMiddle = new Vector3(NegHalf, NegHalf, Zero),
        BottomRightMiddle = new Vector3(Half, NegHalf, Zero);

        
        const float V = 0.5f;
        const int ShapeMask = 0b00000001; 
        /// <summary>
        /// Only Bottom, Right, Left and Front are set to 1; Top and Back keep their defaults. This
        /// set is handed to CullingModel.
        /// </summary>
        CullingSides sides = new CullingSides{ Bottom = 1, Right = 1, Left = 1, Front = 1 };

        public override void Bake(int x, int y, int z, World world, Chunk chunk, MeshData context, Block block){
            Vector3 center = GetCenter(x, y, z);
            Offset3 rot = GetRotor(block.Rotation);
            RotationModel rotation = new RotationModel(rot);
            CullingModel model = new CullingModel(x, y, z, chunk, rotation, sides);
            if(model.Any){
                
                // A single tile covers every face of the stair.
                Vector2 uv = TexturePacker.MainTileSet.GetTilePosition(block.ID, TileSet.Side.Default);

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

                // The front wall is a single full-height quad across the whole width.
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

                if(model.Top){
                    // The upper tread is at Half and runs from z Zero to the front edge.
                    context.AddQuad(
                        center, 
                        TopLeftMiddle,
                        TopLeftForward,
                        TopRightForward,
                        TopRightMiddle,
                        uv,
                        rot,
                        UVProjections.Top,
                        MeshData.DefaultLightColors
                    );

                    // The lower tread is at Zero and runs from the back edge to z Zero.
                    context.AddQuad(
                        center, 
                        MiddleLeftBack,
                        MiddleLeft,
                        MiddleRight,
                        MiddleRightBack,
                        uv,
                        rot,
                        UVProjections.Top,
                        MeshData.DefaultLightColors
                    );
                }

                if(model.Back) {
                    // Two back-facing risers: the lower one at the back edge, from the floor up to
                    // Zero, and the upper one at z Zero, from Zero up to Half. Both use the Back
                    // projection.
                    context.AddQuad(
                        center,
                        BottomLeftBack,
                        MiddleLeftBack,
                        MiddleRightBack,
                        BottomRightBack,
                        uv,
                        rot,
                        UVProjections.Back,
                        MeshData.DefaultLightColors
                    );

                    context.AddQuad(
                        center,
                        MiddleLeft,
                        TopLeftMiddle,
                        TopRightMiddle,
                        MiddleRight,
                        uv,
                        rot,
                        UVProjections.Back,
                        MeshData.DefaultLightColors
                    );

                }

                if(model.Right){
                    // Each side wall is split into a full-height front rectangle and a half-height
                    // back rectangle that meet along z Zero, because each AddQuad call takes
                    // exactly four corners.
                    context.AddQuad(
                        center, 
                        BottomRightMiddle,
                        TopRightMiddle,
                        TopRightForward,
                        BottomRightForward,
                        uv,
                        rot,
                        UVProjections.Right,
                        MeshData.DefaultLightColors
                    );

                    context.AddQuad(
                        center, 
                        BottomRightBack,
                        MiddleRightBack,
                        MiddleRight,
                        BottomRightMiddle,
                        uv,
                        rot,
                        UVProjections.Right,
                        MeshData.DefaultLightColors
                    );
                }

                if(model.Left){
                    // The left wall uses the same split as the right, at the NegHalf x side.
                    context.AddQuad(
                        center, 
                        BottomLeftForward,
                        TopLeftForward,
                        TopLeftMiddle,
                        BottomLeftMiddle,
                        uv,
                        rot,
                        UVProjections.Left,
                        MeshData.DefaultLightColors
                    );

                    // The half-height back rectangle runs from BottomLeftMiddle up to MiddleLeft
                    // and back to the back edge.
                    context.AddQuad(
                        center, 
                        BottomLeftMiddle,
                        MiddleLeft,
                        MiddleLeftBack,
                        BottomLeftBack,
                        uv,
                        rot,
                        UVProjections.Left,
                        MeshData.DefaultLightColors
                    );
                }
                
            }
        }
    }
}
