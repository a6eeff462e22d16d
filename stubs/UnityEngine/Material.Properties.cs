// Stand-in for Unity's Material float and vector properties: each material keeps the values set on
// it by name, and a renderer's own copy (Renderer.material) starts with the shared material's
// values. Nothing is drawn. Not Unity's code.
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Material
    {
        private Dictionary<string, float> floats = new Dictionary<string, float>();
        private Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();

        public void SetFloat(string name, float value) { floats[name] = value; }
        public float GetFloat(string name) { float v; return floats.TryGetValue(name, out v) ? v : 0f; }
        public void SetVector(string name, Vector4 value) { vectors[name] = value; }

        internal Material Instance()
        {
            Material copy = new Material(this) { shader = shader, renderQueue = renderQueue };
            copy.name = name + " (Instance)";
            copy.floats = new Dictionary<string, float>(floats);
            copy.vectors = new Dictionary<string, Vector4>(vectors);
            return copy;
        }
    }
}
