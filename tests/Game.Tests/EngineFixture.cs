using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// Base of every test: the engine stand-in is global, so each test starts from a reset engine
    /// with its own persistent, streaming-assets and resources folders, and records the log.
    /// </summary>
    public abstract class EngineTest : IDisposable
    {
        protected readonly string TempRoot;
        protected readonly List<string> Log = new List<string>();
        private readonly Application.LogCallback logHandler;

        protected EngineTest()
        {
            TempRoot = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(TempRoot, "persistent"));
            Environment.SetEnvironmentVariable("UNITY_STREAMING_ASSETS_PATH", Path.Combine(TempRoot, "StreamingAssets"));
            Environment.SetEnvironmentVariable("UNITY_RESOURCES_PATH", Path.Combine(TempRoot, "Resources"));
            EngineHost.Reset("Scenes/MainMenu");
            logHandler = (condition, stack, type) => Log.Add(type + ": " + condition);
            Application.logMessageReceived += logHandler;
        }

        /// <summary>Makes an inactive object, lets the test set its serialized fields, then activates it as a loaded scene does.</summary>
        protected static T Spawn<T>(string name, Action<T> setFields = null, Transform parent = null) where T : Component
        {
            GameObject go = new GameObject(name);
            go.SetActive(false);
            if (parent != null) { go.transform.SetParent(parent, false); }
            T component = go.AddComponent<T>();
            setFields?.Invoke(component);
            go.SetActive(true);
            return component;
        }

        public virtual void Dispose()
        {
            Application.logMessageReceived -= logHandler;
            EngineHost.Reset();
            try { Directory.Delete(TempRoot, true); } catch (IOException) { }
        }
    }
}
