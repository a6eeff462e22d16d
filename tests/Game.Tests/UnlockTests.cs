using System.Linq;
using Example;
using ObteNex;
using Server;
using UnityEngine;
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
        private const string UrlSchemePlugin = "com.galdevel.urlschemeplugin.UrlSchemePluginActivity";

        private readonly LicenceServer licenceServer = new LicenceServer();
        private readonly LearnAndPlayServer learnAndPlayServer = new LearnAndPlayServer();

        public UnlockTests()
        {
            UnlockScenes.LicensingEndpoint = licenceServer.Endpoint;
            UnlockScenes.LearnAndPlayEndpoint = learnAndPlayServer.Endpoint;
            UnlockScenes.LearnAndPlayAccountId = "acc-1";
        }

        private void BuildMainMenu()
        {
            Scenes.RegisterAll();
            Scenes.BuildMainMenu();
            EngineHost.Frames(2);
        }

        public override void Dispose()
        {
            base.Dispose();
            UnlockScenes.LicensingEndpoint = UnlockScenes.LearnAndPlayEndpoint = UnlockScenes.LearnAndPlayAccountId = string.Empty;
            AndroidJavaObject.SetAnswer(UrlSchemePlugin, "IsInstalled", args => false);
            typeof(Application).GetProperty("QuitRequested").SetValue(null, false);
            licenceServer.Dispose();
            learnAndPlayServer.Dispose();
        }

        [Fact]
        public void LicenceServerRefusesAWellFormedKeyAndNothingUnlocks()
        {
            BuildMainMenu();
            string reason = null;
            Licensing.Instance.OnCompleted += (ok, message, value) => reason = ok ? "unlocked" : message;
            Licensing.Instance.RegisterLicenseKey("AB1-CD2-EF3");
            Assert.True(EngineHost.RunUntil(() => reason != null, 600));

            Assert.Equal("INVALID_LICENSE", reason);
            Assert.Contains("\"licenseKey\":\"AB1-CD2-EF3\"", licenceServer.Http.Requests.Single().BodyText);
            Assert.Contains("\"msgType\":2601", licenceServer.Http.Requests.Single().BodyText);
            Assert.False(Licensing.Instance.LicenseUnlocked);
            Assert.False(PlayerPrefs.HasKey("DeviceRegInfo"));
        }

        [Fact]
        public void SubscriptionLogsInReadsTheAccountAndStaysUnsubscribed()
        {
            BuildMainMenu();
            Assert.True(EngineHost.RunUntil(() => Log.Any(l => l.StartsWith("Log: Retrieved subscription expire date")), 600));

            string[] bodies = learnAndPlayServer.Http.Requests.Select(r => r.BodyText).ToArray();
            Assert.Equal(2, bodies.Length);
            Assert.Contains("\"msgType\":1203", bodies[0]);
            Assert.Contains("\"accId\":\"acc-1\"", bodies[0]);
            Assert.Contains("\"msgType\":1205", bodies[1]);
            Assert.False(LearnAndPlaySubscription.Instance.IsSubscribed);
            Assert.True(PlayerPrefs.HasKey("LearnAndPlayExpireDate"));
        }

        [Fact]
        public void SubscriptionRequestFailuresAreReported()
        {
            learnAndPlayServer.Http.Map("POST", "", r => Reply.Json("{\"msgType\":1206,\"errCode\":1202}"));
            BuildMainMenu();
            Assert.True(EngineHost.RunUntil(() => Log.Contains("Error: Couldn't retrieve subscription expire date."), 600));
            Assert.Contains("Error: Login Error: 1202", Log);

            Log.Clear();
            learnAndPlayServer.Http.Map("POST", "", r => Reply.Json("{}", 500));
            ((LearnAndPlayBackend)EngineHost.GetField(LearnAndPlaySubscription.Instance, "backend")).GetSubscriptionExpireDate("acc-1");
            Assert.True(EngineHost.RunUntil(() => Log.Contains("Error: Couldn't retrieve subscription expire date."), 600));
            Assert.Contains(Log, l => l.StartsWith("Error: Login Error: HTTP/1.1 500"));
            Assert.False(LearnAndPlaySubscription.Instance.IsSubscribed);
            Assert.False(PlayerPrefs.HasKey("LearnAndPlayExpireDate"));
        }

        [Fact]
        public void EscapeOpensTheExitDialogAndItsButtonsCloseOrQuit()
        {
            BuildMainMenu();
            Input.PressKey(KeyCode.Escape);
            EngineHost.Frame();
            Assert.True(GameObject.Find("ExitDialog").activeSelf);

            Assert.True(EventSystem.Click("Button_ExitCancel"));
            Assert.Null(GameObject.Find("ExitDialog"));
            Assert.False(Application.QuitRequested);

            Assert.True(EventSystem.Click("Button_Home"));
            Assert.True(EventSystem.Click("Button_ExitQuit"));
            Assert.True(Application.QuitRequested);
        }

        [Fact]
        public void WithTheLauncherInstalledHomeOpensTheLauncherDialogThatCallsTheLauncher()
        {
            AndroidJavaObject.SetAnswer(UrlSchemePlugin, "IsInstalled", args => "com.galdevel.learnandplay.launcher".Equals(args[0]));
            object[] opened = null;
            AndroidJavaObject.SetAnswer(UrlSchemePlugin, "OpenLauncher", args => { opened = args; return true; });
            BuildMainMenu();

            Assert.True(EventSystem.Click("Button_Home"));
            Assert.Null(GameObject.Find("ExitDialog"));
            Assert.True(EventSystem.Click("Button_LauncherOpen"));

            Assert.Equal(new object[] { "com.galdevel.learnandplay.launcher", "Talk?" }, opened);
            Assert.Null(GameObject.Find("LauncherDialog"));
            Assert.False(Application.QuitRequested);
            AndroidJavaObject.SetAnswer(UrlSchemePlugin, "OpenLauncher", args => false);
        }
    }
}
