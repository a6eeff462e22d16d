/*
 * End-to-end tests of the main menu content flow: opening menu pages, clicking books, starting
 * video, minigame and word review pages, and downloading, playing, restarting and stopping
 * interactive content. The constructor registers the scenes and builds the menu for every test,
 * and the helpers change pages or click books and then poll with EngineHost.RunUntil under a frame
 * limit. Asserts read menu state, the active scene, static fields left by the loaders, private
 * fields read through reflection, and the captured Log. The last test drives the same manager
 * through script nodes run by a ScriptExecutor, wiring small ScriptAction subclasses to its output
 * ports.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CalmScript;
using Example;
using ObteNex;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class ContentFlowTests : EngineTest
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test starts from a freshly built
        /// main menu after two settling frames.
        /// </summary>
        public ContentFlowTests()
        {
            Scenes.RegisterAll();
            Scenes.BuildMainMenu();
            EngineHost.Frames(2);
        }

        private static void OpenPage(MainMenu.MenuPage page)
        {
            MainMenu.Instance.ChangePage(page);
            // Both conditions are required so the next click lands after the loading overlay has
            // finished, not merely after the page value changed. The RunUntil result is asserted,
            // so a page that never settles within 600 frames fails the test.
            Assert.True(EngineHost.RunUntil(() => MainMenu.Instance.CurrentMenuPage == page && !LoadingOverlay.Instance.IsTransitioning, 600));
        }

        private static void ClickBookAndWaitForPage(string book, MainMenu.MenuPage page)
        {
            Assert.True(EventSystem.Click(book));
            // Unlike OpenPage, this waits only for the page value, not for the overlay transition.
            Assert.True(EngineHost.RunUntil(() => MainMenu.Instance.CurrentMenuPage == page, 600));
        }

        /// <summary>
        /// Reads the private loadingScreen object of the current ContentPlayer through reflection,
        /// so it is only meaningful while a ContentPlayer exists.
        /// </summary>
        private static bool LoadingScreenShown { get { return ((GameObject)EngineHost.GetField(Object.FindObjectOfType<ContentPlayer>(), "loadingScreen")).activeSelf; } }

        /// <summary>Opens the ReadAlong page, clicks its book and waits until the content is playing.</summary>
        private void PlayOcean()
        {
            // Waiting for the scene and then for the loading screen to hide separates "scene
            // loaded" from "content ready"; tests calling this can use the content's buttons
            // straight away.
            OpenPage(MainMenu.MenuPage.BookRead);
            Assert.True(EventSystem.Click("Book_Ocean"));
            Assert.True(EngineHost.RunUntil(() => SceneManager.GetActiveScene().name == "Ocean", 600));
            Assert.True(EngineHost.RunUntil(() => !LoadingScreenShown, 600));
        }

        [Fact]
        public void VideoBookSetsTheVideoAndOpensThePlayer()
        {
            OpenPage(MainMenu.MenuPage.VideoSing);
            ClickBookAndWaitForPage("Book_Sing2", MainMenu.MenuPage.VideoPlayer);
            // The click must leave the page to come back to and the full streaming-assets path of
            // the video in VideoLoader's static fields before the player page runs.
            Assert.Equal(MainMenu.MenuPage.VideoSing, VideoLoader.ReturnToPage);
            Assert.Equal(Path.Combine(Application.streamingAssetsPath, "sing_02.mp4"), VideoLoader.LoadVideoAtPath);
            // The video player scene becomes active only one frame after the page change.
            EngineHost.Frame();
            Assert.Equal("VideoPlayerScene", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void GameAndWordReviewBooksOpenTheirPages()
        {
            OpenPage(MainMenu.MenuPage.Minigames);
            ClickBookAndWaitForPage("Book_Duck", MainMenu.MenuPage.GameDuck);

            OpenPage(MainMenu.MenuPage.WordReview);
            Assert.True(EventSystem.Click("Book_Colors"));
            // Only the clicked review is instantiated: the Colors clone must appear within 120
            // frames, and the Animals clone must not exist.
            Assert.True(EngineHost.RunUntil(() => GameObject.Find("WordReview_Colors(Clone)") != null, 120));
            Assert.Null(GameObject.Find("WordReview_Animals(Clone)"));
            Assert.True(EngineHost.RunUntil(() => MainMenu.Instance.CurrentMenuPage == MainMenu.MenuPage.GameWordReviewMain, 600));
        }

        [Fact]
        public void BookThatNeverOpensIsClosedAfterTheTimeout()
        {
            OpenPage(MainMenu.MenuPage.VideoChant);
            GameObject book = GameObject.Find("Book_Chant1");
            // The scene's own animator is removed first, so the one built by
            // ContentScenes.BookAnimator is the only one on the book; the extra onClick listener
            // fires its openBook trigger.
            Object.DestroyImmediate(book.GetComponent<Animator>());
            Animator animator = ContentScenes.BookAnimator(book, 10f);
            book.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() => animator.SetTrigger("openBook"));

            Assert.True(EventSystem.Click("Book_Chant1"));
            // The book must still be Opening 3.9 s after the click and back in Closed by 4.1 s,
            // which pins the timeout between those two times.
            EngineHost.Frames(Mathf.CeilToInt(3.9f / EngineHost.FrameStep));
            Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("Opening"));
            EngineHost.Frames(Mathf.CeilToInt(0.2f / EngineHost.FrameStep));
            Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("Closed"));
            // Eight more seconds pass so that a late page change would show up; the page must stay
            // VideoChant, and no VideoPlayer page change may ever be logged.
            EngineHost.Frames(Mathf.CeilToInt(8f / EngineHost.FrameStep));
            Assert.Equal(MainMenu.MenuPage.VideoChant, MainMenu.Instance.CurrentMenuPage);
            Assert.DoesNotContain(Log, l => l.Contains("Change page to: VideoPlayer"));
        }

        [Fact]
        public void InteractiveContentDownloadsPlaysAndStopReturnsToThePageBefore()
        {
            OpenPage(MainMenu.MenuPage.BookRead);
            InteractiveContentManager manager = Object.FindObjectOfType<InteractiveContentManager>();
            Assert.True(EventSystem.Click("Book_Ocean"));
            List<float> progress = new List<float>();
            // Progress is sampled once per frame while waiting, and at least one sample must lie
            // strictly between 0 and 1, so intermediate download progress is reported and not only
            // the start and end values.
            Assert.True(EngineHost.RunUntil(() => { progress.Add(manager.LoadingProgress); return Object.FindObjectOfType<ContentPlayer>() != null; }, 600));
            Assert.Contains(progress, p => p > 0f && p < 1f);
            Assert.Contains("Log: completed download: file://" + Application.streamingAssetsPath + "/InteractiveContent/ocean_book_resources", Log);
            // The page that started the load is stored so that Stop can return to it.
            Assert.Equal(MainMenu.MenuPage.BookRead, ContentPlayer.PageBeforeLoad);

            Assert.True(EngineHost.RunUntil(() => SceneManager.GetActiveScene().name == "Ocean", 600));
            // Right after the scene switch the loading screen is still up and the menu object is
            // gone; ContentApplicationTalk must report finished only after the screen hides.
            Assert.True(LoadingScreenShown);
            Assert.Null(GameObject.Find("InteractiveContentMenu"));
            Assert.True(EngineHost.RunUntil(() => !LoadingScreenShown, 600));
            Assert.True(Object.FindObjectOfType<ContentApplicationTalk>().IsContentFinishedLoading);

            Assert.True(EventSystem.Click("Button_Stop"));
            Assert.True(EngineHost.RunUntil(() => GameObject.Find("Book_Ocean") != null, 600));
            Assert.Null(Object.FindObjectOfType<ContentPlayer>());
            Assert.Equal(MainMenu.MenuPage.BookRead, MainMenu.Instance.CurrentMenuPage);
            // Stopping destroys the player, returns to BookRead and resets the static content name
            // to an empty string.
            Assert.Equal(string.Empty, ContentPlayer.ContentName);
        }

        [Fact]
        public void RestartReloadsTheContentAndReportFinishedReturns()
        {
            PlayOcean();
            // Checks that the content application resolves a localization key while content is
            // playing.
            Assert.Equal("Record", LibraryContent.ContentApplication.GetLocalizatedText("BOOKS_RECORD"));
            GameObject firstContent = GameObject.Find("Content");
            Assert.True(EventSystem.Click("Button_Restart"));
            EngineHost.Frames(3);
            // Unity's overloaded == reports a destroyed object as null, which Assert.Null would
            // not see, so the first content must be gone three frames after Restart.
            Assert.True(firstContent == null);
            Assert.True(LoadingScreenShown);
            // The loading screen has to stay up for at least half a second after a restart before
            // it may hide again, and the reload stays in the Ocean scene.
            EngineHost.Frames(Mathf.CeilToInt(0.5f / EngineHost.FrameStep));
            Assert.True(LoadingScreenShown);
            Assert.True(EngineHost.RunUntil(() => !LoadingScreenShown, 600));
            Assert.Equal("Ocean", SceneManager.GetActiveScene().name);

            // Done, like Stop, goes back to the BookRead page.
            Assert.True(EventSystem.Click("Button_Done"));
            Assert.True(EngineHost.RunUntil(() => GameObject.Find("Book_Ocean") != null, 600));
            Assert.Equal(MainMenu.MenuPage.BookRead, MainMenu.Instance.CurrentMenuPage);
        }

        [Fact]
        public void UnknownContentAndAMissingBundleFailWithoutLoadingAScene()
        {
            OpenPage(MainMenu.MenuPage.BookRead);
            InteractiveContentMenu menu = Object.FindObjectOfType<InteractiveContentMenu>();
            InteractiveContentManager manager = Object.FindObjectOfType<InteractiveContentManager>();
            GameObject loading = (GameObject)EngineHost.GetField(menu, "loadingObject");
            // Replacing the menu's private content list through reflection makes the Ocean book
            // request a name that is not in the configuration.
            EngineHost.SetField(menu, "menuContent", new[] { "nosuchcontent" });
            Assert.True(EventSystem.Click("Book_Ocean"));
            Assert.True(EngineHost.RunUntil(() => manager.Failed, 120));
            // On failure the menu's loading object is hidden again and the error names the missing
            // content.
            Assert.False(loading.activeSelf);
            Assert.Contains("Error: can't load nosuchcontent, doesn't exist in configuration", Log);

            // With the ocean file deleted, a direct load must fail as well. The extra 120 frames
            // show that no download of ocean_book_resources is started afterwards, the manager
            // never becomes ready, and no player is created.
            File.Delete(Path.Combine(Application.streamingAssetsPath, "InteractiveContent", "ocean"));
            manager.LoadInteractiveContent("ocean");
            Assert.True(EngineHost.RunUntil(() => manager.Failed, 120));
            EngineHost.Frames(120);
            Assert.DoesNotContain(Log, l => l.Contains("ocean_book_resources"));
            Assert.False(manager.IsReady);
            Assert.Null(Object.FindObjectOfType<ContentPlayer>());
        }

        /// <summary>
        /// Script node that, each time it runs, copies the float loadingProgress output of its
        /// Source node and then marks itself done so the graph can go on. The cast throws if the
        /// output is not a boxed float.
        /// </summary>
        private sealed class ProgressRecorder : ScriptAction
        {
            /// <summary>
            /// Must be set before the node runs; it is read on every execution.
            /// </summary>
            public ScriptAction Source;
            public readonly List<float> Values = new List<float>();

            protected override void OnExecuted()
            {
                Values.Add((float)Source.GetOutput("loadingProgress"));
                SetAsDone();
            }
        }

        /// <summary>
        /// Script node that only records that it ran; tests reset Fired by hand when they reuse it.
        /// </summary>
        private sealed class Flag : ScriptAction
        {
            public bool Fired;

            protected override void OnExecuted()
            {
                Fired = true;
                SetAsDone();
            }
        }

        [Fact]
        public void ManagerNodesReportCountNamesProgressAndFailure()
        {
            OpenPage(MainMenu.MenuPage.BookRead);
            InteractiveContentManager manager = Object.FindObjectOfType<InteractiveContentManager>();
            GameObject host = new GameObject("Graph");
            // Keeps the executor's host alive across the Forest scene load that the last load in
            // this test triggers.
            Object.DontDestroyOnLoad(host);
            ScriptExecutor executor = host.AddComponent<ScriptExecutor>();

            InteractiveContentManagerGetContentCount count = new InteractiveContentManagerGetContentCount();
            count.SetInput("interactiveContentManager", manager);
            executor.Execute(count);
            Assert.Equal(2, (int)count.GetOutput("contentCount"));
            InteractiveContentManagerCallGetContentNames names = new InteractiveContentManagerCallGetContentNames();
            names.SetInput("interactiveContentManager", manager);
            executor.Execute(names);
            // The names come back in configuration order, and their number matches the count node.
            Assert.Equal(new[] { "ocean", "forest" }, (string[])names.GetOutput("result"));

            Flag failed = new Flag();
            InteractiveContentManagerCallLoadInteractiveContent load = new InteractiveContentManagerCallLoadInteractiveContent();
            load.Connect("onFailed", failed);
            load.SetInput("interactiveContentManager", manager);
            load.SetInput("contentName", "nosuchcontent");
            bool done = false;
            // The completion callback is how the test knows the load node has finished, whether it
            // failed or succeeded.
            executor.Execute(load, () => done = true);
            Assert.True(EngineHost.RunUntil(() => done, 60));
            Assert.True(failed.Fired);

            load = new InteractiveContentManagerCallLoadInteractiveContent();
            // The same Flag is reused, so it is reset and connected to the fresh load node before
            // that node runs.
            failed.Fired = false;
            load.Connect("onFailed", failed);
            done = false;
            executor.Execute(load, () => done = true);
            // This load is given no inputs at all and must report onFailed within five frames,
            // without waiting for any download.
            Assert.True(EngineHost.RunUntil(() => done, 5));
            Assert.True(failed.Fired);

            load = new InteractiveContentManagerCallLoadInteractiveContent();
            ProgressRecorder recorder = new ProgressRecorder { Source = load };
            failed.Fired = false;
            load.Connect("onLoadingProgressUpdate", recorder);
            load.Connect("onFailed", failed);
            load.SetInput("interactiveContentManager", manager);
            load.SetInput("contentName", "forest");
            done = false;
            executor.Execute(load, () => done = true);
            // A valid load must finish without onFailed, report progress between 0 and 1 through
            // onLoadingProgressUpdate, and then switch to the Forest scene.
            Assert.True(EngineHost.RunUntil(() => done, 600));
            Assert.False(failed.Fired);
            Assert.Contains(recorder.Values, p => p > 0f && p < 1f);
            Assert.True(EngineHost.RunUntil(() => SceneManager.GetActiveScene().name == "Forest", 600));
        }
    }
}
