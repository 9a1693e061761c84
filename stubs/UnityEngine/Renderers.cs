// Stand-in for UnityEngine.Renderer, SpriteRenderer, TrailRenderer, LineRenderer, ParticleSystemRenderer, Material, Shader
// and Texture2D (Unity engine): renderers hold their settings and draw nothing; a material keeps its shader, its main
// texture's tiling and offset, and the float properties set on it.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object { }

    public class Texture2D : Object { }

    public class Material : Object
    {
        public Shader shader;
        public Vector2 mainTextureScale = Vector2.one;
        public Vector2 mainTextureOffset;
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        internal Material(string name) { this.name = name; }
        Material() { } // for Resources.Load's blank placeholder
        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            mainTextureScale = source.mainTextureScale;
            mainTextureOffset = source.mainTextureOffset;
            foreach (var pair in source.floats) floats[pair.Key] = pair.Value;
        }

        public void SetFloat(string name, float value) { floats[name] = value; }
        // A property never set reads 0, as one the shader lacks does in Unity.
        public float GetFloat(string name) { return floats.TryGetValue(name, out float v) ? v : 0f; }
    }

    public class Renderer : Component
    {
        Material m_Material;

        // The renderer's own material, made on first use.
        public Material material
        {
            get { return m_Material ?? (m_Material = new Material("Default-Material (Instance)")); }
            set { m_Material = value; }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
    }

    public class TrailRenderer : Renderer
    {
        // Removes the trail's recorded points; the stand-in records none.
        public void Clear() { }
    }

    public class LineRenderer : Renderer
    {
        Vector3[] positions = new Vector3[2];
        public float widthMultiplier = 1f;

        public void SetPosition(int index, Vector3 position) { positions[index] = position; }
    }

    public class ParticleSystemRenderer : Renderer { }
}
