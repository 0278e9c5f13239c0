/*
 * Accumulates geometry for one GameObject's mesh in four parallel lists and uploads it on demand.
 * AddQuad appends four vertices, six triangle indices, four UVs and four colors per face, which
 * keeps the lists in step. Apply copies the lists into the Mesh already attached to the MeshFilter
 * and refreshes the MeshCollider, and Flush empties them so the next build starts from zero. After
 * Kill the lists are null and HasVerts reads false.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GeoEngine
{
    public class MeshData
    {
        /// <summary>
        /// GO must carry a MeshFilter and a MeshCollider. The filter is bound to the new Mesh once
        /// here, so every later Apply refills that same Mesh.
        /// </summary>
        public MeshData(GameObject GO, BlockLayer Layer)
        {
            this.GO = GO;
            this.Layer = Layer;

            Verts = new List<Vector3>();
            Tris = new List<int>();
            UV = new List<Vector2>();
            Colors = new List<Color32>();
            Mesh = new Mesh();
            Filter = GO.GetComponent<MeshFilter>();
            Collider = GO.GetComponent<MeshCollider>();
            
            Filter.mesh = Mesh;
        }

        public GameObject GO
        {
            get;
            set;
        }

        public BlockLayer Layer
        {
            get;
            set;
        }

        private List<Vector3> Verts
        {
            get;
            set;
        }

        private List<int> Tris
        {
            get;
            set;
        }

        private List<Vector2> UV
        {
            get;
            set;
        }

        private List<Color32> Colors
        {
            get;
            set;
        }

        private Mesh Mesh
        {
            get;
            set;
        }

        private MeshFilter Filter
        {
            get;
            set;
        }

        private MeshCollider Collider
        {
            get;
            set;
        }

        public bool HasVerts => Verts?.Count > 0;

        /// <summary>
        /// Four full-value bytes, one per quad corner, in the form AddColorsQuad reads.
        /// </summary>
        public static readonly byte[] DefaultLightColors = new byte[] {255, 255, 255, 255};

        public void Apply()
        {
            // Clearing first drops the old triangles, so vertex data shorter than the previous
            // build is not checked against stale indices.
            Mesh.Clear();
            Mesh.SetVertices(Verts);
            Mesh.SetTriangles(Tris, 0);
            Mesh.SetUVs(0, UV);
            Mesh.SetColors(Colors);

            Mesh.RecalculateNormals();

            // Assigning null before the mesh makes the collider pick up the changed geometry even
            // though the Mesh reference has not changed.
            Collider.sharedMesh = null;
            Collider.sharedMesh = Mesh;
        }

        public void Flush()
        {
            Verts.Clear();
            Tris.Clear();
            UV.Clear();
            Colors.Clear();
        }

        public void Kill()
        {
            Flush();

            Verts = null;
            UV = null;
            Tris = null;
            Colors = null;

            UnityEngine.Object.Destroy(Mesh);
            UnityEngine.Object.Destroy(GO);
        }

        public void AddQuad(Vector3 center, Vector3 UpLeft, Vector3 UpRight, Vector3 DownLeft, Vector3 DownRight,
            Vector2 UVBase, Offset3 rotor, Func<Vector3, Vector2> UVProjection, byte[] lightColors)
        {
            // Vertices are stored as UL, UR, DR, DL. With i = 8, the quad takes vertices 8 to 11
            // and indices 8, 9, 10, 11, 10, 9. Each corner is rotated by rotor about the origin
            // before center is added.
            var i = Verts.Count;

            Verts.AddRange(new[]
            {
                center + Offset3.Rotate(UpLeft, rotor),
                center + Offset3.Rotate(UpRight, rotor),
                center + Offset3.Rotate(DownRight, rotor),
                center + Offset3.Rotate(DownLeft, rotor)
            });

            // Callers pass the corners in order around the face (UpLeft, UpRight, DownLeft,
            // DownRight follow each other), so UR and DR are opposite corners: the triangles
            // (UL, UR, DR) and (DL, DR, UR) share that diagonal and wind the same way.
            Tris.AddRange(new[] {i, i + 1, i + 2, i + 3, i + 2, i + 1});
            // UV projections are taken in the same UL, UR, DR, DL order as the vertices. Water
            // quads ignore UVBase and the projection and get a fixed unit square instead.
            if (Layer != BlockLayer.Water)
            {
                AddUVQuad(UVBase, UVProjection(UpLeft), UVProjection(UpRight), UVProjection(DownRight), UVProjection(DownLeft));
            }
            else
            {
                AddUVQuad();
            }

            AddColorsQuad(lightColors);
        }

        public void AddUVQuad(Vector2 UVBase, Vector2 a, Vector2 b, Vector2 c, Vector2 d)
        {
            // Each corner is UVBase plus its projected position scaled to one tile: with s =
            // 0.0625, a projection of (1, 0) lands 0.0625 to the right of UVBase.
            var s = TexturePacker.MainTileSet.TileSizeRatio;

            UV.AddRange(new[]
            {
                UVBase + a * s,
                UVBase + b * s,
                UVBase + c * s,
                UVBase + d * s
            });
        }

        public void AddUVQuad()
        {
            UV.AddRange(new[]
            {
                new Vector2(0, 0),
                new Vector2(0, 1),
                new Vector2(1, 0),
                new Vector2(1, 1),
            });
        }

        /// <summary>
        /// Light values go into the alpha channel with RGB at zero. light must hold at least four
        /// bytes, matched to the four vertices in the order AddQuad appended them.
        /// </summary>
        public void AddColorsQuad(byte[] light)
        {
            Colors.AddRange(new Color32[]
            {
                new Color32(0, 0, 0, light[0]), new Color32(0, 0, 0, light[1]),
                new Color32(0, 0, 0, light[2]), new Color32(0, 0, 0, light[3])
            });
        }
    }
}
