// Stand-in for Unity's rendering objects (Camera, SpriteRenderer, Sprite, Texture2D, materials): they hold data, nothing is drawn.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using Unity.Collections;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, R8 = 63 }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp, Mirror }
    public enum SpriteDrawMode { Simple, Sliced, Tiled }

    public class Camera : Behaviour
    {
        private static Camera _main;

        /// <summary>The first enabled camera tagged MainCamera, as Unity finds it.</summary>
        public static Camera main
        {
            get
            {
                if (_main == null || !_main.isActiveAndEnabled)
                {
                    _main = null;
                    foreach (var c in UnityStandIn.Host.FindAll<Camera>())
                    {
                        if (c.isActiveAndEnabled && c.tag == "MainCamera")
                        {
                            _main = c;
                            break;
                        }
                    }
                }
                return _main;
            }
        }

        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 5;
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
        public float aspect => Screen.width * rect.width / (Screen.height * rect.height);
        public int pixelWidth => (int)(Screen.width * rect.width);
        public int pixelHeight => (int)(Screen.height * rect.height);

        /// <summary>Screen pixels (origin bottom left) to world units for an orthographic view.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            // The camera's rotation and the x and y offsets of its rect are ignored, and there is
            // no perspective branch, so the result matches Unity only for an unrotated
            // orthographic camera whose rect starts at the screen origin.
            float unitsPerPixel = 2 * orthographicSize / pixelHeight;
            var c = transform.position;
            return new Vector3(c.x + (p.x - pixelWidth / 2f) * unitsPerPixel, c.y + (p.y - pixelHeight / 2f) * unitsPerPixel, p.z);
        }

    }

    /// <summary>A screen-space canvas: it covers the screen.</summary>
    public class Canvas : Behaviour
    {
        public Rect pixelRect => new Rect(0, 0, Screen.width, Screen.height);
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public Material sharedMaterial { get; set; } = new Material();
        private readonly Dictionary<string, float> _block = new Dictionary<string, float>();

        public void GetPropertyBlock(MaterialPropertyBlock block)
        {
            block._floats.Clear();
            foreach (var pair in _block)
            {
                block._floats[pair.Key] = pair.Value;
            }
        }

        public void SetPropertyBlock(MaterialPropertyBlock block)
        {
            _block.Clear();
            foreach (var pair in block._floats)
            {
                _block[pair.Key] = pair.Value;
            }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public SpriteDrawMode drawMode { get; set; }
    }

    public class MeshRenderer : Renderer { }

    public class Material : Object
    {
        public Texture mainTexture { get; set; }
    }

    public sealed class MaterialPropertyBlock
    {
        internal readonly Dictionary<string, float> _floats = new Dictionary<string, float>();
        public void SetFloat(string name, float value) => _floats[name] = value;
        public float GetFloat(string name) => _floats.TryGetValue(name, out var v) ? v : 0;
    }

    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; }
        public Vector2 texelSize => new Vector2(1f / width, 1f / height);
    }

    public class Texture2D : Texture
    {
        private Color[] _pixels;
        private byte[] _raw;
        public TextureFormat format { get; private set; }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false) { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            format = textureFormat;
            Reinitialize(width, height);
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear) : this(width, height, textureFormat, mipChain) { }

        public bool Reinitialize(int width, int height)
        {
            this.width = width;
            this.height = height;
            _pixels = new Color[width * height];
            // Unlike Unity, this raw buffer is separate from _pixels, so bytes written through
            // GetPixelData never show in GetPixel or EncodeToPNG. RGB24 also gets 4 bytes per
            // pixel here, where Unity uses 3.
            _raw = new byte[width * height * (format == TextureFormat.R8 || format == TextureFormat.Alpha8 ? 1 : 4)];
            return true;
        }

        public void SetPixel(int x, int y, Color color) => _pixels[y * width + x] = color;
        public Color GetPixel(int x, int y) => _pixels[y * width + x];
        public void SetPixels(Color[] colors) => Array.Copy(colors, _pixels, _pixels.Length);

        /// <summary>The raw buffer; writes go straight into the texture.</summary>
        public NativeArray<T> GetPixelData<T>(int mipLevel) where T : struct => NativeArray<T>.Wrap(_raw);

        /// <summary>
        /// Apply has an empty body, so nothing is uploaded anywhere; pixel reads and EncodeToPNG
        /// see SetPixel writes at once.
        /// </summary>
        public void Apply() { }

        /// <summary>A real PNG (RGBA, 8 bits) of the pixels, top row first.</summary>
        public byte[] EncodeToPNG()
        {
            using var raw = new MemoryStream();
            for (int y = height - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (int x = 0; x < width; x++)
                {
                    var c = _pixels[y * width + x];
                    raw.WriteByte(ToByte(c.r));
                    raw.WriteByte(ToByte(c.g));
                    raw.WriteByte(ToByte(c.b));
                    raw.WriteByte(ToByte(c.a));
                }
            }
            using var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var header = new byte[13];
            WriteBigEndian(header, 0, (uint)width);
            WriteBigEndian(header, 4, (uint)height);
            header[8] = 8;
            header[9] = 6;
            WriteChunk(png, "IHDR", header);
            using (var compressed = new MemoryStream())
            {
                using (var z = new ZLibStream(compressed, CompressionLevel.Fastest, true))
                {
                    raw.Position = 0;
                    raw.CopyTo(z);
                }
                WriteChunk(png, "IDAT", compressed.ToArray());
            }
            WriteChunk(png, "IEND", Array.Empty<byte>());
            return png.ToArray();
        }

        private static uint Crc32(byte[] data)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in data)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
                }
            }
            return ~crc;
        }

        private static byte ToByte(float f) => (byte)Math.Round(Mathf.Clamp01(f) * 255);

        private static void WriteBigEndian(byte[] buffer, int offset, uint value)
        {
            buffer[offset] = (byte)(value >> 24);
            buffer[offset + 1] = (byte)(value >> 16);
            buffer[offset + 2] = (byte)(value >> 8);
            buffer[offset + 3] = (byte)value;
        }

        private static void WriteChunk(Stream s, string type, byte[] data)
        {
            var len = new byte[4];
            WriteBigEndian(len, 0, (uint)data.Length);
            s.Write(len);
            var body = new byte[4 + data.Length];
            System.Text.Encoding.ASCII.GetBytes(type).CopyTo(body, 0);
            data.CopyTo(body, 4);
            s.Write(body);
            var crc = new byte[4];
            WriteBigEndian(crc, 0, Crc32(body));
            s.Write(crc);
        }
    }

    public class Sprite : Object
    {
        internal readonly Dictionary<Rendering.VertexAttribute, Vector2[]> _vertexAttributes = new Dictionary<Rendering.VertexAttribute, Vector2[]>();

        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public float pixelsPerUnit { get; private set; }
        public Bounds bounds => new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0));

        /// <summary>Corner UVs in the order top-left, top-right, bottom-left, bottom-right.</summary>
        public Vector2[] uv
        {
            get
            {
                float u0 = rect.xMin / texture.width, u1 = rect.xMax / texture.width;
                float v0 = rect.yMin / texture.height, v1 = rect.yMax / texture.height;
                return new[] { new Vector2(u0, v1), new Vector2(u1, v1), new Vector2(u0, v0), new Vector2(u1, v0) };
            }
        }

        /// <summary>
        /// The pivot is ignored, so bounds is always centred on the origin, whereas Unity offsets
        /// the centre by the pivot.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100)
        {
            return new Sprite { texture = texture, rect = rect, pixelsPerUnit = pixelsPerUnit };
        }

        /// <summary>What SetVertexAttribute last stored for the channel (the renderer's input).</summary>
        public Vector2[] GetVertexAttribute(Rendering.VertexAttribute channel) => _vertexAttributes.TryGetValue(channel, out var v) ? v : null;

        internal override Object CloneObject()
        {
            var copy = new Sprite { texture = texture, rect = rect, pixelsPerUnit = pixelsPerUnit };
            return copy;
        }
    }
}

namespace UnityEngine.Rendering
{
    public enum VertexAttribute { Position, Normal, Tangent, Color, TexCoord0, TexCoord1, TexCoord2, TexCoord3 }
}

namespace UnityEngine.U2D
{
    public static class SpriteDataAccessExtensions
    {
        public static void SetVertexAttribute<T>(this Sprite sprite, Rendering.VertexAttribute channel, Unity.Collections.NativeArray<T> src) where T : struct
        {
            // Only NativeArray<Vector2> is stored, and any other element type is silently dropped;
            // Unity also accepts other types such as Vector3 for Position.
            if ((object)src is Unity.Collections.NativeArray<Vector2> v)
            {
                sprite._vertexAttributes[channel] = v.ToArray();
            }
        }
    }
}
