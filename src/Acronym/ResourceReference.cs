using System;
using UnityEngine;

namespace Acronym
{
    /// <summary>
    /// A book asset named by its path, loaded at run time from Resources or from the book's
    /// resource bundle.
    /// </summary>
    [Serializable]
    public class ResourceReference
    {
        private const string BookResourcesBundle = "bookResources";

        [SerializeField]
        private string path;

        /// <summary>
        /// The asset's path, without extension.
        /// </summary>
        public string FullPath
        {
            get { return path; }
        }

        public ResourceRequest LoadAsync()
        {
            return Resources.LoadAsync(path);
        }

        public AssetBundleRequest LoadAsync_AB(string bundleId, string extension)
        {
            return AssetBundleManager.GetBundleByID(bundleId).LoadAssetAsync(path + "." + extension);
        }

        /// <summary>
        /// Loads any asset of the book's resource bundle by path.
        /// </summary>
        public static AssetBundleRequest LoadResourceAsync_AB(string resourcePath, string extension)
        {
            return AssetBundleManager.GetBundleByID(BookResourcesBundle).LoadAssetAsync(resourcePath + "." + extension);
        }
    }
}
