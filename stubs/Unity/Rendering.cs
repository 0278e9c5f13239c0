// Stand-in for Unity's rendering, physics and audio components: Mesh keeps what it is given, Material its
// properties, Texture2D its pixels (EncodeToPNG writes a real PNG); cameras render a blank image; Physics
// casts rays against the triangles of active MeshColliders; CharacterController.Move moves its transform.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
    public class Shader : Object
    {
    }

    public class Material : Object
    {
        private readonly Dictionary<string, object> _props = new Dictionary<string, object>();
        public Shader shader { get; set; }
        public Material() { }
        public Material(Material source) { shader = source.shader; name = source.name; _props = new Dictionary<string, object>(source._props); }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        private T Get<T>(string n, T def) => _props.TryGetValue(n, out var v) && v is T t ? t : def;
        public void SetColor(string n, Color c) => _props[n] = c;
        public Color GetColor(string n) => Get(n, Color.white);
        public void SetFloat(string n, float f) => _props[n] = f;
        public void SetInt(string n, int i) => _props[n] = (float)i;
        public void SetTexture(string n, Texture t) => _props[n] = t;
        public Texture GetTexture(string n) => Get<Texture>(n, null);
        public void SetTextureOffset(string n, Vector2 v) => _props[n + "_Off"] = v;
    }

    public enum FilterMode { Point, Trilinear = 2 }
    public enum TextureWrapMode { Repeat, Clamp }
    public enum TextureFormat { RGB24 = 3, RGBA32 = 4 }

    public abstract class Texture : Object
    {
        public virtual int width { get; set; } = 1;
        public virtual int height { get; set; } = 1;
        public FilterMode filterMode { get; set; }
        public TextureWrapMode wrapMode { get; set; }
        public int anisoLevel { get; set; }
    }

    public class Texture2D : Texture
    {
        private Color[] _pixels;
        public TextureFormat format { get; private set; } = TextureFormat.RGBA32;
        public Texture2D() : this(1, 1) { }
        public Texture2D(int width, int height) { Resize(width, height); }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { this.format = format; }

        public bool Resize(int w, int h) { width = w; height = h; _pixels = new Color[w * h]; return true; }
        /// <summary>
        /// Coordinates outside the texture are always clamped to the edge pixel here, whatever
        /// wrapMode is set; Unity clamps or repeats them according to the texture's wrap mode.
        /// </summary>
        public Color GetPixel(int x, int y) => _pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)];
        public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < width && y < height) _pixels[y * width + x] = c; }
        public Color[] GetPixels() => (Color[])_pixels.Clone();
        public void SetPixels(Color[] colors) => Array.Copy(colors, _pixels, Math.Min(colors.Length, _pixels.Length));
        /// <summary>
        /// Does nothing in this stub; Unity uploads the pixels to the GPU here. Pixels set earlier
        /// are already visible to GetPixel and GetPixels here without it.
        /// </summary>
        public void Apply() { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable = false) { }
        /// <summary>
        /// Empty in this stub, so the texture keeps its pixels; Unity copies the given rectangle of
        /// the active render target into the texture.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps) { }

        /// <summary>Reads a PNG of 8-bit RGB or RGBA (no interlace); other data leaves the texture as it was and returns false.</summary>
        public bool LoadImage(byte[] data)
        {
            // Only PNG data is read here; Unity's LoadImage also accepts JPG.
            try
            {
                var png = Png.Decode(data);
                if (png == null) return false;
                Resize(png.Value.w, png.Value.h);
                SetPixels(png.Value.pixels);
                return true;
            }
            catch { return false; }
        }
        /// <summary>
        /// The format property is ignored here, so every texture is written as 8-bit RGBA; Unity
        /// writes no alpha channel for formats without one, such as RGB24.
        /// </summary>
        public byte[] EncodeToPNG() => Png.Encode(width, height, _pixels);
    }

    /// <summary>The PNG file format: writes 8-bit RGBA, reads 8-bit RGB/RGBA.</summary>
    internal static class Png
    {
        private static readonly uint[] Crc = Enumerable.Range(0, 256).Select(n =>
        {
            var c = (uint)n;
            for (var k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
            return c;
        }).ToArray();

        private static void Chunk(Stream s, string type, byte[] data)
        {
            var t = System.Text.Encoding.ASCII.GetBytes(type);
            Be(s, (uint)data.Length);
            s.Write(t); s.Write(data);
            var crc = 0xFFFFFFFFu;
            foreach (var b in t.Concat(data)) crc = Crc[(crc ^ b) & 0xFF] ^ (crc >> 8);
            Be(s, crc ^ 0xFFFFFFFFu);
        }
        private static void Be(Stream s, uint v) { s.WriteByte((byte)(v >> 24)); s.WriteByte((byte)(v >> 16)); s.WriteByte((byte)(v >> 8)); s.WriteByte((byte)v); }

        public static byte[] Encode(int w, int h, Color[] px)
        {
            var ms = new MemoryStream();
            ms.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var ihdr = new MemoryStream();
            Be(ihdr, (uint)w); Be(ihdr, (uint)h);
            ihdr.Write(new byte[] { 8, 6, 0, 0, 0 });
            Chunk(ms, "IHDR", ihdr.ToArray());
            var raw = new MemoryStream();
            for (var y = h - 1; y >= 0; y--) // Unity's rows start at the bottom
            {
                raw.WriteByte(0);
                for (var x = 0; x < w; x++) { Color32 c = px[y * w + x]; raw.Write(new[] { c.r, c.g, c.b, c.a }); }
            }
            var z = new MemoryStream();
            using (var zs = new ZLibStream(z, CompressionLevel.Optimal, true)) raw.WriteTo(zs);
            Chunk(ms, "IDAT", z.ToArray());
            Chunk(ms, "IEND", new byte[0]);
            return ms.ToArray();
        }

        public static (int w, int h, Color[] pixels)? Decode(byte[] data)
        {
            if (data == null || data.Length < 8 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return null;
            int w = 0, h = 0, type = 0, pos = 8;
            var idat = new MemoryStream();
            while (pos + 8 <= data.Length)
            {
                var len = (data[pos] << 24) | (data[pos + 1] << 16) | (data[pos + 2] << 8) | data[pos + 3];
                var t = System.Text.Encoding.ASCII.GetString(data, pos + 4, 4);
                if (t == "IHDR")
                {
                    w = (data[pos + 8] << 24) | (data[pos + 9] << 16) | (data[pos + 10] << 8) | data[pos + 11];
                    h = (data[pos + 12] << 24) | (data[pos + 13] << 16) | (data[pos + 14] << 8) | data[pos + 15];
                    if (data[pos + 16] != 8) return null;
                    type = data[pos + 17];
                }
                else if (t == "IDAT") idat.Write(data, pos + 8, len);
                pos += 12 + len;
            }
            var bpp = type == 6 ? 4 : type == 2 ? 3 : 0;
            if (bpp == 0) return null;
            idat.Position = 0;
            var raw = new MemoryStream();
            using (var zs = new ZLibStream(idat, CompressionMode.Decompress)) zs.CopyTo(raw);
            var bytes = raw.ToArray();
            var stride = w * bpp;
            var prev = new byte[stride];
            var px = new Color[w * h];
            for (var y = 0; y < h; y++)
            {
                var f = bytes[y * (stride + 1)];
                var line = new byte[stride];
                Array.Copy(bytes, y * (stride + 1) + 1, line, 0, stride);
                for (var i = 0; i < stride; i++)
                {
                    int a = i >= bpp ? line[i - bpp] : 0, b = prev[i], c = i >= bpp ? prev[i - bpp] : 0;
                    int p = a + b - c, pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
                    line[i] += (byte)(f == 1 ? a : f == 2 ? b : f == 3 ? (a + b) / 2 : f == 4 ? (pa <= pb && pa <= pc ? a : pb <= pc ? b : c) : 0);
                }
                for (var x = 0; x < w; x++)
                    px[(h - 1 - y) * w + x] = new Color32(line[x * bpp], line[x * bpp + 1], line[x * bpp + 2], bpp == 4 ? line[x * bpp + 3] : (byte)255);
                prev = line;
            }
            return (w, h, px);
        }
    }

    /// <summary>Immediate drawing: nothing is drawn; GUI-space draws are recorded like GUI textures.</summary>
    public static class Graphics
    {
        public static void DrawMesh(Mesh mesh, Vector3 position, Quaternion rotation, Material material, int layer) { }
        public static void DrawTexture(Rect r, Texture texture, Material mat = null) => GUI.Record("Texture", texture?.name, r);
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }
        public int depth { get; set; }
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; this.depth = depth; }
    }

    public struct Bounds
    {
        public Vector3 center, extents;
        public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size / 2; }
        public Vector3 min => center - extents;
        public Vector3 max => center + extents;
        public void Encapsulate(Vector3 p) { var mn = Vector3.Min(min, p); var mx = Vector3.Max(max, p); center = (mn + mx) / 2; extents = (mx - mn) / 2; }
    }

    public class Mesh : Object
    {
        internal Vector3[] _vertices = new Vector3[0];
        internal readonly List<int[]> _submeshes = new List<int[]> { new int[0] };
        public Vector3[] vertices { get => (Vector3[])_vertices.Clone(); set { _vertices = (Vector3[])value.Clone(); RecalculateBounds(); } }
        public Vector3[] normals { get; set; } = new Vector3[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Vector2[] uv2 { get; set; } = new Vector2[0];
        public Color[] colors { get; set; } = new Color[0];
        public Color32[] colors32 { get => colors.Select(c => (Color32)c).ToArray(); set => colors = value.Select(c => (Color)c).ToArray(); }
        public int[] triangles { get => _submeshes.SelectMany(s => s).ToArray(); set { _submeshes.Clear(); _submeshes.Add((int[])value.Clone()); } }
        public int vertexCount => _vertices.Length;
        public int subMeshCount { get => _submeshes.Count; set { while (_submeshes.Count < value) _submeshes.Add(new int[0]); while (_submeshes.Count > value) _submeshes.RemoveAt(_submeshes.Count - 1); } }
        public Bounds bounds { get; set; }
        public void Clear() { _vertices = new Vector3[0]; normals = new Vector3[0]; uv = new Vector2[0]; uv2 = new Vector2[0]; colors = new Color[0]; _submeshes.Clear(); _submeshes.Add(new int[0]); }
        public void SetVertices(List<Vector3> v) => vertices = v.ToArray();
        public void SetUVs(int channel, List<Vector2> v) { if (channel == 0) uv = v.ToArray(); else uv2 = v.ToArray(); }
        public void SetColors(List<Color32> c) => colors32 = c.ToArray();
        /// <summary>
        /// A submesh index at or past subMeshCount grows the mesh here to hold it; Unity requires
        /// the index to be below subMeshCount.
        /// </summary>
        public void SetTriangles(int[] t, int submesh) { subMeshCount = Math.Max(subMeshCount, submesh + 1); _submeshes[submesh] = (int[])t.Clone(); }
        public void SetTriangles(List<int> t, int submesh) => SetTriangles(t.ToArray(), submesh);
        public void RecalculateBounds()
        {
            if (_vertices.Length == 0) { bounds = new Bounds(); return; }
            var b = new Bounds(_vertices[0], Vector3.zero);
            foreach (var v in _vertices) b.Encapsulate(v);
            bounds = b;
        }
        public void RecalculateNormals()
        {
            var n = new Vector3[_vertices.Length];
            var t = triangles;
            for (var i = 0; i + 2 < t.Length; i += 3)
            {
                var f = Vector3.Cross(_vertices[t[i + 1]] - _vertices[t[i]], _vertices[t[i + 2]] - _vertices[t[i]]);
                n[t[i]] += f; n[t[i + 1]] += f; n[t[i + 2]] += f;
            }
            normals = n.Select(v => v.normalized).ToArray();
        }
    }

    public class MeshFilter : Component
    {
        private Mesh _mesh;
        /// <summary>
        /// Returns the same object as sharedMesh and only creates one when none is set; Unity's
        /// mesh getter gives a per-renderer copy of the shared mesh.
        /// </summary>
        public Mesh mesh { get => _mesh ??= new Mesh(); set => _mesh = value; }
        public Mesh sharedMesh { get => _mesh; set => _mesh = value; }
    }

    public class Renderer : Component
    {
        private Material[] _materials = new Material[0];
        public bool enabled { get; set; } = true;
        /// <summary>
        /// Returns the shared material itself; Unity's material getter gives a copy of it owned by
        /// this renderer, so here changes reach every renderer sharing it.
        /// </summary>
        public Material material { get => _materials.FirstOrDefault(); set => _materials = new[] { value }; }
        public Material sharedMaterial { get => material; set => material = value; }
        public Material[] sharedMaterials { get => _materials; set => _materials = value ?? new Material[0]; }
        public int sortingOrder { get; set; }
    }
    public class MeshRenderer : Renderer { }
    public enum RenderingPath { UsePlayerSettings = -1, Forward = 1, DeferredLighting }

    public struct Ray
    {
        public Vector3 origin;
        private Vector3 _direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; _direction = direction.normalized; }
        public Vector3 direction { get => _direction; set => _direction = value.normalized; }
        public Vector3 GetPoint(float d) => origin + _direction * d;
    }

    public class Camera : Behaviour
    {
        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));
        public static Camera[] allCameras => Object.FindObjectsOfType<Camera>().Where(c => c.enabled).ToArray();
        public float fieldOfView { get; set; } = 60;
        public float depth { get; set; }
        public float aspect => pixelWidth / (float)pixelHeight;
        public bool orthographic { get; set; }
        public RenderingPath renderingPath { get; set; }
        public RenderTexture targetTexture { get; set; }
        public int pixelWidth => targetTexture?.width ?? Screen.width;
        public int pixelHeight => targetTexture?.height ?? Screen.height;
        /// <summary>
        /// Does nothing in this stub, so a targetTexture keeps whatever it held; Unity draws the
        /// camera's view here.
        /// </summary>
        public void Render() { }
        public void ResetAspect() { }

        /// <summary>
        /// The orthographic flag is ignored here and the ray is always a perspective one from the
        /// camera position; Unity casts parallel rays for an orthographic camera.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 p)
        {
            var h = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            var x = (p.x / pixelWidth * 2 - 1) * h * aspect;
            var y = (p.y / pixelHeight * 2 - 1) * h;
            return new Ray(transform.position, transform.rotation * new Vector3(x, y, 1));
        }
        /// <summary>
        /// Like ScreenPointToRay, this ignores the orthographic flag and always projects with
        /// fieldOfView.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            var local = Quaternion.Inverse(transform.rotation) * (w - transform.position);
            var h = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            if (Math.Abs(local.z) < 1e-6f) return new Vector3(0, 0, local.z);
            var x = (local.x / (local.z * h * aspect) + 1) / 2 * pixelWidth;
            var y = (local.y / (local.z * h) + 1) / 2 * pixelHeight;
            return new Vector3(x, y, local.z);
        }
    }

    public enum LightType { Directional = 1, Point }
    public class Light : Behaviour
    {
        public LightType type { get; set; } = LightType.Point;
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1;
        public float range { get; set; } = 10;
        public float shadowStrength { get; set; } = 1;
    }

    public class TextMesh : Component
    {
        public string text { get; set; } = "";
        public float characterSize { get; set; } = 1;
    }

    // ---- Physics ----
    public struct RaycastHit
    {
        public Vector3 point, normal;
        public float distance;
        public Collider collider;
    }
    public enum CollisionFlags { None = 0, Below = 4 }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        /// <summary>
        /// No collider type but MeshCollider overrides this here, so BoxCollider and
        /// CharacterController are never hit by Physics.Raycast, unlike Unity where a box collider
        /// is hit on its box.
        /// </summary>
        internal virtual bool Raycast(Ray ray, float max, out RaycastHit hit) { hit = default; return false; }
    }
    public class BoxCollider : Collider
    {
    }
    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }
        internal override bool Raycast(Ray ray, float max, out RaycastHit hit)
        {
            hit = default;
            if (sharedMesh == null) return false;
            // Colliders whose bounds the ray misses are skipped (the bounds are tested in the mesh's own space).
            var o = transform.InverseTransformPoint(ray.origin);
            if (!Box(sharedMesh.bounds, o, transform.InverseTransformPoint(ray.origin + ray.direction) - o, max)) return false;
            Vector3 position = transform.position, scale = transform.lossyScale;
            var rotation = transform.rotation;
            Vector3 World(Vector3 p) => position + rotation * Vector3.Scale(scale, p); // TransformPoint, with the transform read once
            var v = sharedMesh._vertices;
            var best = max;
            var found = false;
            foreach (var t in sharedMesh._submeshes)
                for (var i = 0; i + 2 < t.Length; i += 3)
                {
                    Vector3 a = World(v[t[i]]), b = World(v[t[i + 1]]), c = World(v[t[i + 2]]);
                    if (!Triangle(ray, a, b, c, out var d) || d > best) continue;
                    best = d;
                    found = true;
                    var n = Vector3.Cross(b - a, c - a).normalized;
                    if (Vector3.Dot(n, ray.direction) > 0) n = -n;
                    hit = new RaycastHit { point = ray.GetPoint(d), normal = n, distance = d, collider = this };
                }
            return found;
        }
        /// <summary>Slab test: whether the ray o + t·d meets the box for some t in [0, max].</summary>
        private static bool Box(Bounds box, Vector3 o, Vector3 d, float max)
        {
            float near = 0, far = max;
            return Slab(o.x, d.x, box.min.x, box.max.x, ref near, ref far) && Slab(o.y, d.y, box.min.y, box.max.y, ref near, ref far)
                && Slab(o.z, d.z, box.min.z, box.max.z, ref near, ref far);
        }
        private static bool Slab(float o, float d, float lo, float hi, ref float near, ref float far)
        {
            if (Math.Abs(d) < 1e-8f) return o >= lo && o <= hi;
            float t1 = (lo - o) / d, t2 = (hi - o) / d;
            near = Math.Max(near, Math.Min(t1, t2));
            far = Math.Min(far, Math.Max(t1, t2));
            return near <= far;
        }
        private static bool Triangle(Ray r, Vector3 a, Vector3 b, Vector3 c, out float d)
        {
            d = 0;
            Vector3 e1 = b - a, e2 = c - a, p = Vector3.Cross(r.direction, e2);
            var det = Vector3.Dot(e1, p);
            // Only a ray parallel to the triangle is rejected, so triangles are hit from both
            // sides here; Unity's raycasts skip mesh-collider backfaces unless queriesHitBackfaces
            // is set.
            if (Math.Abs(det) < 1e-8f) return false;
            var s = r.origin - a;
            var u = Vector3.Dot(s, p) / det;
            if (u < 0 || u > 1) return false;
            var q = Vector3.Cross(s, e1);
            var w = Vector3.Dot(r.direction, q) / det;
            if (w < 0 || u + w > 1) return false;
            d = Vector3.Dot(e2, q) / det;
            return d >= 0;
        }
    }

    public class CharacterController : Collider
    {
        public float height { get; set; } = 2;
        public Vector3 velocity { get; private set; }
        public bool isGrounded { get; private set; }
        public CollisionFlags collisionFlags { get; private set; }
        /// <summary>Moves the transform; falling stops on the first mesh below.</summary>
        public CollisionFlags Move(Vector3 motion)
        {
            var from = transform.position;
            // Only downward motion is checked against colliders here; sideways and upward motion
            // always passes through, where Unity's controller stops against colliders in every
            // direction.
            var to = from + motion;
            isGrounded = false;
            collisionFlags = CollisionFlags.None;
            if (motion.y < 0 && Physics.Raycast(from, Vector3.down, out var hit, height / 2 - motion.y) && hit.distance - height / 2 <= -motion.y)
            {
                to.y = hit.point.y + height / 2;
                isGrounded = true;
                collisionFlags = CollisionFlags.Below;
            }
            transform.position = to;
            velocity = Time.deltaTime > 0 ? (to - from) / Time.deltaTime : Vector3.zero;
            return collisionFlags;
        }
    }

    public class Rigidbody : Component
    {
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;
        private static IEnumerable<Collider> Colliders() =>
            Object.FindObjectsOfType<Collider>().Where(c => c.enabled && c.gameObject.activeInHierarchy);

        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) =>
            Raycast(ray.origin, ray.direction, out hit, maxDistance, layerMask);
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            var ray = new Ray(origin, direction);
            hit = default;
            var found = false;
            foreach (var c in Colliders())
            {
                if (((1 << c.gameObject.layer) & layerMask) == 0) continue;
                if (c.Raycast(ray, found ? hit.distance : maxDistance, out var h)) { hit = h; found = true; }
            }
            return found;
        }
        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hit, int layerMask = DefaultRaycastLayers) =>
            Raycast(start, end - start, out hit, (end - start).magnitude, layerMask);
    }

    // ---- Audio ----
    public class AudioClip : Object
    {
        public float length { get; set; }
    }
    public class AudioListener : Behaviour
    {
    }
    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// No sound plays here, and isPlaying stays true until Stop is called; in Unity it turns
        /// false when a clip that does not loop has finished.
        /// </summary>
        public void Play() => isPlaying = clip != null;
        public void Stop() => isPlaying = false;
    }

    // ---- Animation ----
    public enum WrapMode { Loop = 2 }
    public class AnimationClip : Object { public float length { get; set; } = 1; }
    public class Animation : Behaviour
    {
        private string _playing;
        private float _startedAt;
        public AnimationClip clip { get; set; }
        public WrapMode wrapMode { get; set; }
        /// <summary>A clip that is not looped ends after its length.</summary>
        public bool isPlaying => _playing != null && (wrapMode == WrapMode.Loop || clip == null || Time.time - _startedAt < clip.length);
        public bool Play() => clip != null && Play(clip.name);
        /// <summary>
        /// Always returns true, even for a name with no clip, and isPlaying times every name
        /// against the length of clip; Unity returns false when no animation of that name can be
        /// played.
        /// </summary>
        public bool Play(string name) { _playing = name; _startedAt = Time.time; return true; }
        public void CrossFade(string name) => Play(name);
    }
}
