using System;
using UnityEngine;

namespace GeoEngine.Shapes
{
    /// <summary>
    /// Maps a vertex of a shape (-0.5..0.5 around the cell centre, before rotation) onto a face's
    /// tile, -0.5..0.5 around the tile centre that TileSet.GetTilePosition returns. u runs to the
    /// right of a viewer facing the face and v upward, so side textures stand upright.
    /// </summary>
    public static class UVProjections
    {
        public static readonly Func<Vector3, Vector2> Top = v => new Vector2(v.x, v.z);
        public static readonly Func<Vector3, Vector2> Bottom = v => new Vector2(v.x, -v.z);
        public static readonly Func<Vector3, Vector2> Right = v => new Vector2(v.z, v.y);
        public static readonly Func<Vector3, Vector2> Left = v => new Vector2(-v.z, v.y);
        public static readonly Func<Vector3, Vector2> Front = v => new Vector2(-v.x, v.y);
        public static readonly Func<Vector3, Vector2> Back = v => new Vector2(v.x, v.y);
    }
}
