// The device's part outside Unity: builds the ProjectContext and the scenes, runs the frame loop until
// Application.Quit, and turns typed lines on stdin into touches on the screen and a print of the screen.
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.IO;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace Player
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var data = Path.Combine(Path.GetTempPath(), "game-player");
            var scene = "Zero";
            Debug.WriteLevel = LogType.Warning;
            for (var i = 0; i < args.Length; i++)
            {
                if (args[i] == "--data" && i + 1 < args.Length) data = args[++i];
                else if (args[i] == "--scene" && i + 1 < args.Length) scene = args[++i];
                else if (args[i] == "--verbose") Debug.WriteLevel = LogType.Log;
            }

            Start(data, scene);

            var lines = new BlockingCollection<string>();
            new Thread(() =>
            {
                string line;
                while ((line = Console.In.ReadLine()) != null) lines.Add(line);
            }) { IsBackground = true }.Start();

            while (!EngineLoop.QuitRequested)
            {
                // In the background the game runs no frames, as on a phone.
                if (!_inBackground) EngineLoop.RunFrame();
                while (!EngineLoop.QuitRequested && lines.TryTake(out var line))
                {
                    if (!Execute(line)) return 0;
                }
                Thread.Sleep(15);
            }
            return 0;
        }

        /// <summary>Sets the device's folders and loads the first scene, as the Unity player does.</summary>
        public static void Start(string dataPath, string scene)
        {
            Directory.CreateDirectory(dataPath);
            Application.persistentDataPath = dataPath;
            SceneBuilders.Register();
            SceneManager.LoadSceneNow(scene);
        }

        private static bool _inBackground;

        /// <summary>Runs one typed command; false when it asks to quit.</summary>
        public static bool Execute(string line)
        {
            var parts = line.Trim().Split(' ', 2);
            var rest = parts.Length > 1 ? parts[1].Trim() : "";
            try
            {
                switch (parts[0])
                {
                    case "":
                        return true;
                    case "quit":
                        Application.Quit();
                        return false;
                    case "wait":
                        var seconds = float.Parse(rest, CultureInfo.InvariantCulture);
                        if (_inBackground) Thread.Sleep(TimeSpan.FromSeconds(seconds));
                        else EngineLoop.RunFor(seconds);
                        return true;
                    case "pause":
                        // The phone sends the game to the background, and brings it back.
                        _inBackground = true;
                        EngineLoop.Pause(true);
                        return true;
                    case "resume":
                        _inBackground = false;
                        EngineLoop.Pause(false);
                        return true;
                    case "screen":
                        Console.Out.Write(Display.Describe());
                        return true;
                    case "tap":
                        // "tap PATH X Y" touches the object at that screen point (the map takes taps anywhere).
                        var tapWords = rest.Split(' ');
                        if (tapWords.Length > 2 && float.TryParse(tapWords[tapWords.Length - 2], NumberStyles.Float, CultureInfo.InvariantCulture, out var x)
                            && float.TryParse(tapWords[tapWords.Length - 1], NumberStyles.Float, CultureInfo.InvariantCulture, out var y)
                            && Display.TryFind(string.Join(" ", tapWords, 0, tapWords.Length - 2), out var tapped))
                        {
                            TouchScreen.Tap(tapped, new Vector2(x, y));
                            return true;
                        }
                        TouchScreen.Tap(Display.Find(rest));
                        return true;
                    case "hold":
                        TouchScreen.Hold(Display.Find(rest), 1f);
                        return true;
                    case "drag":
                        var words = rest.Split(' ');
                        var path = string.Join(" ", words, 0, words.Length - 2);
                        TouchScreen.Drag(Display.Find(path), new Vector2(
                            float.Parse(words[words.Length - 2], CultureInfo.InvariantCulture),
                            float.Parse(words[words.Length - 1], CultureInfo.InvariantCulture)));
                        return true;
                    case "scroll":
                        var scrollWords = rest.Split(' ');
                        TouchScreen.Scroll(Display.Find(string.Join(" ", scrollWords, 0, scrollWords.Length - 1)),
                            float.Parse(scrollWords[scrollWords.Length - 1], CultureInfo.InvariantCulture));
                        return true;
                    case "type":
                        Display.Type(rest);
                        return true;
                    default:
                        if (!EditorCommands.Run(parts[0], rest)) Console.Out.WriteLine("unknown command: " + parts[0]);
                        return true;
                }
            }
            catch (ArgumentException e) when (e.TargetSite?.DeclaringType?.Namespace == typeof(Program).Namespace)
            {
                Console.Out.WriteLine(e.Message);
                return true;
            }
            catch (Exception e)
            {
                // As in the engine, an exception in a touch's handler is logged and the game goes on.
                Debug.LogException(e);
                return true;
            }
        }
    }
}
