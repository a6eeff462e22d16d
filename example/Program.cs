using System;
using System.Globalization;
using System.IO;
using CalmScript;
using Devices;
using ObteNex;
using Server;
using Toys;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Example
{
    /// <summary>
    /// Plays Unity's part for the game's scripts: builds the first scene, calls the
    /// [RuntimeInitializeOnLoadMethod] methods, runs frames and turns each typed line into host
    /// input, printing the log. Lines: a key name (Escape), "click NAME", "license KEY", "pen ...", "nfc1 ...", "nfc2 ...", "frames N", "quit".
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
            // The game server has to exist before this default is set, since its base URL is the
            // value.
            SetDefault("BACKEND_API_ENDPOINT", gameServer.Http.BaseUrl);
            SetDefault("TOY_INDEX_FOLDER", Path.Combine(Path.GetTempPath(), "game-example", "toy-index"));
            // The folder variable is set just above, so the index server always gets a non-empty
            // folder, either the caller's or the temp default.
            ToyIndexServer toyIndex = new ToyIndexServer(Environment.GetEnvironmentVariable("TOY_INDEX_FOLDER"));
            OnlineToyDatabase.IndexUrl = toyIndex.IndexUrl;
            LicenceServer licenceServer = new LicenceServer();
            LearnAndPlayServer learnAndPlayServer = new LearnAndPlayServer();
            // These must be set before Scenes.BuildMainMenu runs below, because
            // UnlockScenes.BuildMainMenu copies them into the backends' fields at spawn time.
            UnlockScenes.LicensingEndpoint = licenceServer.Endpoint;
            UnlockScenes.LearnAndPlayEndpoint = learnAndPlayServer.Endpoint;
            UnlockScenes.LearnAndPlayAccountId = "example-account";
            Application.logMessageReceived += (condition, stack, type) =>
            {
                // Messages starting with "Scene load progress" are dropped, so scene loads do not
                // flood the console.
                if (!condition.StartsWith("Scene load progress")) { Console.WriteLine("[" + type + "] " + condition); }
            };

            ScriptChannel.FindOrCreate("Information").EventReceived += (name, values) => Console.WriteLine("[Information] " + name + ": " + string.Join(", ", values));
            EngineHost.Reset(Scenes.MainMenuScene);
            Scenes.RegisterAll();
            // The first scene is built directly; the main menu builder registered above serves
            // later loads of the same path.
            Scenes.BuildMainMenu();
            EngineHost.RunRuntimeInitializeMethods(typeof(MainMenu).Assembly);
            // These frames let startup settle before the first page is printed.
            EngineHost.Frames(FramesPerLine);
            Console.WriteLine("Ready. Page: " + MainMenu.Instance.CurrentMenuPage);

            string line;
            // A null line means input has ended. A quit request is checked before each read, so a
            // quit raised by the game during the last frames stops the loop.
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
            // The line splits into at most two parts, so the argument keeps any inner spaces. For
            // example, "pen 10.5 20" gives the command "pen" and the argument "10.5 20".
            string[] parts = line.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) { return true; }
            // Only the command is lower-cased; the argument keeps its case, which matters for
            // object names and licence keys.
            string command = parts[0].ToLowerInvariant();
            string argument = parts.Length > 1 ? parts[1] : string.Empty;
            KeyCode key;
            if (command == "quit") { return false; }
            if (command == "click")
            {
                if (!EventSystem.Click(argument)) { Console.WriteLine("No object named " + argument); }
            }
            else if (command == "pen" || command == "nfc1" || command == "nfc2")
            {
                Scan(command, argument.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
            }
            else if (command == "license")
            {
                UnlockScenes.EnterLicenceKey(argument);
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

        /// <summary>Device input: "pen connect", "pen OID", "pen X Y", "nfc1 VALUE PRODUCTCODE" (first-version tag), "nfc2 TYPE CODE" (later tag).</summary>
        private static void Scan(string device, string[] values)
        {
            // Sent starts as true, so the not-connected message can only follow a pen OID or
            // coordinate scan that returned false.
            bool sent = true;
            if (device == "pen" && values.Length == 1 && values[0] == "connect") { Pen.Connect(); }
            else if (device == "pen" && values.Length == 1) { sent = Pen.ScanOid(uint.Parse(values[0])); }
            else if (device == "pen" && values.Length == 2) { sent = Pen.ScanCoordinates(float.Parse(values[0], CultureInfo.InvariantCulture), float.Parse(values[1], CultureInfo.InvariantCulture)); }
            else if (device == "nfc1" && values.Length == 2) { NfcReader.ScanV1(uint.Parse(values[0]), values[1]); }
            else if (device == "nfc2" && values.Length == 2) { NfcReader.ScanV2(ushort.Parse(values[0]), ulong.Parse(values[1])); }
            else { Console.WriteLine("Unknown " + device + " input"); }
            if (!sent) { Console.WriteLine("The pen is not connected (pen connect)"); }
        }

        private static void SetDefault(string variable, string value)
        {
            // A variable the caller already set to a non-empty value is kept, so the environment
            // can point the program elsewhere.
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable(variable))) { Environment.SetEnvironmentVariable(variable, value); }
        }
    }
}
