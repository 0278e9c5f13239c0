/*
 * Builds the mesh for a rotatable sloped corner piece whose surfaces change with two neighbouring
 * cells. Bake culls the faces, then asks chunk.IsAir, with cornerMask, about one cell along -rotZ
 * and one along +rotX. LeftCorner reshapes the Left and Back output and RightCorner reshapes the
 * Right and Front output. Each branch draws a full quad, a triangle made by repeating a corner, or
 * a triangle plus an extra sloped quad through XX. Every quad uses the single Default tile and
 * MeshData.DefaultLightColors, so no chunk light data is read.
 */
using UnityEngine;

namespace GeoEngine.Shapes{
    public class SlopingCornerShape : RotableShape {

        /// <summary>
        /// A1 to D1 go around the floor. Only A2, B2 and D2 are raised corners, with no point above
        /// C1. XX sits at (Zero, Zero, Zero), where the sloped quads meet.
        /// </summary>
        Vector3
        A1 = new Vector3(NegHalf, NegHalf, Half),
        B1 = new Vector3(Half, NegHalf, Half),
        C1 = new Vector3(Half, NegHalf, NegHalf),
        D1 = new Vector3(NegHalf, NegHalf, NegHalf),
        A2 = new Vector3(NegHalf, Half, Half),
        B2 = new Vector3(Half, Half, Half),
        D2 = new Vector3(NegHalf, Half, NegHalf),
        XX = new Vector3(Zero, Zero, Zero);

        const float V = 0.5f;
        const int ShapeMask = 0b00000001; 
        const int cornerMask = 0b110000;
        /// <summary>
        /// Only Bottom, Left and Front are set to 1; the other sides keep their default values.
        /// This set is given to CullingModel in Bake.
        /// </summary>
        CullingSides sides = new CullingSides{ Bottom = 1, Left = 1, Front = 1 };

        public override void Bake(int x, int y, int z, World world, Chunk chunk, MeshData context, Block block){
            Vector3 center = GetCenter(x, y, z);
            Offset3 rot = GetRotor(block.Rotation);
            RotationModel rotation = new RotationModel(rot);
            CullingModel model = new CullingModel(x, y, z, chunk, rotation, sides);
            if(model.Any){
                // Both probes follow the rotated axes, so they turn with the block. LeftCorner
                // tests the cell at the position minus rotZ, and RightCorner tests the cell at the
                // position plus rotX.
                bool LeftCorner = chunk.IsAir(x - rotation.rotZ.x, y - rotation.rotZ.y, z - rotation.rotZ.z, cornerMask); 
                bool RightCorner = chunk.IsAir(x + rotation.rotX.x, y + rotation.rotX.y, z + rotation.rotX.z, cornerMask);
                
                
                Vector2 uv = TexturePacker.MainTileSet.GetTilePosition(block.ID, TileSet.Side.Default);
                                    
                // One floor quad covers the whole footprint.
                if(model.Bottom) context.AddQuad(
                    center, 
                    A1, 
                    D1,
                    C1,
                    B1,
                    uv,
                    rot,
                    UVProjections.Bottom,
                    MeshData.DefaultLightColors
                );

                if(model.Right){
                    // When the right neighbour is air, one quad (C1, XX, A2, B1) covers this side.
                    // Otherwise the code emits a triangle C1-B2-B1 on the right wall (repeating B2
                    // collapses the quad) plus a sloped quad C1, XX, A2, B2.
                    if(RightCorner){
                        context.AddQuad(
                        center, 
                        C1,
                        XX,
                        A2,
                        B1,
                        uv,
                        rot,
                        UVProjections.Right,
                        MeshData.DefaultLightColors
                    );
                    } else{
                        context.AddQuad(
                        center, 
                        C1,
                        B2,
                        B2,
                        B1,
                        uv,
                        rot,
                        UVProjections.Right,
                        MeshData.DefaultLightColors
                    );
                        // This sloped quad uses the Back projection but is drawn only when
                        // model.Right is true.
                        context.AddQuad(
                        center, 
                        C1,
                        XX,
                        A2,
                        B2,
                        uv,
                        rot,
                        UVProjections.Back,
                        MeshData.DefaultLightColors
                    );
                    }
                    
                }

                if(model.Left){
                    // When LeftCorner is true, the code draws the triangle A1-A2-D1 (A2 repeated).
                    // When it is false, it draws the full left wall A1, A2, D2, D1 up to the
                    // raised back-left corner D2.
                    if(LeftCorner){
                        context.AddQuad(
                        center, 
                        A1,
                        A2,
                        A2,
                        D1,
                        uv,
                        rot,
                        UVProjections.Left,
                        MeshData.DefaultLightColors
                    );
                    } else{
                        context.AddQuad(
                            center, 
                            A1,
                            A2,
                            D2,
                            D1,
                            uv,
                            rot,
                            UVProjections.Left,
                            MeshData.DefaultLightColors
                        );
                    }
                    
                }

                if(model.Front){
                    // The front wall depends on RightCorner, not LeftCorner. It is the triangle
                    // B1-A2-A1 when the right neighbour is air and a full quad up to B2 otherwise.
                    if(RightCorner){
                        context.AddQuad(
                        center, 
                        B1,
                        A2,
                        A2,
                        A1,
                        uv,
                        rot,
                        UVProjections.Front,
                        MeshData.DefaultLightColors
                    );
                    } else{
                        context.AddQuad(
                        center, 
                        B1,
                        B2,
                        A2,
                        A1,
                        uv,
                        rot,
                        UVProjections.Front,
                        MeshData.DefaultLightColors
                    );
                    }
                    
                }
                


                
                if(model.Back){
                    // When LeftCorner is true, the code draws the quad D1, A2, XX, C1. When it is
                    // false, it draws the triangle D1-D2-C1 on the back wall plus the sloped quad
                    // D2, A2, XX, C1, which is gated by model.Back even though it uses the Right
                    // projection.
                    if(LeftCorner){
                        context.AddQuad(
                        center,
                        D1,
                        A2,
                        XX,
                        C1,
                        uv,
                        rot,
                        UVProjections.Back,
                        MeshData.DefaultLightColors
                    );

                    } else{
                        context.AddQuad(
                        center,
                        D1,
                        D2,
                        D2,
                        C1,
                        uv,
                        rot,
                        UVProjections.Back,
                        MeshData.DefaultLightColors
                    );

                    context.AddQuad(
                        center,
                        D2,
                        A2,
                        XX,
                        C1,
                        uv,
                        rot,
                        UVProjections.Right,
                        MeshData.DefaultLightColors
                    );
                    }
                    
                }
                    
                
            }
        }
    }
}
