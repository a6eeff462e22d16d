using System.Collections.Generic;
using System.IO;
using System.Text;
using ObteNex;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// The content pages as their scene files would build them: the content menus with their books
    /// (a Button and an Animator whose "MenuItemBookOpen" state tells the menu), the interactive
    /// content manager with its configuration, the "ContentPlayer" scene, the content scenes the
    /// bundles name, and the stand-in bundle files in StreamingAssets.
    /// </summary>
    public static class ContentScenes
    {
        /// <summary>Interactive content of the example: content name, its scene (the bundle's scene path names it).</summary>
        public static readonly string[][] InteractiveContent = { new[] { "ocean", "Ocean" }, new[] { "forest", "Forest" } };

        /// <summary>Folder under StreamingAssets holding the bundle files.</summary>
        public const string BundleFolder = "InteractiveContent";

        private static GameObject prefabs;

        /// <summary>Registers the content player, content and word review scenes, and writes the bundle files.</summary>
        public static void RegisterAll()
        {
            EngineHost.RegisterScene("ContentPlayer", scene => BuildContentPlayer());
            foreach (string[] content in InteractiveContent)
            {
                EngineHost.RegisterScene(content[1], scene => BuildContent());
            }
            EngineHost.RegisterScene("VocabularyReview/Scenes/scene_vocabularyMainMenu", scene =>
            {
                Scenes.Spawn<GoToMainMenu>("GoToMainMenu");
                BuildMenu<WordReviewMenu>("WordReviewMenu", MainMenu.MenuPage.WordReview, MainMenu.MenuPage.GameWordReviewMain, new[] { "Animals", "Colors" },
                    (menu, books) => EngineHost.SetField(menu, "wordReviewPrefabs", new[] { Prefab("WordReview_Animals"), Prefab("WordReview_Colors") }));
            });
            EngineHost.RegisterScene("VocabularyReview/Scenes/scene_vocabularyMain", scene => Scenes.Spawn<GoToMainMenu>("GoToMainMenu"));
            WriteBundles();
        }

        /// <summary>Adds the content menu of a menu page scene (called by the page's builder).</summary>
        public static void BuildContentMenu(Scene scene)
        {
            switch (scene.path)
            {
                case "Scenes/ChantMenu": BuildVideoMenu(MainMenu.MenuPage.VideoChant, "Chant"); break;
                case "Scenes/SingMenu": BuildVideoMenu(MainMenu.MenuPage.VideoSing, "Sing"); break;
                case "Scenes/DanceMenu": BuildVideoMenu(MainMenu.MenuPage.VideoDance, "Dance"); break;
                case "Scenes/MiniGamesMenu":
                    BuildMenu<GameMenu>("GameMenu", MainMenu.MenuPage.Minigames, MainMenu.MenuPage.VideoPlayer, new[] { "Snowman", "Duck" },
                        (menu, books) => EngineHost.SetField(menu, "gamePages", new[] { MainMenu.MenuPage.GameSnowman, MainMenu.MenuPage.GameDuck }));
                    break;
                case "Scenes/ReadAlongMenu": BuildInteractiveMenu(MainMenu.MenuPage.BookRead, InteractiveContent[0][0]); break;
                case "Scenes/StorybooksMenu": BuildInteractiveMenu(MainMenu.MenuPage.BookStory, InteractiveContent[1][0]); break;
            }
        }

        private static void BuildVideoMenu(MainMenu.MenuPage page, string name)
        {
            string[] books = { name + "1", name + "2" };
            BuildMenu<VideoMenu>("VideoMenu", page, MainMenu.MenuPage.VideoPlayer, books,
                (menu, items) => EngineHost.SetField(menu, "menuVideos", new[] { name.ToLowerInvariant() + "_01.mp4", name.ToLowerInvariant() + "_02.mp4" }));
        }

        private static void BuildInteractiveMenu(MainMenu.MenuPage page, string content)
        {
            AssetBundleConfiguration configuration = Configuration();
            InteractiveContentManager manager = Scenes.Spawn<InteractiveContentManager>("InteractiveContentManager", m =>
            {
                EngineHost.SetField(m, "configuration", configuration);
                EngineHost.SetField(m, "eventSystemPrefab", Prefab("EventSystem", typeof(EventSystem)));
            });
            GameObject loading = new GameObject("Loading");
            loading.SetActive(false);
            string bookName = char.ToUpperInvariant(content[0]) + content.Substring(1);
            BuildMenu<InteractiveContentMenu>("InteractiveContentMenu", page, page, new[] { bookName }, (menu, books) =>
            {
                EngineHost.SetField(menu, "contentManager", manager);
                EngineHost.SetField(menu, "loadingObject", loading);
                EngineHost.SetField(menu, "menuContent", new[] { content });
            });
        }

        /// <summary>
        /// A content menu with its books, named "Book_" + each name. A book's Button tells the book
        /// and sets the Animator's "openBook" trigger; the book takes half a second to open, and its
        /// "MenuItemBookOpen" state tells the menu; "closeBook" closes it from any state.
        /// </summary>
        public static T BuildMenu<T>(string name, MainMenu.MenuPage page, MainMenu.MenuPage playerPage, string[] bookNames, System.Action<T, MenuItemBook[]> setFields) where T : ContentMenu
        {
            GameObject root = new GameObject(name);
            root.SetActive(false);
            T menu = root.AddComponent<T>();
            MenuItemBook[] books = new MenuItemBook[bookNames.Length];
            for (int i = 0; i < books.Length; i++)
            {
                GameObject go = new GameObject("Book_" + bookNames[i]);
                go.transform.SetParent(root.transform, false);
                GameObject lockObject = new GameObject("Lock_" + bookNames[i]);
                lockObject.transform.SetParent(go.transform, false);
                lockObject.SetActive(false);
                MenuItemBook book = books[i] = go.AddComponent<MenuItemBook>();
                Button button = go.AddComponent<Button>();
                Animator animator = BookAnimator(go, 0.5f);
                button.onClick.AddPersistentListener(book, "OnBookClicked");
                button.onClick.AddPersistentListener(animator, "SetTrigger", "openBook");
                EngineHost.SetField(book, "videoMenu", menu);
                EngineHost.SetField(book, "bookIndex", i);
                EngineHost.SetField(book, "button", button);
                EngineHost.SetField(book, "lockObject", lockObject);
            }
            EngineHost.SetField(menu, "contentMenuPage", page);
            EngineHost.SetField(menu, "contentPlayerPage", playerPage);
            EngineHost.SetField(menu, "menuItems", books);
            setFields?.Invoke(menu, books);
            root.SetActive(true);
            return menu;
        }

        /// <summary>The interactive content configuration: each content's bundle files in StreamingAssets.</summary>
        public static AssetBundleConfiguration Configuration()
        {
            AssetBundleConfiguration configuration = ScriptableObject.CreateInstance<AssetBundleConfiguration>();
            List<AssetBundleConfiguration.InteractiveContentInfo> infos = new List<AssetBundleConfiguration.InteractiveContentInfo>();
            foreach (string[] content in InteractiveContent)
            {
                infos.Add(new AssetBundleConfiguration.InteractiveContentInfo
                {
                    assetBundle = content[0],
                    scenes = new[] { ScenePath(content[1]) },
                    files = new[]
                    {
                        new AssetBundleConfiguration.InteractiveContentFile { path = BundleFolder + "/" + content[0] },
                        new AssetBundleConfiguration.InteractiveContentFile { path = BundleFolder + "/" + content[0] + "_book_resources" }
                    },
                    includeInBuild = true
                });
            }
            configuration.interactiveContent = infos.ToArray();
            return configuration;
        }

        /// <summary>Writes each content's stand-in bundles: one with its scene, one with a book page's bytes.</summary>
        public static void WriteBundles()
        {
            string folder = Path.Combine(Application.streamingAssetsPath, BundleFolder);
            foreach (string[] content in InteractiveContent)
            {
                AssetBundle.WriteStandInFile(Path.Combine(folder, content[0]), new[] { ScenePath(content[1]) });
                Dictionary<string, byte[]> assets = new Dictionary<string, byte[]>
                {
                    { "Assets/Books/" + content[1] + "/page01.bytes", Encoding.UTF8.GetBytes(new string('#', 40000)) }
                };
                AssetBundle.WriteStandInFile(Path.Combine(folder, content[0] + "_book_resources"), new string[0], assets);
            }
        }

        private static string ScenePath(string sceneName) { return "Assets/InteractiveContent/" + sceneName + "/" + sceneName + ".unity"; }

        /// <summary>Builds the "ContentPlayer" scene: the player with its loading screen, progress bar and Stop/Restart sidebar, and the content application.</summary>
        public static void BuildContentPlayer()
        {
            GameObject overlay = new GameObject("ContentOverlay");
            Scenes.Spawn<ContentApplicationTalk>("ContentApplication", talk => EngineHost.SetField(talk, "overlayObjects", new[] { overlay }));

            GameObject loadingScreen = new GameObject("LoadingScreen");
            GameObject sidebar = new GameObject("Sidebar");
            DownloadProgressBar progressBar = Scenes.Spawn<DownloadProgressBar>("ProgressBar", bar =>
            {
                bar.transform.SetParent(loadingScreen.transform, false);
                EngineHost.SetField(bar, "ProgressBar", Child<Image>(bar.transform, "ProgressBarFill"));
                EngineHost.SetField(bar, "NameText", Child<Text>(bar.transform, "ProgressName"));
                EngineHost.SetField(bar, "PercentageText", Child<Text>(bar.transform, "ProgressPercentage"));
            });
            Scenes.Spawn<ContentPlayer>("ContentPlayer", player =>
            {
                EngineHost.SetField(player, "loadingScreen", loadingScreen);
                EngineHost.SetField(player, "sidebar", sidebar);
                EngineHost.SetField(player, "sceneLoadingProgress", progressBar);
                Child<Button>(sidebar.transform, "Button_Stop").onClick.AddPersistentListener(player, "StopPlaybackButton");
                Child<Button>(sidebar.transform, "Button_Restart").onClick.AddPersistentListener(player, "RestartPlaybackButton");
            });
        }

        /// <summary>Builds a content scene: the content a bundle carries, with its Button_Done.</summary>
        public static void BuildContent()
        {
            SampleContent content = Scenes.Spawn<SampleContent>("Content");
            Child<Button>(content.transform, "Button_Done").onClick.AddPersistentListener(content, "Finish");
        }

        private static T Child<T>(Transform parent, string name) where T : Component
        {
            GameObject go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent, false);
            return go.AddComponent<T>();
        }

        /// <summary>
        /// A prefab: an active object under an inactive, DontDestroyOnLoad holder, so it never wakes
        /// itself while each Instantiate gives a live copy.
        /// </summary>
        public static GameObject Prefab(string name, params System.Type[] components)
        {
            if (prefabs == null)
            {
                prefabs = new GameObject("Prefabs");
                prefabs.SetActive(false);
                Object.DontDestroyOnLoad(prefabs);
            }
            GameObject prefab = new GameObject(name);
            prefab.transform.SetParent(prefabs.transform, false);
            foreach (System.Type type in components) { prefab.AddComponent(type); }
            return prefab;
        }

        /// <summary>A book's animator as its controller sets it up: it opens on "openBook" and reaches MenuItemBookOpen after openingSeconds.</summary>
        public static Animator BookAnimator(GameObject book, float openingSeconds)
        {
            Animator animator = book.AddComponent<Animator>();
            animator.AddState("Closed");
            animator.AddState("Opening", openingSeconds);
            animator.AddState("MenuItemBookOpen", 0f, ScriptableObject.CreateInstance<MenuItemBookOpen>());
            animator.AddTransition("Closed", "Opening", "openBook");
            animator.AddTransition("Opening", "MenuItemBookOpen");
            animator.AddTransition(null, "Closed", "closeBook");
            return animator;
        }
    }
}
