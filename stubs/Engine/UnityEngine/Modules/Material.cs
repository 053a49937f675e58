// Stand-in for UnityEngine (materials and shaders): a material holds its name, shader, colours, textures and other properties; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();

        // A blank asset placeholder.
        internal Shader() { }

        /// <summary>A shader of that name (the same one for each name).</summary>
        public static Shader Find(string name)
        {
            lock (found)
            {
                if (!found.TryGetValue(name, out var shader) || shader == null)
                    found[name] = shader = new Shader { name = name };
                return shader;
            }
        }
    }

    /// <summary>
    /// Properties by name: colours, floats, textures with their scale.
    /// color is "_Color", mainTexture "_MainTex".
    /// </summary>
    public class Material : Object
    {
        internal readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        internal readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        internal readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        internal readonly Dictionary<string, Vector2> textureScales = new Dictionary<string, Vector2>();

        // A blank asset placeholder.
        internal Material() : this(Shader.Find("Standard")) { }

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            CopyProperties(source);
        }

        internal Shader shader;

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public Texture mainTexture
        {
            get { return GetTexture("_MainTex"); }
            set { SetTexture("_MainTex", value); }
        }

        public Vector2 mainTextureScale
        {
            get { return GetTextureScale("_MainTex"); }
            set { SetTextureScale("_MainTex", value); }
        }

        public void SetColor(string name, Color value) { colors[name] = value; }

        public Color GetColor(string name)
        {
            return colors.TryGetValue(name, out var value) ? value : new Color(1f, 1f, 1f, 1f);
        }

        public void SetFloat(string name, float value) { floats[name] = value; }

        public void SetTexture(string name, Texture value) { textures[name] = value; }

        // A property by id is kept under the id's number.
        public void SetTexture(int nameID, Texture value) { textures[nameID.ToString()] = value; }

        Texture GetTexture(string name)
        {
            return textures.TryGetValue(name, out var value) ? value : null;
        }

        public void SetTextureScale(string name, Vector2 value) { textureScales[name] = value; }

        Vector2 GetTextureScale(string name)
        {
            return textureScales.TryGetValue(name, out var value) ? value : new Vector2(1f, 1f);
        }

        internal void CopyProperties(Material mat)
        {
            foreach (var p in mat.colors) colors[p.Key] = p.Value;
            foreach (var p in mat.floats) floats[p.Key] = p.Value;
            foreach (var p in mat.textures) textures[p.Key] = p.Value;
            foreach (var p in mat.textureScales) textureScales[p.Key] = p.Value;
        }
    }
}
