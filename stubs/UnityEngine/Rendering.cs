// Stand-in for the Unity engine: rendering types; they hold what the code sets and draw nothing, GL records its vertices.
using System.Collections.Generic;

namespace UnityEngine
{
    #region Shader and Material

    /// <summary>
    /// A shader known only by its name.
    /// </summary>
    public class Shader : Object
    {
        private static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

        /// <summary>
        /// The shader of that name; the same instance each time the name is asked for.
        /// </summary>
        public static Shader Find(string name)
        {
            if (!shaders.TryGetValue(name, out Shader shader))
            {
                shader          = new Shader { name = name };
                shaders[name]   = shader;
            }
            return shader;
        }
    }

    /// <summary>
    /// A material keeps the shader properties the code sets, by property name.
    /// </summary>
    public class Material : Object
    {
        private readonly Dictionary<string, Color>   colors      = new Dictionary<string, Color>();
        private readonly Dictionary<string, Color[]> colorArrays = new Dictionary<string, Color[]>();
        private readonly Dictionary<string, float>   floats      = new Dictionary<string, float>();
        private readonly Dictionary<string, int>     ints        = new Dictionary<string, int>();
        private readonly Dictionary<string, Texture> textures    = new Dictionary<string, Texture>();

        public Shader shader { get; set; }

        public Material(Shader shader)
        {
            this.shader = shader;
            name        = shader != null ? shader.name : "Material";
        }

        /// <summary>
        /// A copy with the same shader and property values (what Renderer.material hands out).
        /// </summary>
        public Material(Material source)
        {
            shader = source.shader;
            name   = source.name + " (Instance)";
            foreach (var pair in source.colors)      colors[pair.Key]      = pair.Value;
            foreach (var pair in source.colorArrays) colorArrays[pair.Key] = pair.Value;
            foreach (var pair in source.floats)      floats[pair.Key]      = pair.Value;
            foreach (var pair in source.ints)        ints[pair.Key]        = pair.Value;
            foreach (var pair in source.textures)    textures[pair.Key]    = pair.Value;
        }

        public void SetColor(string name, Color value) => colors[name] = value;

        /// <summary>
        /// The array is copied, as the engine uploads its values.
        /// </summary>
        public void SetColorArray(string name, Color[] values) => colorArrays[name] = (Color[])values.Clone();

        public void SetFloat(string name, float value) => floats[name] = value;

        public void SetInt(string name, int value) => ints[name] = value;

        public void SetTexture(string name, Texture value) => textures[name] = value;

        public Texture GetTexture(string name) => textures.TryGetValue(name, out Texture value) ? value : null;

        /// <summary>
        /// Makes this material the one GL draws with; there is a single pass.
        /// </summary>
        public bool SetPass(int pass)
        {
            GL.CurrentMaterial = this;
            return pass == 0;
        }
    }

    #endregion

    #region Renderers

    /// <summary>
    /// The drawing part of an object: its material and its place in the drawing order.
    /// </summary>
    public class Renderer : Component
    {
        private Material currentMaterial;
        private bool     ownsMaterial;

        /// <summary>
        /// Reading gives this renderer its own copy of the assigned material the first time, so
        /// properties set through it change this renderer only.
        /// </summary>
        public Material material
        {
            get
            {
                if (!ownsMaterial && currentMaterial != null)
                {
                    currentMaterial = new Material(currentMaterial);
                    ownsMaterial    = true;
                }
                return currentMaterial;
            }
            set
            {
                currentMaterial = value;
                ownsMaterial    = false;
            }
        }

        public string sortingLayerName { get; set; } = "Default";
        public int    sortingOrder     { get; set; }
    }

    /// <summary>
    /// Draws a sprite: which one, its tint and its mirroring.
    /// </summary>
    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color  color  { get; set; } = Color.white;
        public bool   flipX  { get; set; }
        public bool   flipY  { get; set; }
    }

    #endregion

    #region Camera

    /// <summary>
    /// An orthographic camera looking down the z axis from its transform's position.
    /// </summary>
    public class Camera : Behaviour
    {
        /// <summary>
        /// Half the height of the view, in world units.
        /// </summary>
        public float orthographicSize { get; set; } = 5f;

        /// <summary>
        /// The part of the screen drawn to, from 0 to 1 on each axis.
        /// </summary>
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

        /// <summary>
        /// The first enabled camera of the scene on an object tagged "MainCamera", else the first
        /// enabled camera of the scene; null when there is none.
        /// </summary>
        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (Component component in Engine.components)
                {
                    if (!(component is Camera camera) || !camera.enabled || !camera.gameObject.InScene || !camera.gameObject.activeInHierarchy)
                    {
                        continue;
                    }
                    if (camera.gameObject.tag == "MainCamera")
                    {
                        return camera;
                    }
                    first ??= camera;
                }
                return first;
            }
        }

        /// <summary>
        /// Orthographic projection of a world point to pixels (origin at the bottom left of the
        /// screen); z is the distance in front of the camera.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            float   pixelX      = rect.x * Screen.width;
            float   pixelY      = rect.y * Screen.height;
            float   pixelWidth  = rect.width * Screen.width;
            float   pixelHeight = rect.height * Screen.height;
            float   halfHeight  = orthographicSize;
            float   halfWidth   = orthographicSize * pixelWidth / pixelHeight;
            Vector3 local       = position - transform.position;

            return new Vector3(
                pixelX + (local.x / halfWidth + 1f) * 0.5f * pixelWidth,
                pixelY + (local.y / halfHeight + 1f) * 0.5f * pixelHeight,
                local.z);
        }
    }

    #endregion

    #region GL

    /// <summary>
    /// One vertex sent to GL: where, what colour, and in which primitive mode.
    /// </summary>
    public struct GLVertex
    {
        public Vector3 position;
        public Color   color;
        public int     mode;
    }

    /// <summary>
    /// Immediate-mode drawing. Nothing is drawn: the vertices of the current frame are kept in
    /// <see cref="Vertices"/> for the host or a test to read.
    /// </summary>
    public static class GL
    {
        public const int QUADS = 7;

        /// <summary>
        /// The vertices sent this frame; emptied by the first Begin of a new frame.
        /// </summary>
        public static readonly List<GLVertex> Vertices = new List<GLVertex>();

        /// <summary>
        /// The frame (Time.frameCount) the vertices belong to.
        /// </summary>
        public static int VerticesFrame { get; private set; } = -1;

        /// <summary>
        /// The material last made current by Material.SetPass.
        /// </summary>
        public static Material CurrentMaterial { get; internal set; }

        /// <summary>
        /// How many PushMatrix calls have no PopMatrix yet.
        /// </summary>
        public static int MatrixDepth { get; private set; }

        private static UnityEngine.Color currentColor = UnityEngine.Color.white;
        private static int   currentMode  = -1;

        public static void Begin(int mode)
        {
            if (VerticesFrame != Time.frameCount)
            {
                Vertices.Clear();
                VerticesFrame = Time.frameCount;
            }
            currentMode = mode;
        }

        public static void End()
        {
            currentMode = -1;
        }

        public static void Color(UnityEngine.Color color)
        {
            currentColor = color;
        }

        public static void Vertex3(float x, float y, float z)
        {
            Vertices.Add(new GLVertex { position = new Vector3(x, y, z), color = currentColor, mode = currentMode });
        }

        public static void PushMatrix()
        {
            MatrixDepth++;
        }

        public static void PopMatrix()
        {
            MatrixDepth--;
        }
    }

    #endregion

    #region Graphics and ScreenCapture

    /// <summary>
    /// Texture copies between the pixel buffers of the textures.
    /// </summary>
    public static class Graphics
    {
        /// <summary>
        /// Copies a srcWidth x srcHeight block of pixels from src (at srcX, srcY) into dst (at
        /// dstX, dstY), byte for byte as the GPU does; both textures keep the same bytes per pixel.
        /// Element and mip level are 0 here; rows count from the bottom.
        /// </summary>
        public static void CopyTexture(Texture src, int srcElement, int srcMip, int srcX, int srcY, int srcWidth, int srcHeight,
                                       Texture dst, int dstElement, int dstMip, int dstX, int dstY)
        {
            var    source        = (Texture2D)src;
            var    destination   = (Texture2D)dst;
            byte[] from          = source.GetRawTextureData();
            byte[] to            = destination.GetRawTextureData();
            int    bytesPerPixel = from.Length / (source.width * source.height);
            int    rowBytes      = srcWidth * bytesPerPixel;

            for (int row = 0; row < srcHeight; row++)
            {
                System.Array.Copy(from, ((srcY + row) * source.width + srcX) * bytesPerPixel,
                                  to, ((dstY + row) * destination.width + dstX) * bytesPerPixel, rowBytes);
            }
            destination.LoadRawTextureData(to);
        }
    }

    /// <summary>
    /// Screenshots: nothing is drawn, so each is a blank (black) PNG of the screen's size times
    /// superSize, written to the file asked for (its folder must exist); the file names are recorded.
    /// </summary>
    public static class ScreenCapture
    {
        /// <summary>
        /// Every file name CaptureScreenshot was given, in order.
        /// </summary>
        public static readonly List<string> RequestedFiles = new List<string>();

        public static void CaptureScreenshot(string filename, int superSize)
        {
            RequestedFiles.Add(filename);
            int width  = Screen.width * System.Math.Max(1, superSize);
            int height = Screen.height * System.Math.Max(1, superSize);

            // Each row of 8-bit RGB pixels starts with its filter byte (0, none).
            var pixels = new System.IO.MemoryStream();
            using (var zlib = new System.IO.Compression.ZLibStream(pixels, System.IO.Compression.CompressionLevel.Fastest, true))
            {
                var row = new byte[1 + width * 3];
                for (int y = 0; y < height; y++)
                    zlib.Write(row, 0, row.Length);
            }

            var header = new byte[13];
            System.Buffers.Binary.BinaryPrimitives.WriteInt32BigEndian(header, width);
            System.Buffers.Binary.BinaryPrimitives.WriteInt32BigEndian(new System.Span<byte>(header, 4, 4), height);
            header[8] = 8;
            header[9] = 2;

            using var file = System.IO.File.Create(filename);
            file.Write(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 0x0D, 0x0A, 0x1A, 0x0A });
            Chunk(file, "IHDR", header);
            Chunk(file, "IDAT", pixels.ToArray());
            Chunk(file, "IEND", new byte[0]);
        }

        /// <summary>A PNG chunk: length, type, data and the CRC-32 of type and data.</summary>
        private static void Chunk(System.IO.Stream file, string type, byte[] data)
        {
            var bytes = new byte[8 + data.Length + 4];
            System.Buffers.Binary.BinaryPrimitives.WriteInt32BigEndian(bytes, data.Length);
            System.Text.Encoding.ASCII.GetBytes(type, 0, 4, bytes, 4);
            data.CopyTo(bytes, 8);

            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < 8 + data.Length; i++)
            {
                crc ^= bytes[i];
                for (int k = 0; k < 8; k++)
                    crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            System.Buffers.Binary.BinaryPrimitives.WriteUInt32BigEndian(new System.Span<byte>(bytes, 8 + data.Length, 4), ~crc);
            file.Write(bytes);
        }
    }

    #endregion
}
