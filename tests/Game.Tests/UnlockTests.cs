/*
 * Drives the example's main menu through EngineHost to check how items unlock: a licence key
 * checked by format and then by the LicenceServer, a subscription read from the LearnAndPlayServer
 * while the menu starts, a pen connection and store purchases. It also checks pen scans that
 * change menu pages, and the exit and launcher dialogs. The constructor points the static unlock
 * endpoints at the two servers and disconnects the pen. Dispose clears the endpoints, resets the
 * plugin answer and stops both servers, so no state carries into the next test. Each test builds
 * the menu first and then waits a bounded number of frames with RunUntil.
 */
using System.Collections.Generic;
using System.Linq;
using CalmScript;
using Devices;
using Example;
using ObteNex;
using Server;
using Toys;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.EventSystems;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The unlock sources (licence key, Learn&amp;Play subscription) against their server stand-ins,
    /// and the exit menu, in the example's first scene.
    /// </summary>
    public class UnlockTests : EngineTest
    {
        /// <summary>
        /// Class name whose Android plugin answers the tests script through
        /// AndroidJavaObject.SetAnswer; Dispose puts its IsInstalled answer back to false.
        /// </summary>
        private const string UrlSchemePlugin = "com.galdevel.urlschemeplugin.UrlSchemePluginActivity";

        /// <summary>
        /// xUnit creates a new class instance for each test, so each test gets its own servers and
        /// Http.Requests starts empty.
        /// </summary>
        private readonly LicenceServer licenceServer = new LicenceServer();
        private readonly LearnAndPlayServer learnAndPlayServer = new LearnAndPlayServer();

        public UnlockTests()
        {
            // Set before any test calls BuildMainMenu, because the subscription requests start
            // from the menu build itself with no further call from the test.
            UnlockScenes.LicensingEndpoint = licenceServer.Endpoint;
            UnlockScenes.LearnAndPlayEndpoint = learnAndPlayServer.Endpoint;
            UnlockScenes.LearnAndPlayAccountId = "acc-1";
            // Every test starts with no pen connected; tests that need one call Pen.Connect
            // themselves.
            Pen.Disconnect();
        }

        private void BuildMainMenu()
        {
            Scenes.RegisterAll();
            Scenes.BuildMainMenu();
            // Runs two frames after the build before the test acts on the menu.
            EngineHost.Frames(2);
        }

        public override void Dispose()
        {
            base.Dispose();
            // These are static, so without this reset they would point at servers this test has
            // already disposed.
            UnlockScenes.LicensingEndpoint = UnlockScenes.LearnAndPlayEndpoint = UnlockScenes.LearnAndPlayAccountId = string.Empty;
            // The launcher test changes IsInstalled to report the launcher as present; this
            // restores the false answer for later tests.
            AndroidJavaObject.SetAnswer(UrlSchemePlugin, "IsInstalled", args => false);
            Pen.Disconnect();
            licenceServer.Dispose();
            learnAndPlayServer.Dispose();
        }

        /// <summary>An OID receiver subscribed after the menu's controller: it gets the scans the controller leaves.</summary>
        private sealed class LaterReceiver : IOIDEventReceiver
        {
            /// <summary>
            /// Records only the scans that no receiver ahead of this one consumed.
            /// </summary>
            public readonly List<uint> Oids = new List<uint>();
            public string ReceiverName { get { return "LaterReceiver"; } }
            /// <summary>
            /// Never consumes a scan, so it leaves every scan for any receiver after it.
            /// </summary>
            public void OnOIDScanned(OIDEventData oidData, out bool consumeEvent) { Oids.Add(oidData.oid); consumeEvent = false; }
            public void OnMappedOIDScan(uint mappedID, out bool consumeEvent) { consumeEvent = false; }
        }

        /// <summary>Popups sent on the channel "Information", as "event: text, type".</summary>
        private static List<string> InformationPopups()
        {
            List<string> popups = new List<string>();
            // Only events sent after this call are recorded, so tests call it after BuildMainMenu.
            // A HideProgress event with no arguments is recorded as "HideProgress: ".
            ScriptChannel.FindOrCreate("Information").EventReceived += (name, args) => popups.Add(name + ": " + string.Join(", ", args));
            return popups;
        }

        [Fact]
        public void LicenceKeyIsCheckedThenRefusedByTheServerAndNothingUnlocks()
        {
            BuildMainMenu();
            List<string> popups = InformationPopups();
            // The lowercase key and the empty key both fail the local format check. Each shows the
            // same warning, hence Distinct below, and neither reaches the server.
            UnlockScenes.EnterLicenceKey("ab1-cd2-ef3");
            UnlockScenes.EnterLicenceKey("");
            EngineHost.Frames(30);
            Assert.Equal(new[] { "InformationPopup: Please enter the license key in the correct format., warning" }, popups.Distinct());
            Assert.Empty(licenceServer.Http.Requests);

            popups.Clear();
            // The uppercase form passes the format check and goes to the server. The test waits up
            // to 600 frames for HideProgress, which follows the server's reply.
            UnlockScenes.EnterLicenceKey("AB1-CD2-EF3");
            Assert.True(EngineHost.RunUntil(() => popups.Contains("HideProgress: "), 600));
            Assert.Equal("DisplayProgress: Registering the license key...", popups[0]);
            Assert.Equal("InformationPopup: This license key is not valid., error", popups[1]);
            // Single holds because the two malformed keys sent no request.
            string body = licenceServer.Http.Requests.Single().BodyText;
            Assert.Contains("\"licenseKey\":\"AB1-CD2-EF3\"", body);
            Assert.Contains("\"deviceId\":\"" + SystemInfo.deviceUniqueIdentifier + "\"", body);
            Assert.Contains("\"msgType\":2601", body);

            popups.Clear();
            // Changes the server's refusal so that the second attempt shows the too-many-devices
            // message instead of the invalid-key one.
            licenceServer.Refusal = LicenceServer.TooManyDevices;
            UnlockScenes.EnterLicenceKey("AB1-CD2-EF3");
            Assert.True(EngineHost.RunUntil(() => popups.Contains("HideProgress: "), 600));
            Assert.Contains("InformationPopup: This license key is already used on too many devices., error", popups);
            // A refused key neither unlocks licensing nor stores device registration in
            // PlayerPrefs.
            Assert.False(Licensing.Instance.LicenseUnlocked);
            Assert.False(PlayerPrefs.HasKey("DeviceRegInfo"));

            ScriptExecutor executor = Spawn<ScriptExecutor>("Graph");
            LicensingGetUnlocked node = new LicensingGetUnlocked();
            PenConnectUnlockGetPenHasBeenConnected onFalse = new PenConnectUnlockGetPenHasBeenConnected();
            // With licensing still locked, the node takes its false branch and runs the pen node
            // connected to it.
            node.ConnectBranch(false, onFalse);
            executor.Execute(node);
            Assert.False(node.BranchTaken);
            Assert.True(onFalse.IsDone);
        }

        [Fact]
        public void SubscriptionLogsInReadsTheAccountAndStaysUnsubscribed()
        {
            BuildMainMenu();
            // The test makes no call after BuildMainMenu: the menu start sends both requests, and
            // the test waits for the log line of the expiry reply.
            Assert.True(EngineHost.RunUntil(() => Log.Any(l => l.StartsWith("Log: Retrieved subscription expire date")), 600));

            string[] bodies = learnAndPlayServer.Http.Requests.Select(r => r.BodyText).ToArray();
            // Two requests in this order: first message type 1203 carrying the account id set in
            // the constructor, then 1205.
            Assert.Equal(2, bodies.Length);
            Assert.Contains("\"msgType\":1203", bodies[0]);
            Assert.Contains("\"accId\":\"acc-1\"", bodies[0]);
            Assert.Contains("\"msgType\":1205", bodies[1]);
            // The default server reply leaves the account unsubscribed but still stores an expiry
            // date.
            Assert.False(LearnAndPlaySubscription.Instance.IsSubscribed);
            Assert.True(PlayerPrefs.HasKey("LearnAndPlayExpireDate"));
        }

        [Fact]
        public void SubscriptionRequestFailuresAreReported()
        {
            // Every POST gets an error code reply, so the failed login is logged with its code and
            // the expiry read is reported as failed.
            learnAndPlayServer.Http.Map("POST", "", r => Reply.Json("{\"msgType\":1206,\"errCode\":1202}"));
            BuildMainMenu();
            Assert.True(EngineHost.RunUntil(() => Log.Contains("Error: Couldn't retrieve subscription expire date."), 600));
            Assert.Contains("Error: Login Error: 1202", Log);

            Log.Clear();
            // Calls the expiry read directly on the backend, reached through its private field, to
            // try an HTTP 500 reply without rebuilding the menu.
            learnAndPlayServer.Http.Map("POST", "", r => Reply.Json("{}", 500));
            ((LearnAndPlayBackend)EngineHost.GetField(LearnAndPlaySubscription.Instance, "backend")).GetSubscriptionExpireDate("acc-1");
            Assert.True(EngineHost.RunUntil(() => Log.Contains("Error: Couldn't retrieve subscription expire date."), 600));
            Assert.Contains(Log, l => l.StartsWith("Error: Login Error: HTTP/1.1 500"));
            Assert.False(LearnAndPlaySubscription.Instance.IsSubscribed);
            // Neither failure stores an expiry date.
            Assert.False(PlayerPrefs.HasKey("LearnAndPlayExpireDate"));
        }

        [Fact]
        public void PenScanOfAMenuCodeOpensItsPageAndAScanDuringALoadIsConsumed()
        {
            BuildMainMenu();
            LaterReceiver later = new LaterReceiver();
            // Subscribed after BuildMainMenu, so the menu's controller is ahead of it and sees
            // each scan first.
            OIDScanEventManager.SubscribeReadEvents(later);
            Pen.Connect();
            // The controller consumes menu-code scans: Game05 opens GameBalloon, AppIcon returns
            // to Home, and later receives neither of them.
            Assert.True(Pen.ScanOid((uint)OidType.Game05));
            Assert.True(EngineHost.RunUntil(() => MainMenu.Instance.CurrentMenuPage == MainMenu.MenuPage.GameBalloon && !LoadingOverlay.Instance.IsTransitioning, 600));
            Pen.ScanOid((uint)OidType.AppIcon);
            Assert.True(EngineHost.RunUntil(() => MainMenu.Instance.CurrentMenuPage == MainMenu.MenuPage.Home && !LoadingOverlay.Instance.IsTransitioning, 600));
            Assert.Empty(later.Oids);

            // ChangePage starts a load. The Game01 scan during that load is logged as a page
            // change but refused with a warning. The 5000 scan is not consumed, so only it reaches
            // later.
            MainMenu.Instance.ChangePage(MainMenu.MenuPage.VideoChant);
            Pen.ScanOid((uint)OidType.Game01);
            Pen.ScanOid(5000);
            EngineHost.Frame();
            Assert.Contains("Log: Change page because of OID scan: Game01 GameSnowman", Log);
            Assert.Contains("Warning: Scene loading already in progress.", Log);
            Assert.Equal(new uint[] { 5000 }, later.Oids);
            Assert.True(EngineHost.RunUntil(() => MainMenu.Instance.CurrentMenuPage == MainMenu.MenuPage.VideoChant, 600));
            // After 200 more frames the page is still VideoChant, so the refused Game01 change is
            // not run afterwards.
            EngineHost.Frames(200);
            Assert.Equal(MainMenu.MenuPage.VideoChant, MainMenu.Instance.CurrentMenuPage);
            // Unsubscribes so this receiver gets no scans from later tests.
            OIDScanEventManager.UnsubscribeReadEvents(later);
        }

        [Fact]
        public void PenNodeReportsAConnectionByEventOrByPolling()
        {
            BuildMainMenu();
            ScriptExecutor executor = Spawn<ScriptExecutor>("Graph");
            PenConnectUnlockGetPenHasBeenConnected node = new PenConnectUnlockGetPenHasBeenConnected();
            executor.Execute(node);
            // With no pen the output is false; running the same node again after Pen.Connect gives
            // true.
            Assert.Equal(false, node.GetOutput("penHasBeenConnected"));
            Pen.Connect();
            executor.Execute(node);
            Assert.Equal(true, node.GetOutput("penHasBeenConnected"));

            // Connected before the unlock exists: the 2.5 s poll finds it.
            EngineHost.Reset(Scenes.MainMenuScene);
            BuildMainMenu();
            // Right after the build the flag is still false, and it turns true only within the
            // next 200 frames.
            Assert.False(PenConnectUnlock.Instance.PenHasBeenConnected);
            Assert.True(EngineHost.RunUntil(() => PenConnectUnlock.Instance.PenHasBeenConnected, 200));
        }

        /// <summary>Opens the page of locked books and returns its book.</summary>
        private static MenuItemBook OpenLockedPage()
        {
            MainMenu.Instance.ChangePage(MainMenu.MenuPage.BookStory);
            // Waits until both the page is current and an UnlockableMenu exists before looking up
            // the book.
            Assert.True(EngineHost.RunUntil(() => MainMenu.Instance.CurrentMenuPage == MainMenu.MenuPage.BookStory && Object.FindObjectOfType<UnlockableMenu>() != null, 600));
            return Object.FindObjectOfType<MenuItemBook>();
        }

        /// <summary>
        /// A book counts as open only when its button is clickable and its lock overlay is hidden;
        /// neither condition alone is enough.
        /// </summary>
        private static bool IsOpen(MenuItemBook book) { return book.Button.interactable && !book.LockObject.activeSelf; }

        [Fact]
        public void ItemsStayLockedUntilAPenConnectsAndALockClickShowsTheStore()
        {
            BuildMainMenu();
            // Waits 300 frames before opening the page, so the items are seen locked after the
            // menu has been running and not only right at its start.
            EngineHost.Frames(300);
            MenuItemBook book = OpenLockedPage();
            Assert.False(IsOpen(book));
            Assert.True(book.LockObject.activeSelf);

            List<string> store = new List<string>();
            // Records the names of events sent to the PurchasingUI actor; Single fails the test if
            // no actor or several actors have that name.
            Object.FindObjectsOfType<ScriptActorLink>().Single(a => a.ActorName == "PurchasingUI").EventReceived += (name, args) => store.Add(name);
            // Clicking a lock sends exactly one event, ProductListing_Show.
            Assert.True(EventSystem.Click("Lock_Forest"));
            Assert.Equal(new[] { "ProductListing_Show" }, store);

            // This purchase attempt does not open the book within 10 frames. The pen connection
            // afterwards opens it at once, with no frame run in between.
            Purchasing.Instance.PurchaseProduct(Scenes.PurchasingProducts[0]);
            EngineHost.Frames(10);
            Assert.False(IsOpen(book));

            Pen.Connect();
            Assert.True(IsOpen(book));
        }

        [Fact]
        public void IapSwitchedOffOrAPurchaseUnlocksTheItems()
        {
            BuildMainMenu();
            MenuItemBook book = OpenLockedPage();
            UnlockableMenu menu = Object.FindObjectOfType<UnlockableMenu>();
            // Sets the private field directly. RefreshUnlockedStatus must follow before the book
            // reflects the change.
            EngineHost.SetField(menu, "iapEnabled", false);
            menu.RefreshUnlockedStatus();
            Assert.True(IsOpen(book));

            EngineHost.SetField(menu, "iapEnabled", true);
            menu.RefreshUnlockedStatus();
            Assert.False(IsOpen(book));
            ((StandInStore)EngineHost.GetField(Purchasing.Instance, "storeController")).SellForTest(Scenes.PurchasingProducts[0]);
            // The store was first told to sell this product, so this purchase succeeds and opens
            // the book within 60 frames.
            Purchasing.Instance.PurchaseProduct(Scenes.PurchasingProducts[0]);
            Assert.True(EngineHost.RunUntil(() => IsOpen(book), 60));
        }

        [Fact]
        public void EscapeOpensTheExitDialogAndItsButtonsCloseOrQuit()
        {
            BuildMainMenu();
            // The key press takes effect on the next frame, which shows ExitDialog.
            Input.PressKey(KeyCode.Escape);
            EngineHost.Frame();
            Assert.True(GameObject.Find("ExitDialog").activeSelf);

            // GameObject.Find returns only active objects, so null here means Cancel closed the
            // dialog. Cancel also requests no quit.
            Assert.True(EventSystem.Click("Button_ExitCancel"));
            Assert.Null(GameObject.Find("ExitDialog"));
            Assert.False(Application.QuitRequested);

            // With the launcher not installed, Home opens the exit dialog again, and its quit
            // button requests the quit.
            Assert.True(EventSystem.Click("Button_Home"));
            Assert.True(EventSystem.Click("Button_ExitQuit"));
            Assert.True(Application.QuitRequested);
        }

        [Fact]
        public void WithTheLauncherInstalledHomeOpensTheLauncherDialogThatCallsTheLauncher()
        {
            // IsInstalled answers true only for the launcher package, so Home shows the launcher
            // dialog instead of the exit dialog.
            AndroidJavaObject.SetAnswer(UrlSchemePlugin, "IsInstalled", args => "com.galdevel.learnandplay.launcher".Equals(args[0]));
            object[] opened = null;
            // Captures the arguments that OpenLauncher receives, for the check below.
            AndroidJavaObject.SetAnswer(UrlSchemePlugin, "OpenLauncher", args => { opened = args; return true; });
            BuildMainMenu();

            Assert.True(EventSystem.Click("Button_Home"));
            Assert.Null(GameObject.Find("ExitDialog"));
            Assert.True(EventSystem.Click("Button_LauncherOpen"));

            // OpenLauncher receives the package and a second argument. Afterwards the dialog is
            // gone and no quit has been requested.
            Assert.Equal(new object[] { "com.galdevel.learnandplay.launcher", "Talk?" }, opened);
            Assert.Null(GameObject.Find("LauncherDialog"));
            Assert.False(Application.QuitRequested);
            // Dispose resets only IsInstalled, so OpenLauncher is set back to false here.
            AndroidJavaObject.SetAnswer(UrlSchemePlugin, "OpenLauncher", args => false);
        }
    }
}
