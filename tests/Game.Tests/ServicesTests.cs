/*
 * Checks small service wrappers by running each node through a new ScriptExecutor and reading the
 * calls recorded by UnityAnalytics and CrashReporting. The constructor clears recorded events,
 * transactions and crash-reporting init calls. It also resets GamePerformanceInit's static
 * initialized flag by reflection, so each test can initialize again. Dispose clears
 * UNITY_ANDROID_ID so no test leaks a device id. Run asserts that each node finishes within its
 * single Execute call.
 */
using System;
using System.Collections;
using System.Reflection;
using Analytics;
using Analytics.ScriptingNodes;
using CalmScript;
using Example;
using GamePerformance;
using UnityEngine;
using UnityEngine.CrashLog;
using VolumeControl.CalmScript;
using Xunit;
using UnityAnalytics = UnityEngine.Analytics.Analytics;

namespace Game.Tests
{
    /// <summary>
    /// The small platform services of 004: analytics nodes, volume nodes, the Android ID node and
    /// crash reporting.
    /// </summary>
    public class ServicesTests : EngineTest
    {
        public ServicesTests()
        {
            UnityAnalytics.ClearSent();
            CrashReporting.InitCalls.Clear();
            // Without this reset, the first test to initialize would block the init-count checks
            // in later tests.
            typeof(GamePerformanceInit).GetField("initialized", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        }

        public override void Dispose()
        {
            Environment.SetEnvironmentVariable("UNITY_ANDROID_ID", null);
            base.Dispose();
        }

        /// <summary>
        /// A new executor is spawned for each node, so no two runs share one.
        /// </summary>
        private static T Run<T>(T node) where T : ScriptAction
        {
            ScriptExecutor executor = Spawn<ScriptExecutor>("Graph");
            executor.Execute(node);
            Assert.True(node.IsDone);
            Assert.False(executor.IsRunning(node));
            return node;
        }

        private static AnalyticsSendEventScriptAction SendEvent(string name, string[] keys, object[] values)
        {
            AnalyticsSendEventScriptAction node = new AnalyticsSendEventScriptAction();
            node.SetInput("eventName", name);
            node.SetInput("parameterKeys", keys);
            node.SetInput("parameterValues", values);
            return Run(node);
        }

        private static int PooledEvents()
        {
            // Reads the private static pool's size to show that sending does not grow it.
            return ((ICollection)typeof(AnalyticsAPI).GetField("eventPool", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Count;
        }

        [Fact]
        public void SendEventNodeSendsNameAndParametersAndReusesThePooledEvent()
        {
            // The values cover string, int, float and bool, and each keeps its type in the sent
            // parameters.
            AnalyticsSendEventScriptAction node = SendEvent("book_opened", new[] { "book", "page", "volume", "finished" }, new object[] { "Chant01", 3, 0.5f, true });

            Assert.Equal(true, node.GetOutput("result"));
            UnityAnalytics.SentEvent sent = Assert.Single(UnityAnalytics.Events);
            Assert.Equal("book_opened", sent.Name);
            Assert.Equal("Chant01", sent.Parameters["book"]);
            Assert.Equal(3, sent.Parameters["page"]);
            Assert.Equal(0.5f, sent.Parameters["volume"]);
            Assert.Equal(true, sent.Parameters["finished"]);

            int pooled = PooledEvents();
            SendEvent("game_started", new[] { "game" }, new object[] { "Game05" });
            // A second send reuses the pooled event instead of adding one.
            Assert.Equal(pooled, PooledEvents());
            // Only the new key is present, so the first event's parameters were cleared before
            // reuse.
            Assert.Equal(new[] { "game" }, UnityAnalytics.Events[1].Parameters.Keys);
        }

        [Fact]
        public void SendEventNodeRejectsMismatchedKeysAndBadPairs()
        {
            // With two keys but one value, nothing is sent and the result is false.
            AnalyticsSendEventScriptAction mismatched = SendEvent("e", new[] { "a", "b" }, new object[] { 1 });
            Assert.Equal(false, mismatched.GetOutput("result"));
            Assert.Empty(UnityAnalytics.Events);

            // Index 0 holds a double and index 1 an empty key. Both pairs are rejected, giving two
            // errors, and only "c" is sent.
            AnalyticsSendEventScriptAction bad = SendEvent("e", new[] { "a", "", "c" }, new object[] { 2.5d, 1, "kept" });
            Assert.Equal(2, bad.Errors.Count);
            Assert.Contains("Unsupported parameter value at index[0]: System.Double", bad.Errors[0]);
            Assert.Contains("Error: AnalyticsSendEventScriptAction: The key and/or value has not set to a proper value.", Log);
            Assert.Equal(new[] { "c" }, Assert.Single(UnityAnalytics.Events).Parameters.Keys);
        }

        [Fact]
        public void TransactionNodeSendsProductAmountAndCurrency()
        {
            AnalyticsTransactionScriptAction node = new AnalyticsTransactionScriptAction();
            node.SetInput("productId", "com.example.allbooks");
            // The amount is passed as a decimal and comes through unchanged.
            node.SetInput("amount", 4.99m);
            node.SetInput("currency", "KRW");
            Run(node);

            Assert.Equal(true, node.GetOutput("result"));
            UnityAnalytics.SentTransaction sent = Assert.Single(UnityAnalytics.Transactions);
            Assert.Equal("com.example.allbooks", sent.ProductId);
            Assert.Equal(4.99m, sent.Amount);
            Assert.Equal("KRW", sent.Currency);
            // No receipt or signature was given, so both stay null.
            Assert.Null(sent.ReceiptPurchaseData);
            Assert.Null(sent.Signature);
        }

        [Fact]
        public void MuteAndUnmuteNodesFinishAtOnceWhereMutingIsUnsupported()
        {
            // This machine is a Linux player, which IsSupported leaves out: nothing is touched.
            Assert.Equal(RuntimePlatform.LinuxPlayer, Application.platform);
            Run(new VolumeControlCallMuteSystemSounds());
            Run(new VolumeControlCallUnmuteSystemSounds());
            // Nothing is logged, not even a warning.
            Assert.Empty(Log);
        }

        [Fact]
        public void GetAndroidIdNodeOutputsTheMd5HexOfTheDeviceIdAndPassesAnEmptyIdThrough()
        {
            Environment.SetEnvironmentVariable("UNITY_ANDROID_ID", "9774d56d682e549c");
            // The node reads UNITY_ANDROID_ID and the test expects this exact lowercase hex
            // digest.
            Assert.Equal("cf95dc53f383f9a836fd749f3ef439cd", Run(new GetAndroidID()).GetOutput("androidID"));

            Environment.SetEnvironmentVariable("UNITY_ANDROID_ID", null);
            // With the variable unset, the node still finishes and outputs null.
            Assert.Null(Run(new GetAndroidID()).GetOutput("androidID"));
        }

        [Fact]
        public void CrashReportingStartsOnceWithTheBuildVersion()
        {
            Scenes.BuildMainMenu();
            // The second init has a different project id, but the static flag already set by the
            // scene's init stops it from initializing.
            Spawn<GamePerformanceInit>("SecondInit", init => EngineHost.SetField(init, "projectID", "other"));

            CrashReporting.InitCall call = Assert.Single(CrashReporting.InitCalls);
            Assert.Equal("example-project", call.ProjectId);
            // Exactly one init is recorded, with the scene's project id and the full build
            // version.
            Assert.Equal(Versioning.VersionInfo.FullBuildVersion, call.Version);
        }

        [Fact]
        public void CrashReportingWithoutProjectIdLogsTheError()
        {
            Spawn<GamePerformanceInit>("GamePerformanceInit");

            // Without a project id, no init call is made and an error is logged instead.
            Assert.Empty(CrashReporting.InitCalls);
            Assert.Contains("Error: Game performance needs a project ID to initialize properly.", Log);
        }
    }
}
