// Stand-in for the Unity engine: assets (text, textures, sprites, sound clips) and their loading from Assets/.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        /// <summary>
        /// Only this one Resources folder is searched, whereas Unity merges every folder named
        /// Resources anywhere under Assets.
        /// </summary>
        static string Root => Path.Combine(EngineHost.AssetsRoot, "Resources");

        /// <summary>The asset at path (relative to Assets/Resources, without extension), or null.</summary>
        public static T Load<T>(string path) where T : Object
        {
            string full = Path.Combine(Root, path);
            string dir  = Path.GetDirectoryName(full);
            if (!Directory.Exists(dir))
                return null;

            string baseName = Path.GetFileName(full);
            foreach (string file in Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal))
            {
                if (Path.GetFileNameWithoutExtension(file) == baseName && LoadFile(file, typeof(T)) is T asset)
                    return asset;
            }
            return null;
        }

        /// <summary>Every asset of type T in the folder at path and its subfolders, or the one asset at path.</summary>
        public static T[] LoadAll<T>(string path) where T : Object
        {
            string full = Path.Combine(Root, path);
            if (!Directory.Exists(full))
            {
                T single = Load<T>(path);
                return single != null ? new[] { single } : new T[0];
            }

            var found = new List<T>();
            foreach (string file in Directory.GetFiles(full, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
            {
                if (LoadFile(file, typeof(T)) is T asset)
                    found.Add(asset);
            }
            return found.ToArray();
        }

        /// <summary>Loads a file once, as the asset kind its extension gives, if that kind is a T.</summary>
        static Object LoadFile(string file, Type type)
        {
            string ext = Path.GetExtension(file).ToLowerInvariant();
            // Only these extensions become assets. A .png always loads as a Texture2D, so
            // Load<Sprite> gives null here, even where Unity would return the sprite of a texture
            // imported as one. Files that Unity also imports, such as .jpg or .mp3, are skipped.
            Type kind = ext == ".json" || ext == ".txt" || ext == ".bytes" || ext == ".csv" || ext == ".xml" ? typeof(TextAsset)
                      : ext == ".png" ? typeof(Texture2D)
                      : ext == ".wav" || ext == ".ogg" ? typeof(AudioClip)
                      : null;
            if (kind == null || !type.IsAssignableFrom(kind))
                return null;

            if (loaded.TryGetValue(file, out Object cached) && cached)
                return cached;

            string name = Path.GetFileNameWithoutExtension(file);
            Object asset;
            if (kind == typeof(TextAsset))
            {
                asset = new TextAsset(File.ReadAllBytes(file));
            }
            else if (kind == typeof(Texture2D))
            {
                var tex = new Texture2D(2, 2);
                tex.LoadImage(File.ReadAllBytes(file));
                asset = tex;
            }
            else
            {
                asset = AudioClip.FromFile(file);
            }
            asset.name   = name;
            loaded[file] = asset;
            return asset;
        }

        internal static void Reset()
        {
            loaded.Clear();
        }
    }

    public class TextAsset : Object
    {
        readonly byte[] data;

        public TextAsset(string text)
        {
            data = Encoding.UTF8.GetBytes(text);
        }

        internal TextAsset(byte[] data)
        {
            this.data = data;
        }

        public string text => new StreamReader(new MemoryStream(data), Encoding.UTF8, true).ReadToEnd();

        public byte[] bytes => data;

        public override string ToString() => text;
    }

    public enum TextureFormat
    {
        Alpha8  = 1,
        RGB24   = 3,
        RGBA32  = 4,
        ARGB32  = 5,
        BGRA32  = 14,
    }

    public enum FilterMode
    {
        Point,
        Bilinear,
        Trilinear,
    }

    public enum TextureWrapMode
    {
        Repeat,
        Clamp,
        Mirror,
        MirrorOnce,
    }

    public class Texture : Object
    {
        internal int w;
        internal int h;

        public int width  => w;
        public int height => h;
        public FilterMode filterMode    { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; }
        public int anisoLevel           { get; set; } = 1;
        /// <summary>Goes up each time the texture's pixels are applied.</summary>
        public uint updateCount         { get; internal set; }
    }

    public class Texture2D : Texture
    {
        byte[] pixels;

        public TextureFormat format { get; private set; }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            w      = width;
            h      = height;
            format = textureFormat;
        }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        int BytesPerPixel => format == TextureFormat.Alpha8 ? 1 : format == TextureFormat.RGB24 ? 3 : 4;

        /// <summary>The raw pixel bytes, allocated (blank) when first needed.</summary>
        byte[] Pixels => pixels ??= new byte[w * h * BytesPerPixel];

        internal void Resize(int width, int height)
        {
            w      = width;
            h      = height;
            pixels = null;
        }

        public void SetPixels(Color[] colors)
        {
            byte[] p = Pixels;
            int bpp = BytesPerPixel;
            for (int i = 0; i < colors.Length && i < w * h; i++)
            {
                Color32 c = colors[i];
                byte[] px = format == TextureFormat.ARGB32 ? new[] { c.a, c.r, c.g, c.b }
                          : format == TextureFormat.BGRA32 ? new[] { c.b, c.g, c.r, c.a }
                          : format == TextureFormat.Alpha8 ? new[] { c.a }
                          : new[] { c.r, c.g, c.b, c.a };
                Array.Copy(px, 0, p, i * bpp, bpp);
            }
        }

        public byte[] GetRawTextureData() => (byte[])Pixels.Clone();

        /// <summary>Takes the first width * height pixels' worth of bytes.</summary>
        public void LoadRawTextureData(byte[] data)
        {
            byte[] p = Pixels;
            if (data.Length < p.Length)
                throw new UnityException("LoadRawTextureData: not enough data provided (will result in overread).");
            Array.Copy(data, p, p.Length);
        }

        public void Apply()
        {
            updateCount++;
        }
    }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message)
        {
        }
    }

    public static class ImageConversion
    {
        /// <summary>Sizes the texture from the PNG header; the pixels are not decoded and stay blank.</summary>
        public static bool LoadImage(this Texture2D tex, byte[] data)
        {
            byte[] signature = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
            // Only PNG is accepted here. JPG data, which Unity's LoadImage decodes, returns false
            // in this stub and leaves the texture as it was.
            if (data.Length < 24 || !data.Take(8).SequenceEqual(signature) || Encoding.ASCII.GetString(data, 12, 4) != "IHDR")
                return false;
            tex.Resize(BigEndian(data, 16), BigEndian(data, 20));
            return true;
        }

        static int BigEndian(byte[] d, int at) => (d[at] << 24) | (d[at + 1] << 16) | (d[at + 2] << 8) | d[at + 3];
    }

    public enum SpriteMeshType
    {
        FullRect,
        Tight,
    }

    public sealed class Sprite : Object
    {
        Vector2 normalizedPivot;

        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public float pixelsPerUnit { get; private set; }
        /// <summary>In pixels from the rect's bottom-left corner, as in Unity.</summary>
        public Vector2 pivot => new Vector2(normalizedPivot.x * rect.width, normalizedPivot.y * rect.height);

        /// <summary>pivot is given relative to the rect, 0 to 1.</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            return new Sprite { texture = texture, rect = rect, normalizedPivot = pivot, pixelsPerUnit = pixelsPerUnit };
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType)
        {
            // extrude and meshType are ignored here; in Unity they only shape the mesh built for
            // the sprite.
            return Create(texture, rect, pivot, pixelsPerUnit);
        }
    }

    public sealed class AudioClip : Object
    {
        public int samples   { get; private set; }
        public int channels  { get; private set; }
        public int frequency { get; private set; }
        public float length  => frequency > 0 ? samples / (float)frequency : 0f;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            // stream is ignored here.
            return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
        }

        /// <summary>The stand-in does not decode sound: the samples read as silence.</summary>
        public bool GetData(float[] data, int offsetSamples)
        {
            Array.Clear(data, 0, data.Length);
            return true;
        }

        /// <summary>A clip sized from a WAV or Ogg Vorbis file's headers, named after the file.</summary>
        internal static AudioClip FromFile(string file)
        {
            byte[] d = File.ReadAllBytes(file);
            var clip = new AudioClip { name = Path.GetFileNameWithoutExtension(file), channels = 1, frequency = 44100 };
            string magic = d.Length >= 4 ? Encoding.ASCII.GetString(d, 0, 4) : "";

            if (magic == "RIFF")
            {
                int blockAlign = 0;
                for (int at = 12; at + 8 <= d.Length; at += 8 + BitConverter.ToInt32(d, at + 4) + (BitConverter.ToInt32(d, at + 4) & 1))
                {
                    string chunk = Encoding.ASCII.GetString(d, at, 4);
                    if (chunk == "fmt ")
                    {
                        clip.channels  = BitConverter.ToInt16(d, at + 10);
                        clip.frequency = BitConverter.ToInt32(d, at + 12);
                        blockAlign     = BitConverter.ToInt16(d, at + 20);
                    }
                    else if (chunk == "data" && blockAlign > 0)
                    {
                        clip.samples = BitConverter.ToInt32(d, at + 4) / blockAlign;
                    }
                }
            }
            else if (magic == "OggS")
            {
                // The identification header gives channels and rate; the last page's granule position the length.
                int id = IndexOf(d, Encoding.ASCII.GetBytes("\u0001vorbis"), 0);
                if (id >= 0 && id + 16 <= d.Length)
                {
                    clip.channels  = d[id + 11];
                    clip.frequency = BitConverter.ToInt32(d, id + 12);
                }
                for (int at = d.Length - 27; at >= 0; at--)
                {
                    if (d[at] == 'O' && d[at + 1] == 'g' && d[at + 2] == 'g' && d[at + 3] == 'S')
                    {
                        clip.samples = (int)Math.Max(0L, BitConverter.ToInt64(d, at + 6));
                        break;
                    }
                }
            }
            return clip;
        }

        static int IndexOf(byte[] data, byte[] pattern, int start)
        {
            for (int i = start; i + pattern.Length <= data.Length; i++)
            {
                int j = 0;
                while (j < pattern.Length && data[i + j] == pattern[j])
                    j++;
                if (j == pattern.Length)
                    return i;
            }
            return -1;
        }
    }

    /// <summary>Only local files: the request is complete as soon as it is made.</summary>
    public class WWW
    {
        readonly string path;

        public WWW(string url)
        {
            // Any other URL, http or https included, is kept as it stands and read from disk as a
            // file path, whereas Unity's WWW would download it.
            path = url.StartsWith("file://") ? Uri.UnescapeDataString(url.Substring("file://".Length)) : url;
        }

        public bool isDone => true;

        public AudioClip GetAudioClip() => AudioClip.FromFile(path);
    }
}
