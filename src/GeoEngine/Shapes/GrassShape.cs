using UnityEngine;

namespace GeoEngine.Shapes
{
    /// <summary>
    /// A plant: two upright quads crossing on the cell's diagonals, each drawn from both sides.
    /// Neighbours never hide it.
    /// </summary>
    public class GrassShape : NonRotableShape
    {
        Vector3
        BottomLeftBack = new Vector3(-0.5f, -0.5f, -0.5f),
        BottomRightForward = new Vector3(0.5f, -0.5f, 0.5f),
        BottomLeftForward = new Vector3(-0.5f, -0.5f, 0.5f),
        BottomRightBack = new Vector3(0.5f, -0.5f, -0.5f),
        TopLeftBack = new Vector3(-0.5f, 0.5f, -0.5f),
        TopRightForward = new Vector3(0.5f, 0.5f, 0.5f),
        TopLeftForward = new Vector3(-0.5f, 0.5f, 0.5f),
        TopRightBack = new Vector3(0.5f, 0.5f, -0.5f);

        public override void Bake(int x, int y, int z, World world, Chunk chunk, MeshData context, Block block)
        {
            Vector3 center = GetCenter(x, y, z);
            Offset3 rot = GetRotor(block.Rotation);
            Vector2 uv = TexturePacker.MainTileSet.GetTilePosition(block.ID, TileSet.Side.Default);

            // Back-left to front-right, then the same quad turned the other way round.
            context.AddQuad(center, BottomLeftBack, TopLeftBack, TopRightForward, BottomRightForward, uv, rot, UVProjections.Back, MeshData.DefaultLightColors);
            context.AddQuad(center, BottomRightForward, TopRightForward, TopLeftBack, BottomLeftBack, uv, rot, UVProjections.Front, MeshData.DefaultLightColors);

            // Front-left to back-right, both ways.
            context.AddQuad(center, BottomLeftForward, TopLeftForward, TopRightBack, BottomRightBack, uv, rot, UVProjections.Back, MeshData.DefaultLightColors);
            context.AddQuad(center, BottomRightBack, TopRightBack, TopLeftForward, BottomLeftForward, uv, rot, UVProjections.Front, MeshData.DefaultLightColors);
        }
    }
}
