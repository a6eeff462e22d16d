using ObteNex;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// The unlock sources and the exit menu as the first scene holds them: Licensing with its
    /// backend, the Learn&amp;Play subscription with its backend, the pen unlock, the licence-key
    /// popup (its input field and submit button), and the exit menu with its two dialogs. The server URLs are the serialized fields the host points at the stand-ins.
    /// </summary>
    public static class UnlockScenes
    {
        /// <summary>LicensingBackend.licensingEndpoint (the licence-server stand-in's URL).</summary>
        public static string LicensingEndpoint = string.Empty;

        /// <summary>LearnAndPlayBackend.learnAndPlayServerEndpoint (the Learn&amp;Play stand-in's URL).</summary>
        public static string LearnAndPlayEndpoint = string.Empty;

        /// <summary>LearnAndPlaySubscription.testAccountID: empty takes the account from the launcher message.</summary>
        public static string LearnAndPlayAccountId = string.Empty;

        /// <summary>Adds the unlock sources and the exit menu to the first scene.</summary>
        public static void BuildMainMenu()
        {
            Scenes.Spawn<Licensing>("Licensing", licensing =>
            {
                LicensingBackend backend = licensing.gameObject.AddComponent<LicensingBackend>();
                EngineHost.SetField(backend, "licensingEndpoint", LicensingEndpoint);
                EngineHost.SetField(licensing, "licensingBackend", backend);
            });

            Scenes.Spawn<LearnAndPlaySubscription>("LearnAndPlaySubscription", subscription =>
            {
                LearnAndPlayBackend backend = subscription.gameObject.AddComponent<LearnAndPlayBackend>();
                EngineHost.SetField(backend, "learnAndPlayServerEndpoint", LearnAndPlayEndpoint);
                EngineHost.SetField(subscription, "backend", backend);
                EngineHost.SetField(subscription, "testAccountID", LearnAndPlayAccountId);
            });

            Scenes.Spawn<PenConnectUnlock>("PenConnectUnlock");

            Scenes.Spawn<SecretCodePopup>("SecretCodePopup", popup =>
            {
                GameObject input = new GameObject("SecretCodeInput");
                input.transform.SetParent(popup.transform, false);
                EngineHost.SetField(popup, "secretCodeInput", input.AddComponent<InputField>());
                GameObject submit = new GameObject("Button_SecretCodeSubmit");
                submit.transform.SetParent(popup.transform, false);
                submit.AddComponent<Button>().onClick.AddPersistentListener(popup, "OnSubmitButton");
            });

            Scenes.Spawn<ExitMenu>("ExitMenu", exitMenu =>
            {
                GameObject exitDialog = Dialog(exitMenu, "ExitDialog", "Button_ExitQuit", "ExitApplication", "Button_ExitCancel");
                GameObject launcherDialog = Dialog(exitMenu, "LauncherDialog", "Button_LauncherOpen", "RunLauncherApplication", "Button_LauncherCancel");
                GameObject home = new GameObject("Button_Home");
                home.transform.SetParent(exitMenu.transform, false);
                EngineHost.SetField(exitMenu, "exitDialog", exitDialog);
                EngineHost.SetField(exitMenu, "launcherDialog", launcherDialog);
                EngineHost.SetField(exitMenu, "homeButton", home.AddComponent<Button>());
                EngineHost.SetField(exitMenu, "defaultExitSelectable", exitDialog.transform.GetChild(1).GetComponent<Button>());
                EngineHost.SetField(exitMenu, "defaultLauncherSelectable", launcherDialog.transform.GetChild(1).GetComponent<Button>());
            });
        }

        /// <summary>The page whose books are locked until an unlock source opens them.</summary>
        public const string LockedMenuScene = "Scenes/StorybooksMenu";

        /// <summary>
        /// Adds to the locked page (called by the page's builder, after its content menu) an
        /// UnlockableMenu over the page's books; each book's lock icon is a button showing the store.
        /// </summary>
        public static void BuildUnlockableMenu(Scene scene)
        {
            if (scene.path != LockedMenuScene) { return; }
            MenuItemBook[] books = Object.FindObjectsOfType<MenuItemBook>();
            foreach (MenuItemBook book in books)
            {
                book.LockObject.AddComponent<Button>().onClick.AddPersistentListener(book, "OnLockClicked");
            }
            Scenes.Spawn<UnlockableMenu>("UnlockableMenu", menu =>
            {
                EngineHost.SetField(menu, "allProductsId", Scenes.PurchasingProducts[0]);
                EngineHost.SetField(menu, "productId", "storybooks");
                EngineHost.SetField(menu, "unlockableItems", books);
            });
        }

        /// <summary>Host input: types the licence key into the popup's field and clicks its submit button.</summary>
        public static void EnterLicenceKey(string key)
        {
            GameObject input = GameObject.Find("SecretCodeInput");
            if (input == null)
            {
                System.Console.WriteLine("The licence popup is on the Home page.");
                return;
            }
            input.GetComponent<InputField>().text = key;
            EventSystem.Click("Button_SecretCodeSubmit");
        }

        /// <summary>An inactive dialog under the exit menu: a confirm button calling the method and a cancel button closing it.</summary>
        private static GameObject Dialog(ExitMenu exitMenu, string name, string confirmName, string confirmMethod, string cancelName)
        {
            GameObject dialog = new GameObject(name);
            dialog.SetActive(false);
            dialog.transform.SetParent(exitMenu.transform, false);
            foreach (string buttonName in new[] { confirmName, cancelName })
            {
                GameObject go = new GameObject(buttonName);
                go.transform.SetParent(dialog.transform, false);
                go.AddComponent<Button>().onClick.AddPersistentListener(exitMenu, buttonName == confirmName ? confirmMethod : "CloseDialog");
            }
            return dialog;
        }
    }
}
