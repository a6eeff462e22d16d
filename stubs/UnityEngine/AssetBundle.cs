// Stand-in for Unity's AssetBundle and AssetBundleRequest. A stand-in bundle file is plain JSON that
// test or example data writes (AssetBundle.WriteStandInFile does it):
//   { "scenes": ["Assets/Content/Ocean/Ocean.unity"], "assets": { "Assets/Books/page01.bytes": "<base64>" } }
// "scenes" are the bundle's scene paths (scenes are names with no content; the host registers a
// builder for the scene's name); "assets" are the bundle's files by path, each loaded as a TextAsset of
// its bytes and found by its path, file name or file name without extension (case-insensitive).
// Bytes that are not such JSON are no bundle. Unity's bundle cache and its one-copy-per-bundle rule
// are left out. Not Unity's code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public partial class AssetBundle : Object
    {
        private sealed class StandInFile
        {
            public string[] scenes { get; set; }
            public Dictionary<string, string> assets { get; set; }
        }

        private string[] scenePaths = new string[0];
        private Dictionary<string, byte[]> assetFiles = new Dictionary<string, byte[]>();
        private readonly List<Object> loadedAssets = new List<Object>();

        /// <summary>Host call: writes a stand-in bundle file with these scene paths and assets (path to bytes).</summary>
        public static void WriteStandInFile(string path, string[] scenePaths, IDictionary<string, byte[]> assets = null)
        {
            StandInFile file = new StandInFile
            {
                scenes = scenePaths ?? new string[0],
                assets = (assets ?? new Dictionary<string, byte[]>()).ToDictionary(p => p.Key, p => Convert.ToBase64String(p.Value))
            };
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            File.WriteAllText(path, JsonSerializer.Serialize(file));
        }

        /// <summary>Reads a stand-in bundle from its file bytes; null when they are not one.</summary>
        internal static AssetBundle FromBytes(byte[] data, string source)
        {
            try
            {
                StandInFile file = JsonSerializer.Deserialize<StandInFile>(data);
                if (file == null) { throw new JsonException("empty"); }
                AssetBundle bundle = new AssetBundle { name = Path.GetFileName(source) };
                bundle.scenePaths = file.scenes ?? new string[0];
                bundle.assetFiles = (file.assets ?? new Dictionary<string, string>()).ToDictionary(p => p.Key, p => Convert.FromBase64String(p.Value));
                return bundle;
            }
            catch (Exception e) when (e is JsonException || e is FormatException)
            {
                return null;
            }
        }

        public string[] GetAllScenePaths() { return (string[])scenePaths.Clone(); }

        public Object LoadAsset(string name) { return LoadAsset(name, typeof(Object)); }

        public Object LoadAsset(string name, Type type)
        {
            string key = FindAsset(name);
            if (key == null) { return null; }
            TextAsset asset = new TextAsset(assetFiles[key]) { name = Path.GetFileNameWithoutExtension(key) };
            loadedAssets.Add(asset);
            return type.IsInstanceOfType(asset) ? asset : null;
        }

        public AssetBundleRequest LoadAssetAsync(string name) { return new AssetBundleRequest(LoadAsset(name)); }

        /// <summary>Unloads the bundle; with true, the assets loaded from it are destroyed too.</summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
            {
                foreach (Object asset in loadedAssets) { DestroyImmediate(asset); }
            }
            loadedAssets.Clear();
            assetFiles.Clear();
            scenePaths = new string[0];
            DestroyImmediate(this);
        }

        private string FindAsset(string name)
        {
            return assetFiles.Keys.FirstOrDefault(k => string.Equals(k, name, StringComparison.OrdinalIgnoreCase))
                ?? assetFiles.Keys.FirstOrDefault(k => string.Equals(Path.GetFileName(k), name, StringComparison.OrdinalIgnoreCase))
                ?? assetFiles.Keys.FirstOrDefault(k => string.Equals(Path.GetFileNameWithoutExtension(k), name, StringComparison.OrdinalIgnoreCase));
        }
    }

    public partial class AssetBundleRequest : AsyncOperation
    {
        private readonly Object loaded;

        internal AssetBundleRequest(Object loaded) : base(true) { this.loaded = loaded; }

        public Object asset { get { return loaded; } }

        protected internal override void Tick() { Complete(); }
    }
}
