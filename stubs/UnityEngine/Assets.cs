// Stand-in for Unity's asset types Texture, Texture2D, Sprite, Material, TextAsset and Resources.
// Resources.Load reads files from the folder in the setting UNITY_RESOURCES_PATH (default under the
// temp folder): text and .bytes files become TextAssets. Missing art is a blank placeholder. Not
// Unity's code.
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public partial class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public TextureWrapMode wrapMode { get; set; }
    }

    public enum TextureWrapMode { Repeat, Clamp }
    public enum TextureFormat { RGB24 = 3, ARGB32 = 5 }

    public partial class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height) { }

        public void Apply() { }
    }

    public partial class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture };
        }
    }

    public partial class Material : Object
    {
        public Material(Material source) { name = source.name; mainTexture = source.mainTexture; color = source.color; }
        public Material(Shader shader) { this.shader = shader; }

        public Shader shader { get; set; }
        public Texture mainTexture { get; set; }
        public Color color { get; set; } = Color.white;
        public int renderQueue { get; set; } = 2000;
    }

    public partial class Shader : Object
    {
        /// <summary>
        /// Gives a new Shader for any name, unlike Unity, which gives null for an unknown name.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public partial class TextAsset : Object
    {
        private readonly byte[] data;

        internal TextAsset(byte[] bytes) { data = bytes; }

        public string text { get { return Encoding.UTF8.GetString(data); } }
        public byte[] bytes { get { return data; } }
        public override string ToString() { return text; }
    }

    public partial class ResourceRequest : AsyncOperation
    {
        private readonly Object loaded;

        internal ResourceRequest(Object loaded) : base(true) { this.loaded = loaded; }

        public Object asset { get { return loaded; } }

        protected internal override void Tick() { Complete(); }
    }

    public static partial class Resources
    {
        private static string Root
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("UNITY_RESOURCES_PATH");
                return string.IsNullOrEmpty(path) ? Path.Combine(Path.GetTempPath(), "game-standin", "Resources") : path;
            }
        }

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static Object Load(string path, Type systemTypeInstance)
        {
            string dir = Path.Combine(Root, Path.GetDirectoryName(path) ?? string.Empty);
            if (!Directory.Exists(dir)) { return null; }
            // Any file matching the name becomes a TextAsset, so asking for another type such as
            // Texture2D gives null, unlike Unity, which loads the asset as that type.
            string file = Directory.GetFiles(dir).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == Path.GetFileName(path));
            if (file == null) { return null; }
            Object asset = new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
            return systemTypeInstance.IsInstanceOfType(asset) ? asset : null;
        }

        public static ResourceRequest LoadAsync(string path) { return new ResourceRequest(Load(path)); }

        /// <summary>
        /// Does nothing here; Unity frees the asset's memory.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload) { }
    }
}
