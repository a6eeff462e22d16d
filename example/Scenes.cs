/*
 * Builds scenes in code by spawning the program's components with their fields set, and registers
 * a builder under each scene path with EngineHost. Every menu page's builder adds GoToMainMenu,
 * then the content menu, then the unlockable menu. That order matters, because the unlockable menu
 * collects the MenuItemBook objects the content menu has just created. Components come from Spawn,
 * which keeps the object inactive until its fields are set.
 */
using System;
using CalmScript;
using ObteNex;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// The scenes as their scene files would build them: the program's own components with their
    /// serialized fields set. Scenes are not written; these builders stand where Unity loads them.
    /// </summary>
    public static class Scenes
    {
        /// <summary>
        /// Program also passes this path to EngineHost.Reset, so the reset and the builder
        /// registered for it refer to the same scene.
        /// </summary>
        public const string MainMenuScene = "Scenes/MainMenu";

        /// <summary>The main menu's page buttons: object name and the page its click opens.</summary>
        public static readonly string[] PageButtons = { "VideoChant", "VideoSing", "VideoDance", "BookRead", "BookStory", "Minigames", "WordReview" };

        /// <summary>The in-app products the Purchasing object configures (non-consumable).</summary>
        public static readonly string[] PurchasingProducts = { "unlock_all_books" };

        /// <summary>Registers every scene builder with the host.</summary>
        public static void RegisterAll()
        {
            EngineHost.RegisterScene(MainMenuScene, scene => BuildMainMenu());
            foreach (string page in new[] { "Scenes/ChantMenu", "Scenes/SingMenu", "Scenes/DanceMenu", "Scenes/ReadAlongMenu", "Scenes/StorybooksMenu", "Scenes/MiniGamesMenu" })
            {
                // The lambda captures the loop variable only through the scene it receives, and
                // the page path picks what ContentScenes and UnlockScenes add.
                EngineHost.RegisterScene(page, scene => { Spawn<GoToMainMenu>("GoToMainMenu"); ContentScenes.BuildContentMenu(scene); UnlockScenes.BuildUnlockableMenu(scene); });
            }
            EngineHost.RegisterScene("Scenes/VideoPlayerScene", scene => Spawn<GoToVideoMenu>("GoToVideoMenu"));
            // This also writes the bundle files into StreamingAssets, so registration needs the
            // streaming assets path to be usable.
            ContentScenes.RegisterAll();
        }

        /// <summary>Builds the first scene, Scenes/MainMenu.</summary>
        public static void BuildMainMenu()
        {
            Spawn<EventSystem>("EventSystem");
            Spawn<GamePerformance.GamePerformanceInit>("GamePerformanceInit", init => EngineHost.SetField(init, "projectID", "example-project"));

            PurchasingData purchasingData = ScriptableObject.CreateInstance<PurchasingData>();
            // The single product's ID matches the entry passed to configureNonConsumableProducts
            // below.
            EngineHost.SetField(purchasingData, "products", new[] { new PurchasingData.ProductData { productID = PurchasingProducts[0], disclaimer = "Unlocks every book.", productContent = new ProductContent[0] } });
            Spawn<Purchasing>("Purchasing", purchasing =>
            {
                EngineHost.SetField(purchasing, "configureNonConsumableProducts", PurchasingProducts);
                EngineHost.SetField(purchasing, "purchasingData", purchasingData);
                GameObject ui = new GameObject("PurchasingUI");
                ui.transform.SetParent(purchasing.transform, false);
                ui.AddComponent<ScriptActorLink>();
            });

            // 4410 samples at 44100 Hz in one channel make a clip of 0.1 seconds.
            AudioClip pageClip = AudioClip.Create("change_page", 4410, 1, 44100, false);
            Spawn<MainMenu>("MainMenu", menu =>
            {
                menu.gameObject.AddComponent<BackendAPI.BackendCallbacksInvoker>();
                menu.gameObject.AddComponent<PreventDisplaySleep>();
                EngineHost.SetField(menu.gameObject.AddComponent<OidMenuController>(), "mainMenu", menu);
                AudioSource source = menu.gameObject.AddComponent<AudioSource>();
                EngineHost.SetField(menu, "changePageAudio", source);
                EngineHost.SetField(menu, "changePageAudioClip", pageClip);
            });

            GameObject overlayImage = new GameObject("LoadingOverlayImage", typeof(RectTransform));
            RawImage raw = overlayImage.AddComponent<RawImage>();
            // Alpha 0 makes the overlay start fully transparent.
            raw.color = new Color(0f, 0f, 0f, 0f);
            Spawn<LoadingOverlay>("LoadingOverlay", overlay =>
            {
                overlayImage.transform.SetParent(overlay.transform, false);
                EngineHost.SetField(overlay, "image", raw);
                EngineHost.SetField(overlay, "transitionSpeed", 2f);
            });

            foreach (string page in PageButtons)
            {
                // Each page button is named "Button_" plus the page, for example
                // "Button_VideoChant", and its click calls ChangePage("VideoChant"). The "click
                // NAME" input uses these names.
                Spawn<MainMenuPageButton>("Button_" + page, pageButton =>
                {
                    Button button = pageButton.gameObject.AddComponent<Button>();
                    button.onClick.AddPersistentListener(pageButton, "ChangePage", page);
                });
            }

            // This runs last, after the menu and the purchasing objects exist, and it reads the
            // endpoint fields Program set before building.
            UnlockScenes.BuildMainMenu();
        }

        /// <summary>Makes an inactive object, sets its fields, then activates it as a loaded scene does.</summary>
        public static T Spawn<T>(string name, Action<T> setFields = null) where T : Component
        {
            GameObject go = new GameObject(name);
            // The object stays inactive while fields are set, so the component's Awake and
            // OnEnable run only on activation, after the fields are filled.
            go.SetActive(false);
            T component = go.AddComponent<T>();
            setFields?.Invoke(component);
            go.SetActive(true);
            return component;
        }
    }
}
