// A plain stand-in for the Unity engine, which can't be had here: textures with real pixels and
// PNG/JPEG through StbImageSharp and StbImageWriteSharp; the renderer is not rebuilt, so materials,
// renderers and the camera only keep their values.
using System.Collections.Generic;
using System.IO;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
    public enum FilterMode { Point, Bilinear, Trilinear }

    public enum TextureFormat { RGB24 }

    public class Texture : Object
    {
        public FilterMode filterMode;
        public int anisoLevel;
    }

    /// <summary>RGBA pixels, row 0 at the bottom as in Unity.</summary>
    public class Texture2D : Texture
    {
        readonly byte[] pixels;
        public int width { get; }
        public int height { get; }

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new byte[width * height * 4];
        }

        /// <summary>
        /// format and mipmap are ignored here: pixels stay four bytes each, where Unity's RGB24
        /// keeps three.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }

        /// <summary>Decodes a PNG or JPEG; what isn't an image gives an 8 x 8 texture.</summary>
        internal static Texture2D Decode(byte[] data)
        {
            ImageResult image;
            try { image = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
            catch { return new Texture2D(8, 8); }
            Texture2D texture = new Texture2D(image.Width, image.Height);
            texture.FlipRows(image.Data, texture.pixels);
            return texture;
        }

        void FlipRows(byte[] from, byte[] to)
        {
            int row = width * 4;
            for (int y = 0; y < height; y++) System.Array.Copy(from, y * row, to, (height - 1 - y) * row, row);
        }

        public void SetPixel(int x, int y, Color color)
        {
            int i = (y * width + x) * 4;
            pixels[i] = Channel(color.r);
            pixels[i + 1] = Channel(color.g);
            pixels[i + 2] = Channel(color.b);
            pixels[i + 3] = Channel(color.a);
        }

        static byte Channel(float value) { return (byte)(System.Math.Clamp(value, 0, 1) * 255 + 0.5f); }

        /// <summary>The renderer is not rebuilt: the screen reads as a blank black frame.</summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
        {
            for (int y = 0; y < (int)source.height && destY + y < height; y++)
                for (int x = 0; x < (int)source.width && destX + x < width; x++) SetPixel(destX + x, destY + y, Color.black);
        }

        /// <summary>
        /// Apply and Compress do nothing here. Unity's Apply uploads the pixels to the GPU and
        /// Compress changes the texture's format; here the pixels stay as RGBA.
        /// </summary>
        public void Apply() { }

        public void Compress(bool highQuality) { }

        public byte[] EncodeToPNG() { return Encode(false); }

        public byte[] EncodeToJPG() { return Encode(true); }

        byte[] Encode(bool jpeg)
        {
            byte[] topFirst = new byte[pixels.Length];
            FlipRows(pixels, topFirst);
            MemoryStream stream = new MemoryStream();
            ImageWriter writer = new ImageWriter();
            if (jpeg) writer.WriteJpg(topFirst, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream, 75);
            else writer.WritePng(topFirst, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
            return stream.ToArray();
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect, pivot = pivot };
        }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Any name gives a new Shader here, never null, unlike Unity, which returns null for a
        /// shader it can't find.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        readonly Dictionary<string, int> ints = new Dictionary<string, int>();
        readonly HashSet<string> keywords = new HashSet<string>();
        public Texture mainTexture;
        public Shader shader;
        public int renderQueue;

        public Material(Shader shader) { this.shader = shader; }

        public Material(Material source)
        {
            name = source.name;
            mainTexture = source.mainTexture;
            shader = source.shader;
            renderQueue = source.renderQueue;
            ints = new Dictionary<string, int>(source.ints);
            keywords = new HashSet<string>(source.keywords);
        }

        public void SetInt(string name, int value) { ints[name] = value; }
        public void EnableKeyword(string keyword) { keywords.Add(keyword); }
        public void DisableKeyword(string keyword) { keywords.Remove(keyword); }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material;

        /// <summary>
        /// This gives a new one-element array around the same material, with no copies, unlike
        /// Unity, which instantiates the renderer's materials.
        /// </summary>
        public Material[] materials { get { return new[] { material }; } }
    }

    public class MeshRenderer : Renderer { }

    public class Canvas : Behaviour { }

    public class Camera : Behaviour
    {
        public static Camera main { get; } = new Camera();

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            return new Vector3(position.x / Screen.width, position.y / Screen.height, position.z);
        }
    }
}
