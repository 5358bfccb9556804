// Stand-in for UnityEngine's Texture, Texture2D, Sprite, Material and MaterialPropertyBlock (Unity engine), written for this project: blank placeholders, art is never shipped.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture : Object
    {
        internal int texWidth;
        internal int texHeight;

        public int width
        {
            get { return texWidth; }
        }

        public int height
        {
            get { return texHeight; }
        }
    }

    public class Texture2D : Texture
    {
        internal const int PlaceholderSize = 100;

        /// <summary>
        /// Every texture here is a 100 by 100 placeholder, whatever the asset; in Unity, width and
        /// height come from the actual image.
        /// </summary>
        internal Texture2D(string name)
        {
            this.name = name;
            texWidth = PlaceholderSize;
            texHeight = PlaceholderSize;
        }
    }

    public class Sprite : Object
    {
        internal Texture2D texture;
        internal Rect rect;
        internal Vector2 pivot;

        internal Sprite()
        {
        }

        // Named after its texture so that what is shown can be told apart.
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            var s = new Sprite();
            s.texture = texture;
            s.rect = rect;
            s.pivot = pivot;
            s.name = texture == null ? "" : texture.name;
            return s;
        }
    }

    public class Material : Object
    {
        internal readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        internal Material()
        {
        }

        public void SetFloat(string name, float value)
        {
            floats[name] = value;
        }
    }

    public sealed class MaterialPropertyBlock
    {
        internal readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        public void SetFloat(string name, float value)
        {
            floats[name] = value;
        }

        internal float GetFloat(string name)
        {
            float v;
            return floats.TryGetValue(name, out v) ? v : 0f;
        }
    }
}
