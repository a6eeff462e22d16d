using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using ObteNex;

public class ContentPlayer : MonoBehaviour
{
    // This is used to communicate the content scene to load, from other scenes
    public static string ContentName = string.Empty;
    public static string ContentSceneName = string.Empty;
    public static MainMenu.MenuPage PageBeforeLoad = MainMenu.MenuPage.None;

    [SerializeField]
    GameObject loadingScreen;
    [SerializeField]
    GameObject sidebar;
    [SerializeField]
    DownloadProgressBar sceneLoadingProgress;

    AsyncOperation sceneLoad;
    AsyncOperation sceneUnload;

    ContentApplicationTalk contentApplication;

    enum InternalState
    {
        Idle,
        LoadingScene,
        UnloadingScene,
        Reloading,
        ReloadingUnloading
    }

    ContentPlayer.InternalState state;

    // Use this for initialization
    void Start()
    {
        AssertEventSystems();
        contentApplication = GameObject.FindObjectOfType<ContentApplicationTalk>();

        // Display the loading screen until the content is loaded
        ResetAndDisplayLoadingScreen();

        // Player Scene is loaded? than load the content
        if (!string.IsNullOrEmpty(ContentSceneName))
        {
            // The bar is set to full before LoadContentScene resets it.
            sceneLoadingProgress.Progress = 1f;
            state = InternalState.LoadingScene;
            LoadContentScene();
        }
    }

    void OnDestroy()
    {
        // Camera render targets are detached before the bundles, and what they loaded, are
        // unloaded.
        Camera[] cameras = FindObjectsOfType<Camera>();
        for (int i = 0; i < cameras.Length; i++)
        {
            cameras[i].targetTexture = null;
        }

        AssetBundleManager.UnloadAllAssetBundles();
    }

    // Update is called once per frame
    void Update()
    {
        switch (state)
        {
            case InternalState.LoadingScene:
                StateLoading();
                break;
            case InternalState.UnloadingScene:
                StateUnloading();
                break;
            case InternalState.Reloading:
                StateReloading();
                break;
            case InternalState.ReloadingUnloading:
                StateReloadingUnloading();
                break;
        }

        // Progress is refreshed every frame from sceneLoad in any state, so while unloading the
        // bar may track the unload and the load on the same frame.
        UpdateLoadingProgress(sceneLoad);
    }

    void AssertEventSystems()
    {
        EventSystem[] eventSystems = GameObject.FindObjectsOfType<EventSystem>();
    }

    void ResetAndDisplayLoadingScreen()
    {
        loadingScreen.SetActive(true);
        sidebar.SetActive(false);
        sceneLoadingProgress.Reset();
    }

    void HideLoadingScreen()
    {
        loadingScreen.SetActive(false);
        sidebar.SetActive(true);
    }

    void UpdateLoadingProgress(AsyncOperation operation)
    {
        if (operation != null)
        {
            sceneLoadingProgress.Progress = operation.progress;
            if (operation.isDone)
            {
                sceneLoadingProgress.SetDone();
            }
        }
    }

    void UnloadContentScene()
    {
        ResetAndDisplayLoadingScreen();
		// Unloading by name requires ContentSceneName to match a loaded scene.
		sceneUnload = SceneManager.UnloadSceneAsync(ContentSceneName);
    }

    void LoadContentScene()
    {
        // Reset the progress before starting
        ResetAndDisplayLoadingScreen();
        if (contentApplication != null)
        {
            // a reloaded content reports again once it has loaded
            contentApplication.IsContentFinishedLoading = false;
        }

        // load within a background thread
        sceneLoad = SceneManager.LoadSceneAsync(ContentSceneName, LoadSceneMode.Additive);

        // allow scene activation after it's done loading, but do not make the content active until it's done with it's own loading life cycle.
        sceneLoad.allowSceneActivation = true;
    }

    void StateLoading()
    {
        UpdateLoadingProgress(sceneLoad);

        if (sceneLoad != null && sceneLoad.isDone)
        {
            // The content scene becomes active so objects created from it go into that scene
            // rather than the player scene.
            SceneManager.SetActiveScene(SceneManager.GetSceneByName(ContentSceneName));
            Debug.LogFormat("Activated scene: {0}", ContentSceneName);

            // make the operation null to prevent this if statement from hitting again.
            sceneLoad = null;
        }

        bool canHideLoadingScreen = sceneLoad == null || sceneLoad.isDone;
        if (canHideLoadingScreen && contentApplication != null)
        {
            // The screen stays up until the content reports its own loading finished, when such a
            // component exists.
            canHideLoadingScreen = contentApplication.IsContentFinishedLoading;
        }


        if (!canHideLoadingScreen)
            return;

        Debug.LogFormat("Finished loading content.");

        HideLoadingScreen();
        state = InternalState.Idle;
    }

    void StateUnloading()
    {
		UpdateLoadingProgress(sceneUnload);

        if (sceneUnload == null || sceneUnload.isDone)
        {
            state = InternalState.Idle;
            sceneUnload = null;
        }
    }

    void StateReloading()
    {
		UnloadContentScene ();
		// Reload goes through two states: unloading first, then loading again once the unload is
		// done.
		state = InternalState.ReloadingUnloading;
    }

    void StateReloadingUnloading()
    {
		UpdateLoadingProgress(sceneUnload);

		if (sceneUnload == null || sceneUnload.isDone)
        {
			state = InternalState.LoadingScene;
			sceneUnload = null;
			LoadContentScene();
        }
    }

    public void StopPlaybackButton()
    {
        // Ask for stopping the content.
        StopInteractiveContent();
    }

    public void RestartPlaybackButton()
    {
        // Ask for restarting the content.
        state = InternalState.Reloading;
    }

    public static void StopInteractiveContent()
    {
        // set content name to empty
        ContentName = string.Empty;

        // Make sure we don't interfere with the next scene loading
        Time.timeScale = 1;

        // Go back to the page before
        MainMenu.Instance.ChangePage(ContentPlayer.PageBeforeLoad);
    }

    public static void RestartInteractiveContent()
    {
        // Look for the content player
        ContentPlayer contentPlayer = GameObject.FindObjectOfType<ContentPlayer>();
        if (contentPlayer != null)
        {
            // Only the state changes here; the reload itself runs on the player's next Update.
            contentPlayer.state = InternalState.Reloading;
        }
        else
        {
            Debug.LogWarningFormat("Can't restart interactive content. No ContentPlayer found.");
        }
    }
}
