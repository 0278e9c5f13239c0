using UnityEngine;

namespace GeoEngine.Shapes
{
    /// <summary>
    /// The upper half of a long ramp: a half block with a slope on top, from half height at the
    /// back edge to full height at the front edge. It is what HalfShape.OnStack makes of a lower
    /// ramp placed on a half block.
    /// </summary>
    public class RampUpperShape : RotableShape
    {
        Vector3
        BottomLeftForward = new Vector3(NegHalf, NegHalf, Half),
        BottomLeftBack = new Vector3(NegHalf, NegHalf, NegHalf),
        BottomRightForward = new Vector3(Half, NegHalf, Half),
        BottomRightBack = new Vector3(Half, NegHalf, NegHalf),
        MiddleLeftBack = new Vector3(NegHalf, Zero, NegHalf),
        MiddleRightBack = new Vector3(Half, Zero, NegHalf),
        TopLeftForward = new Vector3(NegHalf, Half, Half),
        TopRightForward = new Vector3(Half, Half, Half);

        /// <summary>
        /// The floor and the full-height front are full faces.
        /// </summary>
        CullingSides sides = new CullingSides { Bottom = 1, Front = 1 };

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

                if (model.Top) context.AddQuad(center, MiddleLeftBack, TopLeftForward, TopRightForward, MiddleRightBack, top, rot, UVProjections.Top, MeshData.DefaultLightColors);

                if (model.Bottom) context.AddQuad(center, BottomLeftForward, BottomLeftBack, BottomRightBack, BottomRightForward, top, rot, UVProjections.Bottom, MeshData.DefaultLightColors);

                // The sides are quads that lean from the half-height back to the full-height
                // front.
                if (model.Right) context.AddQuad(center, BottomRightBack, MiddleRightBack, TopRightForward, BottomRightForward, side, rot, UVProjections.Right, MeshData.DefaultLightColors);

                if (model.Left) context.AddQuad(center, BottomLeftForward, TopLeftForward, MiddleLeftBack, BottomLeftBack, side, rot, UVProjections.Left, MeshData.DefaultLightColors);

                if (model.Front) context.AddQuad(center, BottomRightForward, TopRightForward, TopLeftForward, BottomLeftForward, side, rot, UVProjections.Front, MeshData.DefaultLightColors);

                if (model.Back) context.AddQuad(center, BottomLeftBack, MiddleLeftBack, MiddleRightBack, BottomRightBack, side, rot, UVProjections.Back, MeshData.DefaultLightColors);
            }
        }
    }
}
