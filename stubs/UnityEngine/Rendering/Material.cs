// Stand-in for UnityEngine.Material (a shader reference and the property values set on it).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        struct Property { public int id; public Vector4 value; }

        public Shader shader;
        List<Property> properties = new List<Property>();

        public Material() { }
        public Material(Shader shader) { this.shader = shader; }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            properties = new List<Property>(source.properties);
        }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        int Index(int id) { return properties.FindIndex(p => p.id == id); }

        Vector4 Get(int id)
        {
            int i = Index(id);
            return i < 0 ? Vector4.zero : properties[i].value;
        }

        void Set(int id, Vector4 value)
        {
            int i = Index(id);
            Property p = new Property { id = id, value = value };
            if (i < 0) properties.Add(p); else properties[i] = p;
        }

        public bool HasProperty(string name) { return Index(Shader.PropertyToID(name)) >= 0; }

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
