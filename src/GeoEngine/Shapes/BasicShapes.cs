/*
 * Builds the mesh quads for four block shapes: a twelve-sided prism, a capped variant of it, a
 * full cube and a half-height slab. Every Bake follows the same path. It takes the cell centre
 * from the grid coordinates and a rotor from the block's Rotation byte. It builds a CullingModel
 * from the chunk, a RotationModel and the shape's CullingSides, which decides which of the six
 * sides to emit. For each visible side it looks up a tile in TexturePacker.MainTileSet by block ID
 * and side, then appends quads to the MeshData context. The roll shapes light with
 * MeshData.DefaultLightColors, while the cube and slab read per-face light from chunk.LightData.
 */
using UnityEngine;
using System.Linq;
using Vector3f = UnityEngine.Vector3;
using Vector2f = UnityEngine.Vector2;

namespace GeoEngine.Shapes
{
    /// <summary>
    /// A vertical twelve-sided prism filling the cell's full height, with its wall split into four
    /// groups of three strips so each group can be culled with one of the four horizontal cube
    /// sides.
    /// </summary>
    public class RollShape : RotableShape
    {
        /// <summary>
        /// Bottom ring at y = -0.5, with one point every 30° on a circle of radius 0.5. For
        /// example, B0 = (-0.433, 0.25) has length √(0.1875 + 0.0625) = 0.5. The letters run
        /// counter-clockwise seen from above, from L (-x) through F (+z), R (+x) and B (-z); the
        /// prism wall is built from consecutive pairs.
        /// </summary>
        protected UnityEngine.Vector3 A0 = new UnityEngine.Vector3(-0.5f, -0.5f, 0f); // L
        protected UnityEngine.Vector3 B0 = new UnityEngine.Vector3(-0.433f, -0.5f, 0.25f); // LLF
        protected UnityEngine.Vector3 C0 = new UnityEngine.Vector3(-0.25f, -0.5f, 0.433f); // LF
        protected UnityEngine.Vector3 D0 = new UnityEngine.Vector3(0f, -0.5f, 0.5f); // F
        protected UnityEngine.Vector3 E0 = new UnityEngine.Vector3(0.25f, -0.5f, 0.433f); // RF
        protected UnityEngine.Vector3 F0 = new UnityEngine.Vector3(0.433f, -0.5f, 0.25f); // RRF
        protected UnityEngine.Vector3 G0 = new UnityEngine.Vector3(0.5f, -0.5f, 0f); // R
        protected UnityEngine.Vector3 H0 = new UnityEngine.Vector3(0.433f, -0.5f, -0.25f); // RRB
        protected UnityEngine.Vector3 I0 = new UnityEngine.Vector3(0.25f, -0.5f, -0.433f); // RB
        protected UnityEngine.Vector3 J0 = new UnityEngine.Vector3(0f, -0.5f, -0.5f); // B
        protected UnityEngine.Vector3 K0 = new UnityEngine.Vector3(-0.25f, -0.5f, -0.433f); // LB
        protected UnityEngine.Vector3 L0 = new UnityEngine.Vector3(-0.433f, -0.5f, -0.25f); // LLB

        /// <summary>
        /// Top ring, matching the bottom ring point for point at y = +0.5, so each wall strip joins
        /// letter N of the bottom ring to letter N of this ring.
        /// </summary>
        protected UnityEngine.Vector3 TopA = new UnityEngine.Vector3(-0.5f, 0.5f, 0f); // L
        protected UnityEngine.Vector3 TopB = new UnityEngine.Vector3(-0.433f, 0.5f, 0.25f); // LLF
        protected UnityEngine.Vector3 TopC = new UnityEngine.Vector3(-0.25f, 0.5f, 0.433f); // LF
        protected UnityEngine.Vector3 TopD = new UnityEngine.Vector3(0f, 0.5f, 0.5f); // F
        protected UnityEngine.Vector3 TopE = new UnityEngine.Vector3(0.25f, 0.5f, 0.433f); // RF
        protected UnityEngine.Vector3 TopF = new UnityEngine.Vector3(0.433f, 0.5f, 0.25f); // RRF
        protected UnityEngine.Vector3 TopG = new UnityEngine.Vector3(0.5f, 0.5f, 0f); // R
        protected UnityEngine.Vector3 TopH = new UnityEngine.Vector3(0.433f, 0.5f, -0.25f); // RRB
        protected UnityEngine.Vector3 TopI = new UnityEngine.Vector3(0.25f, 0.5f, -0.433f); // RB
        protected UnityEngine.Vector3 TopJ = new UnityEngine.Vector3(0f, 0.5f, -0.5f); // B
        protected UnityEngine.Vector3 TopK = new UnityEngine.Vector3(-0.25f, 0.5f, -0.433f); // LB
        protected UnityEngine.Vector3 TopL = new UnityEngine.Vector3(-0.433f, 0.5f, -0.25f); // LLB

        protected const float V = 0.5f; // radius of the circle of the shape wall
        /// <summary>
        /// A and B are 0.5·sin 30° and 0.5·cos 30°, the two off-axis coordinates that recur in the
        /// ring points above; Bake uses the literal values in those fields, not these constants.
        /// </summary>
        protected const float A = 0.25f;
        protected const float B = 0.433f;

        /// <summary>
        /// Only Top and Bottom are set to 1 here, the value HalfShape's comment describes as
        /// letting an adjoining cube hide that side; the four wall sides keep whatever CullingSides
        /// gives by default.
        /// </summary>
        protected CullingSides rollSides = new CullingSides()
        {
            Top = 1,
            Bottom = 1,
        };

        private const int ShapeMask = 1;

        /// <summary>
        /// Emits up to 26 quads: 5 for each flat cap and 3 wall strips for each of the four
        /// horizontal sides. All six UV tiles are fetched once up front, because several sides may
        /// be drawn.
        /// </summary>
        public override void Bake(int x, int y, int z, World world, Chunk chunk, MeshData context, Block block)
        {
            Vector3f center = GetCenter(x, y, z);

            // The same rotor goes to both the culling model and every AddQuad call, so the
            // neighbour checks and the emitted vertices agree on which way the block faces.
            var rotor = GetRotor(block.Rotation);

            var rotationModel = new RotationModel(rotor);
            var cullingModel = new CullingModel(x, y, z, chunk, rotationModel, rollSides);

            // When every side is culled, the method returns without any tile lookups or quads.
            if (cullingModel.Any)
            {
                Vector2f topUV = TexturePacker.MainTileSet.GetTilePosition(block.ID, TileSet.Side.Top);
                Vector2f bottomUV = TexturePacker.MainTileSet.GetTilePosition(block.ID, TileSet.Side.Bottom);
                Vector2f rightUV = TexturePacker.MainTileSet.GetTilePosition(block.ID, TileSet.Side.Right);
                Vector2f leftUV = TexturePacker.MainTileSet.GetTilePosition(block.ID, TileSet.Side.Left);
                Vector2f frontUV = TexturePacker.MainTileSet.GetTilePosition(block.ID, TileSet.Side.Front);
                Vector2f backUV = TexturePacker.MainTileSet.GetTilePosition(block.ID, TileSet.Side.Back);

                if (cullingModel.Top)
                {
                    // The top 12-gon is filled by a central square L-C-F-I, whose corners are
                    // every third ring point, 90° apart. Four side quads each span one square edge
                    // plus the two ring points between its corners, e.g. A, B, C, L. Together the
                    // five quads cover the whole disc.
                    context.AddQuad(center, TopL, TopC, TopF, TopI, topUV, rotor, UVProjections.Top, MeshData.DefaultLightColors);
                    context.AddQuad(center, TopA, TopB, TopC, TopL, topUV, rotor, UVProjections.Top, MeshData.DefaultLightColors);
                    context.AddQuad(center, TopC, TopD, TopE, TopF, topUV, rotor, UVProjections.Top, MeshData.DefaultLightColors);
                    context.AddQuad(center, TopF, TopG, TopH, TopI, topUV, rotor, UVProjections.Top, MeshData.DefaultLightColors);
                    context.AddQuad(center, TopI, TopJ, TopK, TopL, topUV, rotor, UVProjections.Top, MeshData.DefaultLightColors);
                }

                if (cullingModel.Bottom)
                {
                    // Same five-quad split as the top, but each quad lists its corners in reverse
                    // order (C, L, I, F against L, C, F, I) so its winding runs the other way for
                    // a face looking down.
                    context.AddQuad(center, C0, L0, I0, F0, bottomUV, rotor, UVProjections.Bottom, MeshData.DefaultLightColors);
                    context.AddQuad(center, B0, A0, L0, C0, bottomUV, rotor, UVProjections.Bottom, MeshData.DefaultLightColors);
                    context.AddQuad(center, D0, C0, F0, E0, bottomUV, rotor, UVProjections.Bottom, MeshData.DefaultLightColors);
                    context.AddQuad(center, G0, F0, I0, H0, bottomUV, rotor, UVProjections.Bottom, MeshData.DefaultLightColors);
                    context.AddQuad(center, J0, I0, L0, K0, bottomUV, rotor, UVProjections.Bottom, MeshData.DefaultLightColors);
                }

                if (cullingModel.Right)
                {
                    // Each wall strip goes bottom point, top point, previous top point, previous
                    // bottom point. The right group takes the three segments F–G, G–H and H–I,
                    // which lie around the +x point G.
                    context.AddQuad(center, G0, TopG, TopF, F0, rightUV, rotor, UVProjections.Right, MeshData.DefaultLightColors);
                    context.AddQuad(center, H0, TopH, TopG, G0, rightUV, rotor, UVProjections.Right, MeshData.DefaultLightColors);
                    context.AddQuad(center, I0, TopI, TopH, H0, rightUV, rotor, UVProjections.Right, MeshData.DefaultLightColors);
                }

                // The left group takes segments L–A, A–B and B–C around the -x point A; the strips
                // are listed in the same order pattern as the right group.
                if (cullingModel.Left)
                {
                    // The first quad wraps around the ring from L0/TopL back to A0/TopA, closing the
                    // circle.
                    context.AddQuad(center, A0, TopA, TopL, L0, leftUV, rotor, UVProjections.Left, MeshData.DefaultLightColors);
                    context.AddQuad(center, B0, TopB, TopA, A0, leftUV, rotor, UVProjections.Left, MeshData.DefaultLightColors);
                    context.AddQuad(center, C0, TopC, TopB, B0, leftUV, rotor, UVProjections.Left, MeshData.DefaultLightColors);
                }

                // Front covers the three segments C–D, D–E and E–F around the +z point D.
                if (cullingModel.Front)
                {
                    context.AddQuad(center, D0, TopD, TopC, C0, frontUV, rotor, UVProjections.Front, MeshData.DefaultLightColors);
                    context.AddQuad(center, E0, TopE, TopD, D0, frontUV, rotor, UVProjections.Front, MeshData.DefaultLightColors);
                    context.AddQuad(center, F0, TopF, TopE, E0, frontUV, rotor, UVProjections.Front, MeshData.DefaultLightColors);
                }

                // Back covers the three segments I–J, J–K and K–L around the -z point J, so the
                // four groups together use all twelve wall segments once each.
                if (cullingModel.Back)
                {
                    context.AddQuad(center, J0, TopJ, TopI, I0, backUV, rotor, UVProjections.Back, MeshData.DefaultLightColors);
                    context.AddQuad(center, K0, TopK, TopJ, J0, backUV, rotor, UVProjections.Back, MeshData.DefaultLightColors);
                    context.AddQuad(center, L0, TopL, TopK, K0, backUV, rotor, UVProjections.Back, MeshData.DefaultLightColors);
                }
            }
        }
    }

    /// <summary>
    /// A roll whose wall stops short of the top and is covered by a cap. Where |x| ≥ 0.25 the cap
    /// fills y 0.25 to 0.5 across the full depth; in the middle band |x| &lt; 0.25 it fills only y
    /// 0.4375 to 0.5. It reuses the inherited bottom ring A0..L0 but not the inherited top ring.
    /// </summary>
    public class RollCapShape : RollShape
    {
        /// <summary>
        /// Wall tops. Points A, B, F, G, H and L have |x| ≥ 0.433, so they stop at y = 0.25, the
        /// underside of the cap's outer parts. C, D, E, I, J and K have |x| ≤ 0.25, so they rise to
        /// 0.4375, the underside of the thin middle band. The wall therefore meets the cap without
        /// a gap.
        /// </summary>
        private UnityEngine.Vector3 A1 = new UnityEngine.Vector3(-0.5f, 0.25f, 0f); // L
        private UnityEngine.Vector3 B1 = new UnityEngine.Vector3(-0.433f, 0.25f, 0.25f); // LLF
        private UnityEngine.Vector3 C1 = new UnityEngine.Vector3(-0.25f, 0.4375f, 0.433f); // LF
        private UnityEngine.Vector3 D1 = new UnityEngine.Vector3(0f, 0.4375f, 0.5f); // F
        private UnityEngine.Vector3 E1 = new UnityEngine.Vector3(0.25f, 0.4375f, 0.433f); // RF
        private UnityEngine.Vector3 F1 = new UnityEngine.Vector3(0.433f, 0.25f, 0.25f); // RRF
        private UnityEngine.Vector3 G1 = new UnityEngine.Vector3(0.5f, 0.25f, 0f); // R
        private UnityEngine.Vector3 H1 = new UnityEngine.Vector3(0.433f, 0.25f, -0.25f); // RRB
        private UnityEngine.Vector3 I1 = new UnityEngine.Vector3(0.25f, 0.4375f, -0.433f); // RB
        private UnityEngine.Vector3 J1 = new UnityEngine.Vector3(0f, 0.4375f, -0.5f); // B
        private UnityEngine.Vector3 K1 = new UnityEngine.Vector3(-0.25f, 0.4375f, -0.433f); // LB
        private UnityEngine.Vector3 L1 = new UnityEngine.Vector3(-0.433f, 0.25f, -0.25f); // LLB

        /// <summary>
        /// Corners on the z = +0.5 edge at the cap's lower level y = 0.25. The AA/BB pair spans x
        /// 0.25..0.5 and the CC/DD pair spans x -0.5..-0.25.
        /// </summary>
        private UnityEngine.Vector3 AA0 = new UnityEngine.Vector3(0.5f, 0.25f, 0.5f); // RRF
        private UnityEngine.Vector3 BB0 = new UnityEngine.Vector3(0.25f, 0.25f, 0.5f); // RF
        private UnityEngine.Vector3 CC0 = new UnityEngine.Vector3(-0.25f, 0.25f, 0.5f); // LF
        private UnityEngine.Vector3 DD0 = new UnityEngine.Vector3(-0.5f, 0.25f, 0.5f); // LLF

        /// <summary>
        /// The same four x positions at y = 0.5, the top of the cell.
        /// </summary>
        private UnityEngine.Vector3 AA1 = new UnityEngine.Vector3(0.5f, 0.5f, 0.5f); // RRF
        private UnityEngine.Vector3 BB1 = new UnityEngine.Vector3(0.25f, 0.5f, 0.5f); // RF
        private UnityEngine.Vector3 CC1 = new UnityEngine.Vector3(-0.25f, 0.5f, 0.5f); // LF
        private UnityEngine.Vector3 DD1 = new UnityEngine.Vector3(-0.5f, 0.5f, 0.5f); // LLF

        /// <summary>
        /// The middle band's lower edge on the front face, at y = 0.4375 and x = ±0.25.
        /// </summary>
        private UnityEngine.Vector3 BB2 = new UnityEngine.Vector3(0.25f, 0.4375f, 0.5f); // RF
        private UnityEngine.Vector3 CC2 = new UnityEngine.Vector3(-0.25f, 0.4375f, 0.5f); // LF

        /// <summary>
        /// The back-edge (z = -0.5) counterparts of AA0..DD0. EE/FF sit on the -x side and GG/HH on
        /// the +x side.
        /// </summary>
        private UnityEngine.Vector3 EE0 = new UnityEngine.Vector3(-0.5f, 0.25f, -0.5f); // LLB
        private UnityEngine.Vector3 FF0 = new UnityEngine.Vector3(-0.25f, 0.25f, -0.5f); // LB
        private UnityEngine.Vector3 GG0 = new UnityEngine.Vector3(0.25f, 0.25f, -0.5f); // RB
        private UnityEngine.Vector3 HH0 = new UnityEngine.Vector3(0.5f, 0.25f, -0.5f); // RRB

        private UnityEngine.Vector3 EE1 = new UnityEngine.Vector3(-0.5f, 0.5f, -0.5f); // LLB
        private UnityEngine.Vector3 FF1 = new UnityEngine.Vector3(-0.25f, 0.5f, -0.5f); // LB
        private UnityEngine.Vector3 GG1 = new UnityEngine.Vector3(0.25f, 0.5f, -0.5f); // RB
        private UnityEngine.Vector3 HH1 = new UnityEngine.Vector3(0.5f, 0.5f, -0.5f); // RRB

        /// <summary>
        /// The back-edge counterparts of BB2 and CC2, at the middle band's lower level.
        /// </summary>
        private UnityEngine.Vector3 FF2 = new UnityEngine.Vector3(-0.25f, 0.4375f, -0.5f); // LB
        private UnityEngine.Vector3 GG2 = new UnityEngine.Vector3(0.25f, 0.4375f, -0.5f); // RB

        /// <summary>
        /// These equal the cap's two depths: 0.5 − 0.25 for the outer parts and 0.5 − 0.4375 for
        /// the middle band.
        /// </summary>
        private const float W = 0.25f;
        private const float Q = 0.0625f;

        /// <summary>
        /// Every side is 0, the value HalfShape's comment gives its top, so none of this shape's
        /// sides is set up to be hidden by a cube neighbour.
        /// </summary>
        private CullingSides sides = new CullingSides(0);

        /// <summary>
        /// Emits the shortened wall from the inherited bottom ring up to the A1..L1 ring, then the
        /// cap as a closed solid. One full top quad, three undersides, and for each horizontal side
        /// the cap's end or edge faces plus a step face. The wall strip grouping is the same as
        /// RollShape's.
        /// </summary>
        public override void Bake(int x, int y, int z, World world, Chunk chunk, MeshData context, Block block) // baking the mesh data of the shape.
        {

            Vector3f center = GetCenter(x, y, z); // Getting vector 3 positon of the block's center.

            var rotor = GetRotor(block.Rotation);

            var rotationModel = new RotationModel(rotor); // calculation model if the shape is rotated.
            var cullingModel = new CullingModel(x, y, z, chunk, rotationModel, sides);

            if (cullingModel.Any)
            {
                Vector2f topUV = TexturePacker.MainTileSet.GetTilePosition(block.ID, TileSet.Side.Top); // getting the top side of a texture atlas of the block's id
                Vector2f bottomUV = TexturePacker.MainTileSet.GetTilePosition(block.ID, TileSet.Side.Bottom); // getting the bottom side of a texture atlas of the block's id
                Vector2f rightUV = TexturePacker.MainTileSet.GetTilePosition(block.ID, TileSet.Side.Right); // getting the right side of a texture atlas of the block's id
                Vector2f leftUV = TexturePacker.MainTileSet.GetTilePosition(block.ID, TileSet.Side.Left); // getting the left side of a texture atlas of the block's id
                Vector2f frontUV = TexturePacker.MainTileSet.GetTilePosition(block.ID, TileSet.Side.Front);
                Vector2f backUV = TexturePacker.MainTileSet.GetTilePosition(block.ID, TileSet.Side.Back);

                if (cullingModel.Top)
                {
                    // The cap spans the whole cell top from corner to corner, so a single quad
                    // over AA1, HH1, EE1 and DD1 replaces the five-quad 12-gon.
                    context.AddQuad(center, AA1, HH1, EE1, DD1, topUV, rotor, UVProjections.Top, MeshData.DefaultLightColors);
                }

                if (cullingModel.Bottom)
                {
                    // The first five quads are the 12-gon base copied from RollShape; the floor is
                    // unchanged because the wall still starts at y = -0.5.
                    context.AddQuad(center, C0, L0, I0, F0, bottomUV, rotor, UVProjections.Bottom, MeshData.DefaultLightColors); // adding underside of each quad that makes up the circle
                    context.AddQuad(center, B0, A0, L0, C0, bottomUV, rotor, UVProjections.Bottom, MeshData.DefaultLightColors);
                    context.AddQuad(center, D0, C0, F0, E0, bottomUV, rotor, UVProjections.Bottom, MeshData.DefaultLightColors);
                    context.AddQuad(center, G0, F0, I0, H0, bottomUV, rotor, UVProjections.Bottom, MeshData.DefaultLightColors);
                    context.AddQuad(center, J0, I0, L0, K0, bottomUV, rotor, UVProjections.Bottom, MeshData.DefaultLightColors);
                    // The cap's three undersides are the x 0.25..0.5 strip at y = 0.25, the x
                    // -0.5..-0.25 strip at y = 0.25, and the x -0.25..0.25 band at y = 0.4375,
                    // each running the full depth z -0.5..0.5.
                    context.AddQuad(center, BB0, GG0, HH0, AA0, bottomUV, rotor, UVProjections.Bottom, MeshData.DefaultLightColors); // adding underside of each quad that makes up the cap
                    context.AddQuad(center, DD0, EE0, FF0, CC0, bottomUV, rotor, UVProjections.Bottom, MeshData.DefaultLightColors);
                    context.AddQuad(center, CC2, FF2, GG2, BB2, bottomUV, rotor, UVProjections.Bottom, MeshData.DefaultLightColors);
                }

                if (cullingModel.Right)
                {
                    // The wall strips now end at the G1/H1/I1 ring instead of the top ring; I1 is
                    // higher (0.4375) than G1 and H1 (0.25), so the last strip is taller at one
                    // end.
                    context.AddQuad(center, G0, G1, F1, F0, rightUV, rotor, UVProjections.Right, MeshData.DefaultLightColors);
                    context.AddQuad(center, H0, H1, G1, G0, rightUV, rotor, UVProjections.Right, MeshData.DefaultLightColors);
                    context.AddQuad(center, I0, I1, H1, H0, rightUV, rotor, UVProjections.Right, MeshData.DefaultLightColors); // adding right side of each quad that makes up the circle
                    // The x = +0.5 end of the cap, from y 0.25 to 0.5 across the full depth.
                    context.AddQuad(center, HH0, HH1, AA1, AA0, rightUV, rotor, UVProjections.Right, MeshData.DefaultLightColors);
                    // The vertical step at x = 0.25 between the outer underside (y = 0.25) and the
                    // middle band's underside (y = 0.4375), running the full depth.
                    context.AddQuad(center, BB0, BB2, GG2, GG0, rightUV, rotor, UVProjections.Right, MeshData.DefaultLightColors); // adding right side of each quad that makes up the cap
                }

                if (cullingModel.Left)
                {
                    // The wall uses A1, B1, C1 and L1, so the strip B–C rises from 0.25 to 0.4375
                    // across its width.
                    context.AddQuad(center, A0, A1, L1, L0, leftUV, rotor, UVProjections.Left, MeshData.DefaultLightColors);
                    context.AddQuad(center, B0, B1, A1, A0, leftUV, rotor, UVProjections.Left, MeshData.DefaultLightColors);
                    context.AddQuad(center, C0, C1, B1, B0, leftUV, rotor, UVProjections.Left, MeshData.DefaultLightColors); // adding left side of each quad that makes up the circle
                    // The x = -0.5 end of the cap, from y 0.25 to 0.5 across the full depth.
                    context.AddQuad(center, DD0, DD1, EE1, EE0, leftUV, rotor, UVProjections.Left, MeshData.DefaultLightColors);
                    // The matching step at x = -0.25 between the two underside heights.
                    context.AddQuad(center, FF0, FF2, CC2, CC0, leftUV, rotor, UVProjections.Left, MeshData.DefaultLightColors); // adding left side of each quad that makes up the cap
                }

                if (cullingModel.Front)
                {
                    // Wall segments C..F reach y = 0.4375. The slab faces at z = +0.5 then fill
                    // the rest of this side up to y = 0.5.
                    context.AddQuad(center, D0, D1, C1, C0, frontUV, rotor, UVProjections.Front, MeshData.DefaultLightColors);
                    context.AddQuad(center, E0, E1, D1, D0, frontUV, rotor, UVProjections.Front, MeshData.DefaultLightColors);
                    context.AddQuad(center, F0, F1, E1, E0, frontUV, rotor, UVProjections.Front, MeshData.DefaultLightColors); // adding front side of each quad that makes up the circle
                    // The cap's front edge is three pieces at z = +0.5: the full-height outer
                    // parts (y 0.25..0.5) at each end, then the middle band (y 0.4375..0.5)
                    // between BB and CC.
                    context.AddQuad(center, AA0, AA1, BB1, BB0, frontUV, rotor, UVProjections.Front, MeshData.DefaultLightColors);
                    context.AddQuad(center, CC0, CC1, DD1, DD0, frontUV, rotor, UVProjections.Front, MeshData.DefaultLightColors);
                    context.AddQuad(center, BB2, BB1, CC1, CC2, frontUV, rotor, UVProjections.Front, MeshData.DefaultLightColors); // adding front side of each quad that makes up the cap
                }

                if (cullingModel.Back)
                {
                    // Wall segments I..L reach the cap ring. The slab faces at z = -0.5 then close
                    // the remaining span up to y = 0.5.
                    context.AddQuad(center, J0, J1, I1, I0, backUV, rotor, UVProjections.Back, MeshData.DefaultLightColors);
                    context.AddQuad(center, K0, K1, J1, J0, backUV, rotor, UVProjections.Back, MeshData.DefaultLightColors);
                    context.AddQuad(center, L0, L1, K1, K0, backUV, rotor, UVProjections.Back, MeshData.DefaultLightColors); // adding back side of each quad that makes up the circle
                    context.AddQuad(center, EE0, EE1, FF1, FF0, backUV, rotor, UVProjections.Back, MeshData.DefaultLightColors);
                    context.AddQuad(center, GG0, GG1, HH1, HH0, backUV, rotor, UVProjections.Back, MeshData.DefaultLightColors);
                    context.AddQuad(center, FF2, FF1, GG1, GG2, backUV, rotor, UVProjections.Back, MeshData.DefaultLightColors); // adding back side of each quad that makes up the cap
                }
            }
        }
    }

    /// <summary>
    /// A full unit cube. It is the only shape here that looks up a tile per side only when that
    /// side is drawn, and it lights each face separately.
    /// </summary>
    public class CubeShape : NonRotableShape
    {
        private const float V = 0.5f;
        /// <summary>
        /// The eight corners at ±0.5 around the cell centre; Bake passes each face's four corners
        /// to AddQuad in the order that gives the face its winding.
        /// </summary>
        private Vector3f BottomLeftForward = new Vector3f(-V, -V, V);
        private Vector3f BottomLeftBack = new Vector3f(-V, -V, -V);
        private Vector3f BottomRightForward = new Vector3f(V, -V, V);
        private Vector3f BottomRightBack = new Vector3f(V, -V, -V);

        private Vector3f TopLeftForward = new Vector3f(-V, V, V);
        private Vector3f TopLeftBack = new Vector3f(-V, V, -V);
        private Vector3f TopRightForward = new Vector3f(V, V, V);
        private Vector3f TopRightBack = new Vector3f(V, V, -V);

        /// <summary>
        /// All six sides are 1, so by the convention in HalfShape's comment an adjoining cube can
        /// hide any of them.
        /// </summary>
        private CullingSides sides = new CullingSides(1);

        private const int ShapeMask = 1;

        /// <summary>
        /// Emits up to six quads, one per visible side, each with its own tile and its own light
        /// values from a single LightCharge read.
        /// </summary>
        public override void Bake(int x, int y, int z, World world, Chunk chunk, MeshData context, Block block)
        {
            Vector3f center = GetCenter(x, y, z);

            var rotor = GetRotor(block.Rotation);

            var rotationModel = new RotationModel(rotor);
            var cullingModel = new CullingModel(x, y, z, chunk, rotationModel, sides);

            if (cullingModel.Any)
            {
                // Light is read once per block, with the rotor, and shared by all six faces; each
                // face then picks its direction, e.g. charge.Top() for the top quad.
                LightCharge charge = chunk.LightData.Get(x, y, z, rotor);

                if (cullingModel.Top)
                {
                    // Looking the tile up inside each branch means a hidden side costs no lookup.
                    Vector2f UV = TexturePacker.MainTileSet.GetTilePosition(block.ID, TileSet.Side.Top);
                    context.AddQuad(center, TopLeftBack, TopLeftForward, TopRightForward, TopRightBack, UV, rotor, UVProjections.Top, charge.Top());
                }

                if (cullingModel.Bottom)
                {
                    Vector2f UV = TexturePacker.MainTileSet.GetTilePosition(block.ID, TileSet.Side.Bottom);
                    context.AddQuad(center, BottomLeftForward, BottomLeftBack, BottomRightBack, BottomRightForward, UV, rotor, UVProjections.Bottom, charge.Bottom());
                }

                if (cullingModel.Right)
                {
                    Vector2f UV = TexturePacker.MainTileSet.GetTilePosition(block.ID, TileSet.Side.Right);
                    context.AddQuad(center, BottomRightBack, TopRightBack, TopRightForward, BottomRightForward, UV, rotor, UVProjections.Right, charge.Right());
                }

                if (cullingModel.Left)
                {
                    Vector2f UV = TexturePacker.MainTileSet.GetTilePosition(block.ID, TileSet.Side.Left);
                    context.AddQuad(center, BottomLeftForward, TopLeftForward, TopLeftBack, BottomLeftBack, UV, rotor, UVProjections.Left, charge.Left());
                }

                if (cullingModel.Front)
                {
                    Vector2f UV = TexturePacker.MainTileSet.GetTilePosition(block.ID, TileSet.Side.Front);
                    context.AddQuad(center, BottomRightForward, TopRightForward, TopLeftForward, BottomLeftForward, UV, rotor, UVProjections.Front, charge.Forward());
                }

                if (cullingModel.Back)
                {
                    Vector2f UV = TexturePacker.MainTileSet.GetTilePosition(block.ID, TileSet.Side.Back);
                    context.AddQuad(center, BottomLeftBack, TopLeftBack, TopRightBack, BottomRightBack, UV, rotor, UVProjections.Back, charge.Back());
                }
            }
        }
    }

    /// <summary>
    /// A slab filling the lower half of the cell (y -0.5 to 0). It can be rotated, and it can merge
    /// with a same-ID block placed onto it through OnStack.
    /// </summary>
    public class HalfShape : RotableShape
    {
        private const float V = 0.5f;
        private Vector3f BottomLeftForward = new Vector3f(-V, -V, V);
        private Vector3f BottomLeftBack = new Vector3f(-V, -V, -V);
        private Vector3f BottomRightForward = new Vector3f(V, -V, V);
        private Vector3f BottomRightBack = new Vector3f(V, -V, -V);

        /// <summary>
        /// The upper corners sit at y = 0, so the side faces are 0.5 tall and the top lies at
        /// mid-height.
        /// </summary>
        private Vector3f TopLeftForward = new Vector3f(-V, 0, V);
        private Vector3f TopLeftBack = new Vector3f(-V, 0, -V);
        private Vector3f TopRightForward = new Vector3f(V, 0, V);
        private Vector3f TopRightBack = new Vector3f(V, 0, -V);

        private const int ShapeMask = 1;

        /// <summary>
        /// Top = 0: this shape's top, at half height, is drawn whatever lies above it. All other sides
        /// stay at 1, as on the cube: only a cube beside them hides them.
        /// </summary>
        private CullingSides sides = new CullingSides(1) { Top = 0 };

        /// <summary>
        /// Works like CubeShape.Bake with one cube-like quad per visible side, but uses only two
        /// tiles. The top and bottom both take the Top tile, and the four sides share the Default
        /// tile.
        /// </summary>
        public override void Bake(int x, int y, int z, World world, Chunk chunk, MeshData context, Block block)
        {
            Vector3f center = GetCenter(x, y, z);

            var rotor = GetRotor(block.Rotation);

            var rotationModel = new RotationModel(rotor);
            var cullingModel = new CullingModel(x, y, z, chunk, rotationModel, sides);

            if (cullingModel.Any)
            {
                LightCharge charge = chunk.LightData.Get(x, y, z, rotor);

                // Both tiles are fetched once up front whenever any side is visible, since four
                // sides reuse sideUV.
                Vector2f sideUV = TexturePacker.MainTileSet.GetTilePosition(block.ID, TileSet.Side.Default);
                Vector2f topUV = TexturePacker.MainTileSet.GetTilePosition(block.ID, TileSet.Side.Top);

                // Because Top is 0 in sides, this half-height face is kept even when a cube sits
                // directly above.
                if (cullingModel.Top)
                    context.AddQuad(center, TopLeftBack, TopLeftForward, TopRightForward, TopRightBack, topUV, rotor, UVProjections.Top, charge.Top());

                if (cullingModel.Bottom)
                    context.AddQuad(center, BottomLeftForward, BottomLeftBack, BottomRightBack, BottomRightForward, topUV, rotor, UVProjections.Bottom, charge.Bottom());

                if (cullingModel.Right)
                    context.AddQuad(center, BottomRightBack, TopRightBack, TopRightForward, BottomRightForward, sideUV, rotor, UVProjections.Right, charge.Right());

                if (cullingModel.Left)
                    context.AddQuad(center, BottomLeftForward, TopLeftForward, TopLeftBack, BottomLeftBack, sideUV, rotor, UVProjections.Left, charge.Left());

                if (cullingModel.Front)
                    context.AddQuad(center, BottomRightForward, TopRightForward, TopLeftForward, BottomLeftForward, sideUV, rotor, UVProjections.Front, charge.Forward());

                if (cullingModel.Back)
                    context.AddQuad(center, BottomLeftBack, TopLeftBack, TopRightBack, BottomRightBack, sideUV, rotor, UVProjections.Back, charge.Back());
            }
        }

        /// <summary>
        /// Decides what the cell holds when newBlock is placed onto this slab. With the same ID,
        /// certain incoming Shape values turn the existing block into another shape; every other
        /// case goes to the base rule.
        /// </summary>
        public override Block OnStack(Block newBlock, Block currentBlock)
        {

            // Only the Shape byte of currentBlock changes, so its ID and Rotation carry over. For
            // example, current {ID 5, Shape s, Rotation r} plus new {ID 5, Shape 1} returns {ID 5,
            // Shape 0, Rotation r}.
            if (currentBlock.ID == newBlock.ID)
            {
                // The mapping is 1 → 0, 2 → 9 and 10 → 11; any other incoming Shape falls through
                // to the base call below.
                if (newBlock.Shape == 1)
                {
                    currentBlock.Shape = 0;
                    return currentBlock;
                }
                else if (newBlock.Shape == 2)
                {
                    currentBlock.Shape = 9;
                    return currentBlock;
                }
                else if (newBlock.Shape == 10)
                {
                    currentBlock.Shape = 11;
                    return currentBlock;
                }
            }

            // Reached on a different ID or an unlisted Shape; the result then depends entirely on
            // the base class.
            return base.OnStack(newBlock, currentBlock);
        }
    }
}
