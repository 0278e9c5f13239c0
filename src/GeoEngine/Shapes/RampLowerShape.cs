using UnityEngine;

namespace GeoEngine.Shapes
{
    /// <summary>
    /// The lower half of a long ramp: a wedge rising from the floor at the back edge to half
    /// height at the front edge. RampUpperShape continues it in the next cell.
    /// </summary>
    public class RampLowerShape : RotableShape
    {
        /// <summary>
        /// The back top edge lies on the floor, so the sides are triangles and there is no back
        /// face.
        /// </summary>
        Vector3
        BottomLeftForward = new Vector3(NegHalf, NegHalf, Half),
        BottomLeftBack = new Vector3(NegHalf, NegHalf, NegHalf),
        BottomRightForward = new Vector3(Half, NegHalf, Half),
        BottomRightBack = new Vector3(Half, NegHalf, NegHalf),
        TopLeftForward = new Vector3(NegHalf, Zero, Half),
        TopRightForward = new Vector3(Half, Zero, Half);

        /// <summary>
        /// Only the floor is a full face.
        /// </summary>
        CullingSides sides = new CullingSides { Bottom = 1 };

        public override void Bake(int x, int y, int z, World world, Chunk chunk, MeshData context, Block block)
        {
            Vector3 center = GetCenter(x, y, z);
            Offset3 rot = GetRotor(block.Rotation);
            RotationModel rotation = new RotationModel(rot);
            CullingModel model = new CullingModel(x, y, z, chunk, rotation, sides);

            if (model.Any)
            {
                Vector2 side = TexturePacker.MainTileSet.GetTilePosition(block.ID, TileSet.Side.Default);
                Vector2 top = TexturePacker.MainTileSet.GetTilePosition(block.ID, TileSet.Side.Top);

                // The slope: back corners on the floor, front corners at half height.
                if (model.Top) context.AddQuad(center, BottomLeftBack, TopLeftForward, TopRightForward, BottomRightBack, top, rot, UVProjections.Top, MeshData.DefaultLightColors);

                if (model.Bottom) context.AddQuad(center, BottomLeftForward, BottomLeftBack, BottomRightBack, BottomRightForward, top, rot, UVProjections.Bottom, MeshData.DefaultLightColors);

                // A repeated corner makes the quad a triangle.
                if (model.Right) context.AddQuad(center, BottomRightBack, BottomRightBack, TopRightForward, BottomRightForward, side, rot, UVProjections.Right, MeshData.DefaultLightColors);

                if (model.Left) context.AddQuad(center, BottomLeftForward, TopLeftForward, BottomLeftBack, BottomLeftBack, side, rot, UVProjections.Left, MeshData.DefaultLightColors);

                if (model.Front) context.AddQuad(center, BottomRightForward, TopRightForward, TopLeftForward, BottomLeftForward, side, rot, UVProjections.Front, MeshData.DefaultLightColors);
            }
        }
    }
}
