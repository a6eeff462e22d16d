using System;
using System.IO;
using ObteNex;
using Server;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Example
{
    /// <summary>
    /// Plays Unity's part for the game's scripts: builds the first scene, calls the
    /// [RuntimeInitializeOnLoadMethod] methods, runs frames and turns each typed line into host
    /// input, printing the log. Lines: a key name (Escape), "click NAME", "frames N", "quit".
    /// </summary>
    public static class Program
    {
        /// <summary>Frames run after each line of input (about two seconds of game time).</summary>
        private const int FramesPerLine = 120;

        public static int Main(string[] args)
        {
            SetDefault("UNITY_PERSISTENT_DATA_PATH", Path.Combine(Path.GetTempPath(), "game-example", "persistent"));
            SetDefault("UNITY_STREAMING_ASSETS_PATH", Path.Combine(Path.GetTempPath(), "game-example", "StreamingAssets"));
            SetDefault("UNITY_RESOURCES_PATH", Path.Combine(Path.GetTempPath(), "game-example", "Resources"));
            GameServer gameServer = new GameServer();
            SetDefault("BACKEND_API_ENDPOINT", gameServer.Http.BaseUrl);
            Application.logMessageReceived += (condition, stack, type) =>
            {
                if (!condition.StartsWith("Scene load progress")) { Console.WriteLine("[" + type + "] " + condition); }
            };

            EngineHost.Reset(Scenes.MainMenuScene);
            Scenes.RegisterAll();
            Scenes.BuildMainMenu();
            EngineHost.RunRuntimeInitializeMethods(typeof(MainMenu).Assembly);
            EngineHost.Frames(FramesPerLine);
            Console.WriteLine("Ready. Page: " + MainMenu.Instance.CurrentMenuPage);

            string line;
            while (!Application.QuitRequested && (line = Console.ReadLine()) != null)
            {
                if (!Handle(line.Trim())) { break; }
                EngineHost.Frames(FramesPerLine);
                Console.WriteLine("Page: " + MainMenu.Instance.CurrentMenuPage);
            }
            return 0;
        }

        private static bool Handle(string line)
        {
            string[] parts = line.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) { return true; }
            string command = parts[0].ToLowerInvariant();
            string argument = parts.Length > 1 ? parts[1] : string.Empty;
            KeyCode key;
            if (command == "quit") { return false; }
            if (command == "click")
            {
                if (!EventSystem.Click(argument)) { Console.WriteLine("No object named " + argument); }
            }
            else if (command == "frames")
            {
                EngineHost.Frames(int.Parse(argument));
            }
            else if (Enum.TryParse(parts[0], true, out key))
            {
                Input.PressKey(key);
            }
            else
            {
                Console.WriteLine("Unknown input: " + line);
            }
            return true;
        }

        private static void SetDefault(string variable, string value)
        {
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable(variable))) { Environment.SetEnvironmentVariable(variable, value); }
        }
    }
}
