/*
 * Builds the mesh for a rotatable corner stair from a 3 by 3 by 3 lattice of points, treating the
 * upper half as four quarter columns. The front-left quarter always reaches full height, and the
 * back-right quarter always stops at the middle level. The front-right quarter is raised unless
 * the cell along +rotX is air, and the back-left quarter is raised unless the cell along -rotZ is
 * air. Bake culls faces, runs the two chunk.IsAir checks with CornerMask, then emits the lower
 * half and whichever quarter tops and walls that combination exposes. All quads share the Default
 * tile and MeshData.DefaultLightColors.
 */
using UnityEngine;

namespace GeoEngine.Shapes{
    public class StepsCornerShape : RotableShape {

        /// <summary>
        /// Letters A to H walk around the outline in the XZ plane: A is left-front, C right-front,
        /// E right-back and G left-back, with B, D, F and H at the edge midpoints. K is the centre
        /// column. The digit gives the level: 1 at NegHalf, 2 at Zero, 3 at Half. For example, D2
        /// is the right edge midpoint at middle height.
        /// </summary>
        public Vector3
        A1 = new Vector3(NegHalf, NegHalf, Half),
        B1 = new Vector3(Zero, NegHalf, Half),
        C1 = new Vector3(Half, NegHalf, Half),
        D1 = new Vector3(Half, NegHalf, Zero),
        E1 = new Vector3(Half, NegHalf, NegHalf),
        F1 = new Vector3(Zero, NegHalf, NegHalf),
        G1 = new Vector3(NegHalf, NegHalf, NegHalf),
        H1 = new Vector3(NegHalf, NegHalf, Zero),
        K1 = new Vector3(Zero, NegHalf, Zero),
        A2 = new Vector3(NegHalf, Zero, Half),
        B2 = new Vector3(Zero, Zero, Half),
        C2 = new Vector3(Half, Zero, Half),
        D2 = new Vector3(Half, Zero, Zero),
        E2 = new Vector3(Half, Zero, NegHalf),
        F2 = new Vector3(Zero, Zero, NegHalf),
        G2 = new Vector3(NegHalf, Zero, NegHalf),
        H2 = new Vector3(NegHalf, Zero, Zero),
        K2 = new Vector3(Zero, Zero, Zero),
        A3 = new Vector3(NegHalf, Half, Half),
        B3 = new Vector3(Zero, Half, Half),
        C3 = new Vector3(Half, Half, Half),
        D3 = new Vector3(Half, Half, Zero),
        E3 = new Vector3(Half, Half, NegHalf),
        F3 = new Vector3(Zero, Half, NegHalf),
        G3 = new Vector3(NegHalf, Half, NegHalf),
        H3 = new Vector3(NegHalf, Half, Zero),
        K3 = new Vector3(Zero, Half, Zero);

        
        const float V = 0.5f;
        const int ShapeMask = 0b00000001; 
        const int CornerMask = 0b11000000;
        /// <summary>
        /// Only Bottom, Left and Front are set to 1; the other sides keep their default values.
        /// This set is handed to CullingModel.
        /// </summary>
        CullingSides sides = new CullingSides{ Bottom = 1, Left = 1, Front = 1 };

        public override void Bake(int x, int y, int z, World world, Chunk chunk, MeshData context, Block block){
            Vector3 center = GetCenter(x, y, z);
            Offset3 rot = GetRotor(block.Rotation);
            RotationModel rotation = new RotationModel(rot);
            CullingModel model = new CullingModel(x, y, z, chunk, rotation, sides);
            if(model.Any){
                // The probed neighbours turn with the block: LeftCorner tests the position minus
                // rotZ, and RightCorner tests the position plus rotX. A true result lowers the
                // matching quarter to the middle level.
                bool LeftCorner = chunk.IsAir(x - rotation.rotZ.x, y - rotation.rotZ.y, z - rotation.rotZ.z, CornerMask); 
                bool RightCorner = chunk.IsAir(x + rotation.rotX.x, y + rotation.rotX.y, z + rotation.rotX.z, CornerMask);
                
                
                Vector2 uv = TexturePacker.MainTileSet.GetTilePosition(block.ID, TileSet.Side.Default);
                                    
                // A single quad covers the whole floor: A1, G1, E1, C1.
                if(model.Bottom) context.AddQuad(
                    center, 
                    A1, 
                    G1,
                    E1,
                    C1,
                    uv,
                    rot,
                    UVProjections.Bottom,
                    MeshData.DefaultLightColors
                );

                if(model.Top){
                    // The top of the front-left quarter is always at Half.
                    context.AddQuad(
                    center, 
                    H3,
                    A3,
                    B3,
                    K3,
                    uv,
                    rot,
                    UVProjections.Top,
                    MeshData.DefaultLightColors
                    );

                    // The top of the back-right quarter is always at the middle level.
                    context.AddQuad(
                        center, 
                        F2,
                        K2,
                        D2,
                        E2,
                        uv,
                        rot,
                        UVProjections.Top,
                        MeshData.DefaultLightColors
                    );

                    // The front-right quarter's top is at the middle level when the right
                    // neighbour is air, and at Half otherwise.
                    if(RightCorner){
                        context.AddQuad(
                            center, 
                            K2,
                            B2,
                            C2,
                            D2,
                            uv,
                            rot,
                            UVProjections.Top,
                            MeshData.DefaultLightColors
                        );
                    } else{
                        context.AddQuad(
                            center, 
                            K3,
                            B3,
                            C3,
                            D3,
                            uv,
                            rot,
                            UVProjections.Top,
                            MeshData.DefaultLightColors
                        );
                    }

                    // The back-left quarter's top follows LeftCorner the same way. For example, if
                    // both neighbours are air, only the front-left quarter is full height; if
                    // neither is air, only the back-right quarter stays low.
                    if(LeftCorner){
                        context.AddQuad(
                            center, 
                            G2,
                            H2,
                            K2,
                            F2,
                            uv,
                            rot,
                            UVProjections.Top,
                            MeshData.DefaultLightColors
                        );
                    } else{
                        context.AddQuad(
                            center, 
                            G3,
                            H3,
                            K3,
                            F3,
                            uv,
                            rot,
                            UVProjections.Top,
                            MeshData.DefaultLightColors
                        );
                    }
                    
                }

                if(model.Front){
                    // The lower half of the front wall spans the full width. Above it, only the
                    // front-left quarter's front is drawn here; the raised front-right quarter's
                    // front is added in the Right branch.
                    context.AddQuad(
                    center, 
                    C1,
                    C2,
                    A2,
                    A1,
                    uv,
                    rot,
                    UVProjections.Front,
                    MeshData.DefaultLightColors
                    );

                    context.AddQuad(
                    center, 
                    B2,
                    B3,
                    A3,
                    A2,
                    uv,
                    rot,
                    UVProjections.Front,
                    MeshData.DefaultLightColors
                    );
                
                }


                
                if(model.Back){
                    // The lower half of the back wall spans the full width.
                    context.AddQuad(
                        center,
                        G1,
                        G2,
                        E2,
                        E1,
                        uv,
                        rot,
                        UVProjections.Back,
                        MeshData.DefaultLightColors
                    );

                    if(LeftCorner){
                        // With the back-left quarter low, the only upper wall facing back here is
                        // the step at z Zero behind the front-left quarter.
                        context.AddQuad(
                        center,
                        H2,
                        H3,
                        K3,
                        K2,
                        uv,
                        rot,
                        UVProjections.Back,
                        MeshData.DefaultLightColors
                        );
                    } else{
                        // With the back-left quarter raised, its back, left and inner right walls
                        // are all emitted here. All three depend on model.Back, even though two of
                        // them use the Left and Right projections.
                        context.AddQuad(
                        center,
                        G2,
                        G3,
                        F3,
                        F2,
                        uv,
                        rot,
                        UVProjections.Back,
                        MeshData.DefaultLightColors
                        );

                        context.AddQuad(
                        center,
                        H2,
                        H3,
                        G3,
                        G2,
                        uv,
                        rot,
                        UVProjections.Left,
                        MeshData.DefaultLightColors
                        );

                        context.AddQuad(
                        center,
                        F2,
                        F3,
                        K3,
                        K2,
                        uv,
                        rot,
                        UVProjections.Right,
                        MeshData.DefaultLightColors
                        );
                    }
                }

                if(model.Right){
                    // The lower half of the right wall spans the full depth.
                    context.AddQuad(
                        center,
                        E1,
                        E2,
                        C2,
                        C1,
                        uv,
                        rot,
                        UVProjections.Right,
                        MeshData.DefaultLightColors
                        );

                    if(RightCorner){
                        // When the right neighbour is air, the front-right quarter is low, so the
                        // exposed wall is the right side of the front-left quarter at x Zero.
                        context.AddQuad(
                            center,
                            K2,
                            K3,
                            B3,
                            B2,
                            uv,
                            rot,
                            UVProjections.Right,
                            MeshData.DefaultLightColors
                            );
                    } else{
                        // With the front-right quarter raised, its outer right wall, its back wall
                        // at z Zero and its front wall are all added under model.Right. The last
                        // two use the Back and Front projections.
                        context.AddQuad(
                            center,
                            D2,
                            D3,
                            C3,
                            C2,
                            uv,
                            rot,
                            UVProjections.Right,
                            MeshData.DefaultLightColors
                            );

                        context.AddQuad(
                            center,
                            K2,
                            K3,
                            D3,
                            D2,
                            uv,
                            rot,
                            UVProjections.Back,
                            MeshData.DefaultLightColors
                            );

                        context.AddQuad(
                            center,
                            C2,
                            C3,
                            B3,
                            B2,
                            uv,
                            rot,
                            UVProjections.Front,
                            MeshData.DefaultLightColors
                            );
                    }
                }

                if(model.Left){
                    // The full-depth lower half of the left wall is drawn first, then only the
                    // front-left quarter's upper half. The back-left quarter's upper left wall
                    // comes from the Back branch when that quarter is raised.
                    context.AddQuad(
                        center,
                        A1,
                        A2,
                        G2,
                        G1,
                        uv,
                        rot,
                        UVProjections.Left,
                        MeshData.DefaultLightColors
                        );

                        context.AddQuad(
                        center,
                        A2,
                        A3,
                        H3,
                        H2,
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
