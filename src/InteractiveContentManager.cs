using System;
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// Content manager for downloading and storing bundles within a momentary scope.
/// </summary>
public class InteractiveContentManager : MonoBehaviour
{
    [SerializeField]
    private AssetBundleConfiguration configuration = null;
    [SerializeField]
    private GameObject eventSystemPrefab = null;

    /// <summary>
    /// Queue containing sources for asset bundles.
    /// </summary>
    private DownloadQueue downloadQueue = new DownloadQueue();

    //------------------
    // Content Scene Loading
    //------------------

    /// <summary>
    /// Async scene loading operation for content.
    /// </summary>
    private AsyncOperation playerSceneLoad;

    /// <summary>
    /// Whether all assetbundles have finished downloading.
    /// </summary>
    private bool allDownloadsFinished = false;

    /// <summary>
    /// Whether content loading player scene finished loading.
    /// </summary>
    private bool sceneLoadFinished = false;

    /// <summary>
    /// Whether loading has failed;
    /// </summary>
    private bool failed;

    /// <summary>
    /// The scene that was active before this started load
    /// </summary>
    private string sceneBeforeLoad = string.Empty;

    //------------------
    // Properties
    //------------------

    /// <summary>
    /// Progress of loading and downloading interactive content.
    /// </summary>
    public float LoadingProgress
    {
        get
        {
            float progress = 0;
            if (!allDownloadsFinished)
            {
                progress = downloadQueue.CurrentDownloadProgress;
            }
            else
            {
                if (playerSceneLoad != null)
                {
                    int totalOperations = 0;
                    float progressSum = 0;

                    if (playerSceneLoad != null)
                    {
                        progressSum += playerSceneLoad.progress;
                        totalOperations++;
                    }

                    progress = progressSum / totalOperations;
                }
            }

            return (progress);
        }
    }

    /// <summary>
    /// Whether the interactive content is ready.
    /// </summary>
    public bool IsReady
    {
        get
        {
            return (allDownloadsFinished && sceneLoadFinished);
        }
    }

    /// <summary>
    /// Whether loading has failed.
    /// </summary>
    public bool Failed
    {
        get
        {
            return (failed);
        }
    }

    private void Start()
    {
        allDownloadsFinished = false;
        sceneLoadFinished = false;

        // register download handlers
        downloadQueue.OnDownloadCompleted += downloadQueue_OnDownloadCompleted;
        downloadQueue.OnAllDownloadsCompleted += downloadQueue_OnAllDownloadsCompleted;
        downloadQueue.OnDownloadStarted += downloadQueue_OnDownloadStarted;
        downloadQueue.OnDownloadError += downloadQueue_OnDownloadError;
        downloadQueue.DownloadVersion = Versioning.VersionInfo.SVNRevision;
    }

    private void Update()
    {
        // the asset bundle scene takes over from the previous scene, so when it's done we should kill the old one
        if(sceneLoadFinished && !string.IsNullOrEmpty(sceneBeforeLoad))
        {
            Debug.LogFormat("unloading {0}", sceneBeforeLoad);
            UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync(sceneBeforeLoad);
            sceneBeforeLoad = string.Empty;

            // instantiate a new eventsystem, so that the main menu doesn't listen to stuff it shouldn't
            Instantiate(eventSystemPrefab);
        }

        if (!allDownloadsFinished)
        {
            downloadQueue.ProcessDownloads();
        }

        if (allDownloadsFinished && playerSceneLoad == null)
        {
            // all downloads are done, and we havent started loading content scene yet! do it!
            string[] scenePaths = AssetBundleManager.GetAllScenePaths();
            if (scenePaths.Length > 0)
            {
                // no support for more than one scene in a bundle, so we just use the first one
                Debug.LogFormat("found {0} scenes, loading {1}", scenePaths.Length, scenePaths[0]);
                string scenePath = System.IO.Path.GetFileNameWithoutExtension(scenePaths[0]);

                // save the current scene path, for unload later
                sceneBeforeLoad = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
                Debug.LogFormat("scene before load: {0}", sceneBeforeLoad);

                // load player scene, so all player objects are instantiated etc.
                playerSceneLoad = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("ContentPlayer", UnityEngine.SceneManagement.LoadSceneMode.Additive);
                playerSceneLoad.allowSceneActivation = false;

                ContentPlayer.PageBeforeLoad = ObteNex.MainMenu.Instance.CurrentMenuPage;
                ContentPlayer.ContentSceneName = scenePath;
            }
            else
            {
                // no scenes found, abort
                Debug.LogWarning("No content scene to load, aborting.");

                // unload all asset bundles
                AssetBundleManager.UnloadAllAssetBundles();

                failed = true;
            }
        }

        if (playerSceneLoad != null && !sceneLoadFinished)
        {
            // enable scene activation when we're ready
            if(playerSceneLoad.progress >= 0.9f)
            {
                playerSceneLoad.allowSceneActivation = true;
                if(playerSceneLoad.isDone)
                {
                    sceneLoadFinished = true;
                }
            }
        }
    }

    private void downloadQueue_OnDownloadError(WWW obj)
    {
        Debug.LogErrorFormat("error when downloading file: {0}", obj.error);
        failed = true;
    }

    private void downloadQueue_OnDownloadStarted(WWW obj)
    {
        Debug.LogFormat("downloading file: {0}", obj.url);
    }

    private void downloadQueue_OnDownloadCompleted(WWW obj)
    {
        Debug.LogFormat("completed download: {0}", obj.url);

        string bundleName = AssetBundleManager.CreateBundleID(obj.url);
        AssetBundleManager.AddAssetBundle(bundleName, obj.assetBundle);
    }

    private void downloadQueue_OnAllDownloadsCompleted()
    {
        Debug.LogFormat("finished all downloads.");
        allDownloadsFinished = true;
    }

    //------------------
    // Public methods
    //------------------

    /// <summary>
    /// Amount of interactive content configured for download.
    /// </summary>
    public int ContentCount
    {
        get
        {
            return configuration != null ? configuration.interactiveContent.Length : 0;
        }
    }

    /// <summary>
    /// List of interactive content scene content names.
    /// </summary>
    public string[] GetContentNames()
    {
        List<string> contentNames = new List<string>();

        if (configuration != null)
        {
            foreach (AssetBundleConfiguration.InteractiveContentInfo content in configuration.interactiveContent)
            {
                contentNames.Add(content.assetBundle);
            }
        }

        return (contentNames.ToArray());
    }

    /// <summary>
    /// Load content with a given name in.
    /// </summary>
    public void LoadInteractiveContent(string contentName)
    {
        if (downloadQueue.IsBusy)
        {
            return;
        }

        failed = false;
        playerSceneLoad = null;
        sceneLoadFinished = false;
        allDownloadsFinished = false;
        downloadQueue.Clear();

        // unload all asset bundles
        AssetBundleManager.UnloadAllAssetBundles();

        AssetBundleConfiguration.InteractiveContentInfo contentInfo = null;

        // search for content in configuration
        if (configuration != null)
        {
            foreach (var content in configuration.interactiveContent)
            {
                if (content.assetBundle == contentName)
                {
                    contentInfo = content;
                    break;
                }
            }
        }
        else
        {
            Debug.LogErrorFormat("can't load {0}, no configuration", contentName);
        }

        // setup download queue
        if (contentInfo != null)
        {
            // set content name, we need this for the player
            ContentPlayer.ContentName = contentName;

            string baseUrl = Application.streamingAssetsPath;
            if(!baseUrl.StartsWith("jar:"))
            {
                baseUrl = "file://" + baseUrl;
            }

            List<string> fullPaths = new List<string>();
            for(int i = 0; i < contentInfo.files.Length; i++)
            {
                fullPaths.Add(string.Format("{0}/{1}", baseUrl, contentInfo.files[i].realPath));
            }

            downloadQueue.PopulateQueue(fullPaths.ToArray());
        }
        else
        {
            ContentPlayer.ContentName = string.Empty;
            Debug.LogErrorFormat("can't load {0}, doesn't exist in configuration", contentName);
            failed = true;
        }
    }
}
