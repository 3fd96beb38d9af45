// Stand-in for UnityEngine's Texture, Texture2D, Sprite, Material and Shader: blank images that know their size.
using System;

namespace UnityEngine
{
    public class Texture : Object
    {
        internal int w = 1, h = 1;
        public int width { get { return w; } set { w = value; } }
        public int height { get { return h; } set { h = value; } }
    }

    public sealed class Texture2D : Texture
    {
        Texture2D() { }
        public Texture2D(int width, int height) { w = width; h = height; }

        internal static Texture2D Blank(string name) { return new Texture2D(1, 1) { name = name }; }

        /// Takes the size from a PNG header; false (size kept) for anything else.
        public bool LoadImage(byte[] data)
        {
            // Only a PNG header's size is read; Unity also decodes JPG data and returns true for
            // it, where this stub returns false.
            if (!PngSize(data, out w, out h)) { w = Math.Max(w, 1); h = Math.Max(h, 1); return false; }
            return true;
        }
        public void Apply() { }

        internal static bool PngSize(byte[] d, out int width, out int height)
        {
            width = height = 0;
            if (d == null || d.Length < 24 || d[0] != 0x89 || d[1] != 'P' || d[2] != 'N' || d[3] != 'G') return false;
            width = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
            height = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
            return true;
        }
    }

    public sealed class Sprite : Object
    {
        Sprite() { }
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Rect textureRect { get { return rect; } }
        public Vector2 pivot { get; private set; }

        internal void Init(Texture2D tex, Rect r, Vector2 p) { texture = tex; rect = r; pivot = p; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            var s = new Sprite { name = texture != null ? texture.name : "" };
            s.Init(texture, rect, pivot);
            return s;
        }
    }

    public sealed class Shader : Object
    {
        Shader() { }
        /// <summary>
        /// Unlike Unity, which returns null for a shader name it cannot find, any name gives a new
        /// shader here.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        Material() { }
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            mainTexture = source.mainTexture;
            color = source.color;
        }
        public Shader shader { get; set; }
        public Texture mainTexture { get; set; }
        public Color color { get; set; } = Color.white;
    }
}
