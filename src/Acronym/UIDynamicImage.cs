/*
 * Shows an image, stored as encoded bytes in a TextAsset, on the sibling RawImage, loading the
 * asset asynchronously from Resources or from an asset bundle. Both loading coroutines destroy the
 * previous texture, wait frame by frame for the request, then pass the asset to _UnpackAndSet.
 * _UnpackAndSet decodes the bytes into a new texture, assigns it to the RawImage and, if enabled,
 * clears its one-pixel border. The serialized asset's path is also reported through
 * IAssetConcealer.
 */
using Acronym;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Acronym
{
    [RequireComponent(typeof(RawImage))]
    public class UIDynamicImage : MonoBehaviour, IAssetConcealer
    {
        [SerializeField]
        private ResourceReference bytesAsset;
        [SerializeField]
        private bool removeEdges = true;

        RawImage image;
        Texture2D loadedTexture;
        RectTransform rectTransform;

        /// <summary>
        /// Loads an arbitrary resource path instead of the serialized reference; the caller must
        /// run it as a coroutine, for example with StartCoroutine.
        /// </summary>
        public IEnumerator RuntimeLoadBytes(string resource, bool useResourcesInsteadOfAssetbundles)
        {
            // Destroying first stops a texture from an earlier load from being left behind.
            GameObject.Destroy(loadedTexture);
            loadedTexture = null;

            if (useResourcesInsteadOfAssetbundles)
            {
                ResourceRequest request = Resources.LoadAsync(resource);

                while (!request.isDone)
                {
                    yield return null;
                }

                // A non-null asset that is not a TextAsset makes this cast throw; a null asset
                // reaches the warning in _UnpackAndSet.
                _UnpackAndSet((TextAsset)request.asset);
            }
            else
            {
                AssetBundleRequest request = ResourceReference.LoadResourceAsync_AB(resource, "bytes");

                while (!request.isDone)
                {
                    yield return null;
                }

                _UnpackAndSet((TextAsset)request.asset);
            }

            // The coroutine ends one frame after the texture is set.
            yield return null;
        }

        private void _UnpackAndSet(TextAsset readAsset)
        {
            if (readAsset != null)
            {
                // The 2x2 size is a placeholder; LoadImage resizes the texture to match the
                // decoded image.
                loadedTexture = new Texture2D(2, 2, TextureFormat.ARGB32, false);

                // LoadImage decodes PNG or JPG data and returns false for anything else, in which
                // case the new texture is destroyed.
                if (loadedTexture.LoadImage(readAsset.bytes))
                {
                    Image.texture = loadedTexture;

                    if (removeEdges)
                    {
                        RemoveEdges();
                    }
                }
                else
                {
                    GameObject.Destroy(loadedTexture);
                    Debug.LogWarning("Unable to load texture!");
                }

            }
            else
            {
                Debug.LogWarning("Null bytes asset on <" + this.gameObject.name + ">!");
            }
        }

        public Texture2D LoadedTexture
        {
            get { return loadedTexture; }
        }

        private RawImage Image
        {
            get
            {
                if (image == null)
                {
                    image = GetComponent<RawImage>();
                }
                return image;
            }
        }

        private RectTransform RectTransform
        {
            get
            {
                if (rectTransform == null)
                {
                    rectTransform = GetComponent<RectTransform>();
                }
                return rectTransform;
            }
        }

        /// <summary>
        /// Loads the serialized bytes asset, dropping any texture from an earlier load first; the
        /// asset bundle branch always reads from the "bookResources" bundle.
        /// </summary>
        public IEnumerator LoadImage(bool useResourcesInsteadOfAssetbundles)
        {
            GameObject.Destroy(loadedTexture);
            loadedTexture = null;

            if (useResourcesInsteadOfAssetbundles)
            {
                ResourceRequest request = bytesAsset.LoadAsync();

                while (!request.isDone)
                {
                    yield return null;
                }

                _UnpackAndSet((TextAsset)request.asset);
            }
            else
            {
                AssetBundleRequest request = bytesAsset.LoadAsync_AB("bookResources", "bytes");

                while (!request.isDone)
                {
                    yield return null;
                }

                _UnpackAndSet((TextAsset)request.asset);
            }
            yield return null;
        }

        // IAssetConcealer
        IEnumerable<string> IAssetConcealer.ConcealedAssetPaths
        {
            // Yields the serialized asset's path, or nothing when no reference is set.
            get
            {
                if (bytesAsset != null)
                {
                    yield return bytesAsset.FullPath;
                }
            }
        }

        /// <summary>
        /// ContextMenu also lets this method run from the component's inspector menu.
        /// </summary>
        [ContextMenu("Remove Edges")]
        private void RemoveEdges()
        {
            if (loadedTexture != null)
            {
                // Top and bottom rows are cleared in full, then the side columns skip the corners
                // already done: a 4x3 texture gets 8 plus 2 calls, one for each of its 10 border
                // pixels.
                for (int i = 0; i < loadedTexture.width; ++i)
                {
                    loadedTexture.SetPixel(i, 0, Color.clear);
                    loadedTexture.SetPixel(i, loadedTexture.height - 1, Color.clear);
                }
                for (int j = 1; j < loadedTexture.height - 1; ++j)
                {
                    loadedTexture.SetPixel(0, j, Color.clear);
                    loadedTexture.SetPixel(loadedTexture.width - 1, j, Color.clear);
                }
                // Apply uploads the changed pixels to the GPU; without it the RawImage would still
                // show the old edges.
                loadedTexture.Apply();
            }
        }
    }
}
