// Stand-in for UnityEngine's Renderer, SpriteRenderer, TrailRenderer and CanvasRenderer (Unity engine), written for this project: they keep their state, nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        internal readonly Dictionary<string, float> blockFloats = new Dictionary<string, float>();
        Material _material;

        public bool enabled { get; set; } = true;

        // Like Unity, reading the material gives this renderer its own instance.
        public Material material
        {
            get
            {
                if (_material == null)
                {
                    _material = new Material();
                    _material.name = name + " (Instance)";
                }
                return _material;
            }
            set { _material = value; }
        }

        public void GetPropertyBlock(MaterialPropertyBlock properties)
        {
            properties.floats.Clear();
            foreach (KeyValuePair<string, float> kv in blockFloats)
            {
                properties.floats[kv.Key] = kv.Value;
            }
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            blockFloats.Clear();
            if (properties == null)
            {
                return;
            }
            foreach (KeyValuePair<string, float> kv in properties.floats)
            {
                blockFloats[kv.Key] = kv.Value;
            }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Color color { get; set; } = Color.white;

        public Sprite sprite { get; set; }
    }

    public class TrailRenderer : Renderer
    {
        internal int clearCount;

        // A trail holds no points here (nothing moves on a screen), so clearing only counts.
        public void Clear()
        {
            clearCount++;
        }
    }

    public class CanvasRenderer : Component
    {
    }
}
