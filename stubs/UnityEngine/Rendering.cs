// Stand-in for Unity's renderer, camera, audio, animation, particles and 2D physics (UnityEngine
// core modules). They hold the state the game sets and answer its queries; they draw and play
// nothing. Textures keep real pixels, and EncodeToPNG writes a real PNG of them.
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Holds what the game sets and derives a few answers from it: sprite and box-collider bounds
    /// from the transform, orthographic screen-world conversion from Screen size, audio playback
    /// from Time.time, and 2D ray hits sorted by distance.
    /// </summary>
    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }

    public enum TextureWrapMode { Repeat = 0, Clamp = 1 }

    public enum TextureFormat { ARGB32 = 5, RGBA32 = 4, RGB24 = 3 }

    public enum SpriteMeshType { FullRect = 0, Tight = 1 }

    public enum TextAnchor
    {
        UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; }
    }

    public sealed class Texture2D : Texture
    {
        private Color[] _pixels;

        public Texture2D() : this(2, 2) { }

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            _pixels = new Color[width * height];
        }

        /// <summary>
        /// Format and mipChain are ignored; pixels are always kept as Color, with no mipmaps.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }

        public Color[] GetPixels() => (Color[])_pixels.Clone();

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < width && y < height) _pixels[y * width + x] = color;
        }

        public void SetPixels(Color[] colors)
        {
            if (colors.Length != _pixels.Length) throw new ArgumentException("Array size must be at least width*height");
            _pixels = (Color[])colors.Clone();
        }

        /// <summary>
        /// Empty, where Unity uploads the pixels to the GPU; the kept array is read either way.
        /// </summary>
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }

        public bool Resize(int width, int height)
        {
            this.width = width;
            this.height = height;
            _pixels = new Color[width * height];
            return true;
        }

        /// <summary>Reads the size of a PNG; other data leaves the 8x8 texture Unity shows for an image it cannot read.</summary>
        public bool LoadImage(byte[] data)
        {
            // Unlike Unity, no pixels are decoded, so a loaded PNG stays fully clear, and JPG
            // data, which Unity reads, takes the 8x8 path.
            if (data != null && data.Length > 24 && data[0] == 0x89 && data[1] == (byte)'P' && data[2] == (byte)'N' && data[3] == (byte)'G')
            {
                Resize(BigEndian(data, 16), BigEndian(data, 20));
                return true;
            }
            Resize(8, 8);
            return false;
        }

        private static int BigEndian(byte[] b, int i) => (b[i] << 24) | (b[i + 1] << 16) | (b[i + 2] << 8) | b[i + 3];

        /// <summary>A real PNG (RGBA, 8 bits a channel) of the pixels, bottom row last as Unity stores them.</summary>
        public byte[] EncodeToPNG()
        {
            var raw = new MemoryStream();
            for (var y = height - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (var x = 0; x < width; x++)
                {
                    Color32 c = _pixels[y * width + x];
                    raw.Write(new[] { c.r, c.g, c.b, c.a }, 0, 4);
                }
            }
            var compressed = new MemoryStream();
            using (var z = new ZLibStream(compressed, CompressionLevel.Fastest, true)) raw.WriteTo(z);
            var png = new MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
            var header = new byte[13];
            WriteBigEndian(header, 0, width);
            WriteBigEndian(header, 4, height);
            header[8] = 8;
            header[9] = 6;
            WriteChunk(png, "IHDR", header);
            WriteChunk(png, "IDAT", compressed.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        private static void WriteBigEndian(byte[] b, int i, int v)
        {
            b[i] = (byte)(v >> 24); b[i + 1] = (byte)(v >> 16); b[i + 2] = (byte)(v >> 8); b[i + 3] = (byte)v;
        }

        private static void WriteChunk(Stream png, string type, byte[] data)
        {
            var length = new byte[4];
            WriteBigEndian(length, 0, data.Length);
            png.Write(length, 0, 4);
            var typeAndData = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            png.Write(typeAndData, 0, typeAndData.Length);
            var crc = new byte[4];
            WriteBigEndian(crc, 0, (int)Crc32(typeAndData));
            png.Write(crc, 0, 4);
        }

        private static uint Crc32(byte[] data)
        {
            var crc = 0xFFFFFFFFu;
            foreach (var b in data)
            {
                crc ^= b;
                for (var k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
            }
            return ~crc;
        }
    }

    public sealed class Sprite : Object
    {
        private Texture2D _texture;

        public Sprite() { rect = new Rect(0, 0, 100, 100); pivot = new Vector2(50, 50); pixelsPerUnit = 100f; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude = 0, SpriteMeshType meshType = SpriteMeshType.Tight) =>
            new Sprite { _texture = texture, rect = rect, pivot = Vector2.Scale(pivot, rect.size), pixelsPerUnit = pixelsPerUnit };

        public Texture2D texture => _texture ?? (_texture = new Texture2D((int)rect.width, (int)rect.height));
        public Rect rect { get; private set; }
        /// <summary>In pixels from the rect's corner.</summary>
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; }

        public Bounds bounds
        {
            get
            {
                var size = new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0.2f);
                var center = new Vector3((rect.width / 2f - pivot.x) / pixelsPerUnit, (rect.height / 2f - pivot.y) / pixelsPerUnit);
                return new Bounds(center, size);
            }
        }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Always returns a new shader with the given name, where Unity returns null for a shader
        /// it cannot find.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { shader = source.shader; color = source.color; mainTexture = source.mainTexture; }
        internal Material() { }

        public Shader shader { get; set; }
        public Color color { get; set; } = Color.white;
        public Texture mainTexture { get; set; }
    }

    public sealed class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public int[] triangles { get; set; } = new int[0];
        /// <summary>
        /// Empty here: no normals are computed or stored.
        /// </summary>
        public void RecalculateNormals() { }
    }

    public sealed class AudioClip : Object
    {
        public float length { get; internal set; }
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public Material material { get; set; } = new Material();
        /// <summary>
        /// Both names reach one object here, whereas Unity's material getter hands back a
        /// per-renderer copy; editing material also edits sharedMaterial.
        /// </summary>
        public Material sharedMaterial { get => material; set => material = value; }
        public string sortingLayerName { get; set; } = "Default";
        public int sortingOrder { get; set; }
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }

        public override Bounds bounds
        {
            get
            {
                if (sprite == null) return base.bounds;
                var local = sprite.bounds;
                return new Bounds(transform.TransformPoint(local.center), Vector3.Scale(local.size, transform.lossyScale));
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public sealed class LineRenderer : Renderer
    {
        private Vector3[] _positions = new Vector3[0];

        public int positionCount
        {
            get => _positions.Length;
            set => Array.Resize(ref _positions, value);
        }

        public void SetPosition(int index, Vector3 position) => _positions[index] = position;
        public Vector3 GetPosition(int index) => _positions[index];
    }

    public sealed class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
    }

    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    public sealed class Canvas : Behaviour
    {
        public bool overrideSorting { get; set; }
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public float scaleFactor { get; set; } = 1f;
        public RenderMode renderMode { get; set; }
        public Camera worldCamera { get; set; }
    }

    public sealed class CanvasRenderer : Component
    {
        private float _alpha = 1f;
        public void SetAlpha(float alpha) => _alpha = alpha;
    }

    /// <summary>An orthographic camera: screen and world positions convert through its size and the screen's.</summary>
    public sealed class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;
        public bool orthographic { get; set; } = true;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public Color backgroundColor { get; set; }
        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;
        public float aspect => (float)pixelWidth / pixelHeight;

        /// <summary>
        /// Unity returns only an enabled camera tagged MainCamera, or null if there is none; this
        /// falls back to any enabled camera in the loaded scenes, preferring tagged ones.
        /// </summary>
        public static Camera main =>
            SceneManager.AllLoadedRoots().SelectMany(r => r.GetComponentsInChildren<Camera>(false))
                .Where(c => c.enabled).OrderBy(c => c.gameObject.tag == "MainCamera" ? 0 : 1).FirstOrDefault();

        /// <summary>
        /// Conversions always use orthographic math; setting orthographic to false does not switch
        /// to a perspective projection as it would in Unity.
        /// </summary>
        private float UnitsPerPixel => 2f * orthographicSize / pixelHeight;

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            var upp = UnitsPerPixel;
            var local = new Vector3((position.x - pixelWidth / 2f) * upp, (position.y - pixelHeight / 2f) * upp, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            var upp = UnitsPerPixel;
            return new Vector3(local.x / upp + pixelWidth / 2f, local.y / upp + pixelHeight / 2f, local.z);
        }

        public Ray ScreenPointToRay(Vector3 position) =>
            new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane)), transform.forward);
    }

    public sealed class AudioSource : Behaviour
    {
        private float _startedAt = -1f;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }

        /// <summary>Playing from Play until Stop, or until a clip with a length has run out.</summary>
        public bool isPlaying => _startedAt >= 0f && (loop || clip == null || clip.length <= 0f || Time.time - _startedAt < clip.length);

        public float time => _startedAt >= 0f ? Time.time - _startedAt : 0f;

        public void Play() => _startedAt = Time.time;
        public void Stop() => _startedAt = -1f;
    }

    public class Animator : Behaviour
    {
        public string CurrentState { get; private set; }
        /// <summary>
        /// Records only the state name; layer and normalizedTime are ignored and no animation is
        /// evaluated.
        /// </summary>
        public void Play(string stateName, int layer, float normalizedTime) => CurrentState = stateName;
    }

    public sealed class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;

        public ColorOverLifetimeModule colorOverLifetime => new ColorOverLifetimeModule(this);

        internal MinMaxGradient LifetimeColor;
        internal bool LifetimeColorEnabled;

        public struct ColorOverLifetimeModule
        {
            private readonly ParticleSystem _system;
            internal ColorOverLifetimeModule(ParticleSystem system) { _system = system; }
            public bool enabled { get => _system.LifetimeColorEnabled; set => _system.LifetimeColorEnabled = value; }
            public MinMaxGradient color { get => _system.LifetimeColor; set => _system.LifetimeColor = value; }
        }

        public struct MinMaxGradient
        {
            public Gradient gradient { get; set; }
            public static implicit operator MinMaxGradient(Gradient gradient) => new MinMaxGradient { gradient = gradient };
        }
    }

    public class Collider2D : Behaviour
    {
        public Vector2 offset { get; set; }
        public bool isTrigger { get; set; }
        public virtual Bounds bounds => new Bounds(transform.position + (Vector3)offset, Vector3.zero);

    }

    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;

        public override Bounds bounds
        {
            get
            {
                var scale = transform.lossyScale;
                // Ignores rotation: the box keeps its size times the absolute scale, where Unity's
                // bounds grow to enclose a rotated box.
                return new Bounds(transform.TransformPoint(offset), new Vector3(size.x * Math.Abs(scale.x), size.y * Math.Abs(scale.y), 0f));
            }
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Transform transform => collider != null ? collider.transform : null;
        public Vector2 point { get; internal set; }
        public Vector2 normal { get; internal set; }
        public float distance { get; internal set; }
        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    /// <summary>2D ray casts over the enabled box colliders of the loaded scenes: a collider is hit
    /// where the ray's line (in the plane) passes through its bounds.</summary>
    public class Physics2D
    {
        public const int DefaultRaycastLayers = -5;

        /// <summary>
        /// Each hit's normal is always the reverse of the ray direction, not the normal of the
        /// struck surface that Unity reports.
        /// </summary>
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            var dir = direction.sqrMagnitude > 1e-12f ? direction.normalized : Vector2.zero;
            return SceneManager.AllLoadedRoots()
                .SelectMany(r => r.GetComponentsInChildren<Collider2D>(false))
                .Where(c => c.enabled && ((1 << c.gameObject.layer) & layerMask) != 0)
                .Select(c => (collider: c, t: Enter(c.bounds, origin, dir, distance)))
                .Where(h => h.t != null)
                .OrderBy(h => h.t.Value)
                .Select(h => new RaycastHit2D { collider = h.collider, point = origin + dir * h.t.Value, normal = -dir, distance = h.t.Value })
                .ToArray();
        }

        private static float? Enter(Bounds b, Vector2 origin, Vector2 dir, float distance)
        {
            float tMin = 0f, tMax = distance;
            for (var axis = 0; axis < 2; axis++)
            {
                var o = axis == 0 ? origin.x : origin.y;
                var d = axis == 0 ? dir.x : dir.y;
                var min = axis == 0 ? b.min.x : b.min.y;
                var max = axis == 0 ? b.max.x : b.max.y;
                if (Math.Abs(d) < 1e-9f)
                {
                    if (o < min || o > max) return null;
                    continue;
                }
                var t1 = (min - o) / d;
                var t2 = (max - o) / d;
                tMin = Math.Max(tMin, Math.Min(t1, t2));
                tMax = Math.Min(tMax, Math.Max(t1, t2));
                if (tMin > tMax) return null;
            }
            return tMin;
        }
    }
}

namespace UnityEngine.Playables
{
    public class PlayableDirector : Behaviour
    {
        public bool IsPlaying { get; private set; }
        public void Play() => IsPlaying = true;
        /// <summary>
        /// Evaluate does nothing here, and Play only sets a flag; no timeline time advances.
        /// </summary>
        public void Evaluate() { }
    }
}
