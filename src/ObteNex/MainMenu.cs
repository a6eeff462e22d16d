/*
 * Keeps one persistent menu controller that maps each MenuPage to a scene path and switches scenes
 * asynchronously. ChangePage, called with an enum value or a case-insensitive name, plays the
 * page-change sound, starts the loading overlay and begins a single-mode load with activation held
 * back. Update then waits until the overlay has finished transitioning in and the load has reached
 * 0.9. At that point it fades the overlay out, lets the scene activate and records the new page.
 * Only one load runs at a time: while sceneLoadOperation is set, further requests are refused with
 * a warning.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace ObteNex
{
    /// <summary>
    /// Controls the main page loaders.
    /// </summary>
    public class MainMenu : MonoBehaviour
    {

        /// <summary>
        /// Order matters for anything that parses numbers: Home is 0, so it is the default value of
        /// currentMenuPage, and a numeric string passed to ChangePage(string) maps by position,
        /// e.g. "3" gives VideoDance.
        /// </summary>
        public enum MenuPage
        {
            Home,
            VideoChant,
            VideoSing,
            VideoDance,
            BookRead,
            BookStory,
            Minigames,
            WordReview,
            VideoPlayer,

            GameSnowman,
            GameWhackEcco,
            GameDuck,
            GameEccoCatapult,
            GameBalloon,
            GameDetective,
            GameMemory,
            GameDoctor,
            GameJumpHoop,
            GameTissueCatch,
            GameToyRace,
            GamePackingBoxes,
            GameWordReviewMenu,
            GameWordReviewMain,
            /// <summary>
            /// None has no scene entry; it marks that no page change is pending.
            /// </summary>
            None
        }

        [SerializeField]
        [Tooltip("Audio source played when changing page.")]
        private AudioSource changePageAudio;

        [SerializeField]
        [Tooltip("Audio clip played when changing page.")]
        private AudioClip changePageAudioClip;

        /// <summary>
        /// Static reference to the first MainMenu that woke; later copies destroy themselves in
        /// Awake.
        /// </summary>
        private static MainMenu mainMenuInstance = null;

        /// <summary>
        /// Filled once in Awake; every page except None has an entry, and Dictionary.Add would
        /// throw if a page were added twice.
        /// </summary>
        private Dictionary<MenuPage, string> sceneNameLookup = new Dictionary<MenuPage, string>();
        /// <summary>
        /// Non-null from the moment ChangePage starts a load until Update lets the scene activate;
        /// this is the busy flag that blocks overlapping loads.
        /// </summary>
        private AsyncOperation sceneLoadOperation;
        /// <summary>
        /// Page being loaded; copied into currentMenuPage only when the scene is allowed to
        /// activate.
        /// </summary>
        private MenuPage changeMenuPage = MenuPage.None;
        /// <summary>
        /// Starts as Home (the enum's zero value) and changes only after a load finishes, so it
        /// still shows the old page while a load is in progress.
        /// </summary>
        private MenuPage currentMenuPage;

        public static MainMenu Instance
        {
            get { return MainMenu.mainMenuInstance; }
        }

        public MenuPage CurrentMenuPage
        {
            get { return this.currentMenuPage; }
        }

        private void InitSceneNames()
        {
            this.sceneNameLookup.Add(MenuPage.BookRead, "Scenes/ReadAlongMenu");
            this.sceneNameLookup.Add(MenuPage.BookStory, "Scenes/StorybooksMenu");
            this.sceneNameLookup.Add(MenuPage.Home, "Scenes/MainMenu");
            this.sceneNameLookup.Add(MenuPage.Minigames, "Scenes/MiniGamesMenu");
            this.sceneNameLookup.Add(MenuPage.VideoChant, "Scenes/ChantMenu");
            this.sceneNameLookup.Add(MenuPage.VideoDance, "Scenes/DanceMenu");
            this.sceneNameLookup.Add(MenuPage.VideoSing, "Scenes/SingMenu");
            this.sceneNameLookup.Add(MenuPage.WordReview, "VocabularyReview/Scenes/scene_vocabularyMainMenu");
            this.sceneNameLookup.Add(MenuPage.VideoPlayer, "Scenes/VideoPlayerScene");
            this.sceneNameLookup.Add(MenuPage.GameSnowman, "ObteNex/01_MakeSnowman/Scenes/scene_01_makesnowman");
            this.sceneNameLookup.Add(MenuPage.GameWhackEcco, "ObteNex/02_WhackAnEcco/Scenes/scene_02_whackanecco");
            this.sceneNameLookup.Add(MenuPage.GameDuck, "ObteNex/03_Duck/Scenes/scene_03_duck");
            this.sceneNameLookup.Add(MenuPage.GameEccoCatapult, "ObteNex/04_EccoCatapult/Scenes/scene_04_eccocatapult");
            this.sceneNameLookup.Add(MenuPage.GameBalloon, "ObteNex/05_Balloons/Scenes/scene_05_balloons");
            this.sceneNameLookup.Add(MenuPage.GameDetective, "ObteNex/06_Detective/Scenes/scene_06_detective");
            this.sceneNameLookup.Add(MenuPage.GameMemory, "ObteNex/07_MemoryGame/Scenes/scene_07_memorygame");
            this.sceneNameLookup.Add(MenuPage.GameDoctor, "ObteNex/08_Doctor/Scenes/scene_08_doctor");
            this.sceneNameLookup.Add(MenuPage.GameJumpHoop, "ObteNex/09_JumpOverHoop/Scenes/scene_09_jumpoverhoop");
            this.sceneNameLookup.Add(MenuPage.GameTissueCatch, "ObteNex/10_TissueCatch/Scenes/scene_10_tissuecatch");
            this.sceneNameLookup.Add(MenuPage.GameToyRace, "ObteNex/11_ToyRace/Scenes/scene_11_toyrace");
            this.sceneNameLookup.Add(MenuPage.GamePackingBoxes, "ObteNex/12_PackingBoxes/Scenes/scene_12_packingBoxes");
            this.sceneNameLookup.Add(MenuPage.GameWordReviewMenu, "VocabularyReview/Scenes/scene_vocabularyMenu");
            this.sceneNameLookup.Add(MenuPage.GameWordReviewMain, "VocabularyReview/Scenes/scene_vocabularyMain");
        }

        private void Awake()
        {
            // A second MainMenu, e.g. from reloading the scene that contains it, removes itself so
            // the surviving instance keeps its lookup and any load in progress.
            if( MainMenu.mainMenuInstance != null )
            {
                Destroy( this.gameObject );
                return;
            }
            mainMenuInstance = this;
            // The object must survive LoadSceneMode.Single loads, otherwise Update would never
            // finish the operation it started.
            DontDestroyOnLoad( this.gameObject );

            this.InitSceneNames();
        }

        private void OnDestroy()
        {
            // Only the registered instance clears the static field; a duplicate destroyed in Awake
            // leaves it untouched.
            if( object.ReferenceEquals( this, MainMenu.mainMenuInstance ) )
            {
                MainMenu.mainMenuInstance = null;
            }
        }

        private void Update()
        {
            if( this.sceneLoadOperation != null )
            {
                LoadingOverlay transition = LoadingOverlay.Instance;
                // Activation waits until the overlay's transition in has finished, so the screen
                // is covered before the scene swaps.
                if( transition.IsTransitioning == true )
                {
                    return;
                }

                Debug.LogFormat("Scene load progress: {0}%", (this.sceneLoadOperation.progress * 100f));

                // With allowSceneActivation false, Unity stops reporting progress at 0.9, so 0.9
                // means the scene is loaded and only waiting for activation.
                if( this.sceneLoadOperation.progress >= 0.9f && !transition.IsTransitioning )
                {
                    transition.TransitionOut();
                    
                    this.sceneLoadOperation.allowSceneActivation = true;
                    // Clearing the operation here re-opens ChangePage for the next request.
                    this.sceneLoadOperation = null;

                    this.currentMenuPage = this.changeMenuPage;
                    this.changeMenuPage = MenuPage.None;
                }
            }
        }

        public void ChangePage( string newPageName )
        {
            MenuPage newPage = MenuPage.Home;
            try
            {
                // Parsing ignores case, so "gameduck" selects GameDuck; an unknown name throws,
                // and the exception is only logged, leaving the current page unchanged.
                newPage = (MenuPage)Enum.Parse(typeof(MenuPage), newPageName, true);
                this.ChangePage(newPage);
            }
            catch(System.Exception e)
            {
                Debug.LogException(e);
            }
        }

        public void ChangePage( MenuPage newPage )
        {
            // Requests made during a load are dropped, not queued.
            if( this.sceneLoadOperation != null )
            {
                Debug.LogWarningFormat("Scene loading already in progress.");
                return;
            }

            // The sound plays before the lookup, so it is heard even when the page has no scene.
            if( this.changePageAudio != null && this.changePageAudioClip != null )
            {
                this.changePageAudio.PlayOneShot(this.changePageAudioClip);
            }

            string sceneName = string.Empty;
            if( this.sceneNameLookup.TryGetValue(newPage, out sceneName) )
            {
                LoadingOverlay       overlay          = LoadingOverlay.Instance;
                // The overlay starts covering the screen at the same time the load begins; Update
                // finishes the switch.
                overlay.TransitionIn();

                Debug.LogFormat("Change page to: {0}", newPage);
                this.changeMenuPage     = newPage;
                this.sceneLoadOperation = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(sceneName, UnityEngine.SceneManagement.LoadSceneMode.Single);
                this.sceneLoadOperation.priority = ThreadPriority.Low;
                // Holding activation lets Update decide when the new scene replaces the current
                // one.
                this.sceneLoadOperation.allowSceneActivation = false;
            }
            else
            {
                Debug.LogErrorFormat("No scene name for menu: {0}", newPage);
            }
        }

    }
}
