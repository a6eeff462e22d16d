/*
 * Keeps loaded AssetBundles for the whole application in one static dictionary keyed by a string
 * id. Bundles are registered with AddAssetBundle, looked up with GetBundleByID or scanned for
 * scene paths. UnloadAllAssetBundles releases them all at once and empties the registry.
 * CreateBundleID turns a bundle name into the key to use.
 */
using System.Collections.Generic;
using UnityEngine;

public static class AssetBundleManager
{
    private class AssetBundleHolder
    {
        public string id;
        public AssetBundle assetBundle;
    }

    private static Dictionary<string, AssetBundleHolder> assetBundles = new Dictionary<string, AssetBundleHolder>();

    public static string[] GetAllScenePaths()
    {
        List<string> aggregateNames = new List<string>();
        foreach (AssetBundleHolder holder in assetBundles.Values)
        {
            AssetBundle bundle = holder.assetBundle;
            aggregateNames.AddRange(bundle.GetAllScenePaths());
        }

        return aggregateNames.ToArray();
    }

    /// <summary>
    /// A second call with an id already present is ignored: the first bundle stays registered, and
    /// the new one is neither stored nor unloaded here.
    /// </summary>
    public static void AddAssetBundle(string id, AssetBundle bundle)
    {
        if (!assetBundles.ContainsKey(id))
        {
            AssetBundleHolder holder = new AssetBundleHolder();
            holder.id = id;
            holder.assetBundle = bundle;
            assetBundles.Add(id, holder);
        }
    }

    public static void UnloadAllAssetBundles()
    {
        foreach (AssetBundleHolder holder in assetBundles.Values)
        {
            // Passing true also destroys objects already loaded from the bundle, not only the
            // bundle data.
            holder.assetBundle.Unload(true);
        }

        assetBundles.Clear();
    }

    public static AssetBundle GetBundleByID(string id)
    {
        AssetBundle bundle = null;
        if(assetBundles.ContainsKey(id))
        {
            bundle = assetBundles[id].assetBundle;
        }
        return bundle;
    }

	public static string CreateBundleID(string input)
	{
		string bundleName = input;
		// The match is case-sensitive. For example, "x_book_resources" becomes "bookResources", so
		// every such name shares one key, and AddAssetBundle would keep only the first of them.
		if (bundleName.Contains("_book") && bundleName.Contains("resources"))
		{
			bundleName = "bookResources";
		}

		return bundleName;
	}
}
