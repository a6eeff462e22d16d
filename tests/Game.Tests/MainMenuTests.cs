using System.Linq;
using Example;
using HardCore.Unity;
using ObteNex;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class MainMenuTests : EngineTest
    {
        public MainMenuTests()
        {
            Scenes.RegisterAll();
            Scenes.BuildMainMenu();
            EngineHost.Frames(2);
        }

        /// <summary>
        /// Reads the overlay's private image field by reflection so tests can check its alpha and
        /// whether it is active.
        /// </summary>
        private static RawImage OverlayImage { get { return (RawImage)EngineHost.GetField(LoadingOverlay.Instance, "image"); } }

        [Fact]
        public void PageButtonClickFadesLoadsAndActivatesThePage()
        {
            // After the click and one frame the overlay is fading, but page and active scene are
            // unchanged.
            Assert.True(EventSystem.Click("Button_BookStory"));
            EngineHost.Frame();
            Assert.True(LoadingOverlay.Instance.IsTransitioning);
            Assert.Equal(MainMenu.MenuPage.Home, MainMenu.Instance.CurrentMenuPage);
            Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);

            // The page switches only once the overlay is nearly opaque, and the new scene becomes
            // active a frame later.
            Assert.True(EngineHost.RunUntil(() => MainMenu.Instance.CurrentMenuPage == MainMenu.MenuPage.BookStory, 300));
            Assert.True(OverlayImage.color.a > 0.9f);
            EngineHost.Frame();
            Assert.Equal("Scenes/StorybooksMenu", SceneManager.GetActiveScene().path);
            Assert.True(EngineHost.RunUntil(() => !LoadingOverlay.Instance.IsTransitioning, 300));
            // Once the fade ends the overlay image is deactivated; the old menu's button is gone,
            // yet a single MainMenu remains.
            Assert.False(OverlayImage.gameObject.activeSelf);
            Assert.Null(GameObject.Find("Button_BookStory"));
            Assert.Single(Object.FindObjectsOfType<MainMenu>());
        }

        [Fact]
        public void ChangePageByNameIgnoresCaseAndDropsRequestsDuringALoad()
        {
            // Page names match regardless of case ("gamesnowman" gives GameSnowman); the second
            // request during that load is dropped with a warning.
            MainMenu.Instance.ChangePage("gamesnowman");
            MainMenu.Instance.ChangePage(MainMenu.MenuPage.GameDuck);
            Assert.Contains("Warning: Scene loading already in progress.", Log);
            Assert.True(EngineHost.RunUntil(() => SceneManager.GetActiveScene().name == "scene_01_makesnowman", 300));
            Assert.Equal(MainMenu.MenuPage.GameSnowman, MainMenu.Instance.CurrentMenuPage);

            Log.Clear();
            // An unknown name throws ArgumentException, which is logged, and the next request
            // still loads GameMemory.
            MainMenu.Instance.ChangePage("NoSuchPage");
            MainMenu.Instance.ChangePage(MainMenu.MenuPage.GameMemory);
            EngineHost.Frames(200);
            Assert.Contains(Log, l => l.StartsWith("Exception: ArgumentException"));
            Assert.Equal(MainMenu.MenuPage.GameMemory, MainMenu.Instance.CurrentMenuPage);
        }

        [Fact]
        public void PageWithoutASceneIsLoggedAndNothingChanges()
        {
            // None has no scene, so the request logs an error and starts no transition.
            MainMenu.Instance.ChangePage(MainMenu.MenuPage.None);
            EngineHost.Frames(10);
            Assert.Contains("Error: No scene name for menu: None", Log);
            Assert.False(LoadingOverlay.Instance.IsTransitioning);
            Assert.Equal(MainMenu.MenuPage.Home, MainMenu.Instance.CurrentMenuPage);
        }

        [Fact]
        public void EscapeGoesBackFromAMenuAndFromTheVideoPlayer()
        {
            VideoLoader.ReturnToPage = MainMenu.MenuPage.VideoDance;
            MainMenu.Instance.ChangePage(MainMenu.MenuPage.VideoPlayer);
            Assert.True(EngineHost.RunUntil(() => Object.FindObjectOfType<GoToVideoMenu>() != null, 300));
            EngineHost.Frames(2);
            // Escape in the video player returns to VideoLoader.ReturnToPage, VideoDance, whose
            // scene is DanceMenu.
            Input.PressKey(KeyCode.Escape);
            Assert.True(EngineHost.RunUntil(() => SceneManager.GetActiveScene().name == "DanceMenu", 300));

            EngineHost.Frames(2);
            // Escape from that menu goes back to Home.
            Input.PressKey(KeyCode.Escape);
            Assert.True(EngineHost.RunUntil(() => MainMenu.Instance.CurrentMenuPage == MainMenu.MenuPage.Home, 300));
        }
    }

    public class TriangulatorTests
    {
        /// <summary>
        /// Sums triangle areas as half the absolute cross product; a unit square split in two gives
        /// 0.5 + 0.5 = 1.
        /// </summary>
        private static float Area(Vector2[] p, int[] idx)
        {
            float sum = 0f;
            for (int i = 0; i < idx.Length; i += 3)
            {
                Vector2 a = p[idx[i]], b = p[idx[i + 1]], c = p[idx[i + 2]];
                sum += Mathf.Abs((b.x - a.x) * (c.y - a.y) - (c.x - a.x) * (b.y - a.y)) / 2f;
            }
            return sum;
        }

        [Fact]
        public void SquareAndLShapeAreCoveredByClockwiseTriangles()
        {
            Vector2[] square = { new Vector2(0, 0), new Vector2(1, 0), new Vector2(1, 1), new Vector2(0, 1) };
            int[] s = HardCoreTriangulator.Triangulate(square);
            // Four vertices give two triangles, six indices; the L's six vertices give four
            // triangles, twelve indices, with area 2 + 1 = 3.
            Assert.Equal(6, s.Length);
            Assert.Equal(1f, Area(square, s), 3);

            Vector2[] l = { new Vector2(0, 0), new Vector2(2, 0), new Vector2(2, 1), new Vector2(1, 1), new Vector2(1, 2), new Vector2(0, 2) };
            int[] t = HardCoreTriangulator.Triangulate(l);
            Assert.Equal(12, t.Length);
            Assert.Equal(3f, Area(l, t), 3);
            for (int i = 0; i < t.Length; i += 3)
            {
                Vector2 a = l[t[i]], b = l[t[i + 1]], c = l[t[i + 2]];
                // A negative cross product means the triangle winds clockwise.
                Assert.True((b.x - a.x) * (c.y - a.y) - (c.x - a.x) * (b.y - a.y) < 0f);
            }
            // Two points enclose no area, so no indices come back.
            Assert.Empty(HardCoreTriangulator.Triangulate(new[] { Vector2.zero, Vector2.one }));
        }
    }
}
