// Stand-in for UnityEngine.Material (a shader reference and the property values set on it).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        public Shader shader;
        Dictionary<int, Vector4> properties = new Dictionary<int, Vector4>();

        public Material() { }
        public Material(Shader shader) { this.shader = shader; }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            properties = new Dictionary<int, Vector4>(source.properties);
        }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        /// <summary>
        /// A property that was never set reads as zero here, while Unity returns the shader's
        /// default value for it.
        /// </summary>
        Vector4 Get(int id)
        {
            Vector4 value;
            return properties.TryGetValue(id, out value) ? value : Vector4.zero;
        }

        void Set(int id, Vector4 value) { properties[id] = value; }

        /// <summary>
        /// This is true only for properties set on this material, whereas Unity answers from the
        /// properties the shader declares.
        /// </summary>
        public bool HasProperty(string name) { return properties.ContainsKey(Shader.PropertyToID(name)); }

        public void SetFloat(int id, float value) { Set(id, new Vector4(value, 0, 0, 0)); }
        public void SetFloat(string name, float value) { SetFloat(Shader.PropertyToID(name), value); }
        public float GetFloat(string name) { return Get(Shader.PropertyToID(name)).x; }

        public void SetColor(string name, Color value) { Set(Shader.PropertyToID(name), new Vector4(value.r, value.g, value.b, value.a)); }

        public Color GetColor(string name)
        {
            Vector4 v = Get(Shader.PropertyToID(name));
            return new Color(v.x, v.y, v.z, v.w);
        }

        public void SetTextureScale(string name, Vector2 value) { Set(Shader.PropertyToID(name), new Vector4(value.x, value.y, 0, 0)); }
    }
}
