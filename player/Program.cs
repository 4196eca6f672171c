// The player: does the engine's part for the game. It registers the scenes and assets, starts the
// Startup scene, and turns typed commands into frames and input, one command a line.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;

namespace GliderPlayer
{
    public static class GamePlayer
    {
        /// <summary>
        /// Set on the first Setup call. It keeps settings, resources and scenes from being
        /// registered a second time when Setup runs again.
        /// </summary>
        private static bool _registered;

        /// <summary>Registers the project settings, assets and scenes (once) and clears the engine.</summary>
        public static void Setup(bool development, string prefsPath)
        {
            // Engine.Reset and the two settings run on every call. Only the code after the guard
            // is limited to the first call.
            Engine.Reset();
            Engine.DevelopmentBuild = development;
            Engine.PrefsPath = prefsPath;
            if (_registered) return;
            _registered = true;
            Engine.SetQualityLevels("Mobile-Low", "Mobile-Medium", "Mobile-High", "PC-Low", "PC-Medium", "PC-High");
            GameResources.Register();
            Scenes.Register();
        }

        public static int Main(string[] args)
        {
            // "--prefs PATH" chooses the prefs file. When the flag is missing or is the last
            // argument, the file is "playerprefs.txt". For example, args ["--prefs"] give index 0,
            // and 0 + 1 < 1 is false, so the default is used.
            int prefs = Array.IndexOf(args, "--prefs");
            Setup(args.Contains("--development"), prefs >= 0 && prefs + 1 < args.Length ? args[prefs + 1] : "playerprefs.txt");
            Engine.LoadScene(Assets.Scripts.Constants.Scenes.Startup);
            string line;
            // The loop stops when the engine asks to quit, when input ends (ReadLine returns
            // null), or when Run returns false for "quit". Engine.Quit then runs in all three
            // cases.
            while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
            {
                // Each command is echoed with "> " so that the output reads as a transcript, with
                // every result below the command that caused it.
                Console.WriteLine("> " + line);
                // Splitting on spaces with empty entries removed turns "  wait   1" into ["wait",
                // "1"]. A blank line becomes an empty array, which Run skips.
                if (!Run(line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))) break;
            }
            Engine.Quit();
            return 0;
        }

        /// <summary>Runs one command; false for quit.</summary>
        public static bool Run(string[] words)
        {
            if (words.Length == 0) return true;
            try
            {
                // A missing argument throws IndexOutOfRangeException. A bad number throws
                // FormatException, and an unknown key name throws ArgumentException. The catch
                // below prints each of these and the loop goes on. Key names are matched without
                // regard to case, so "space" works.
                switch (words[0])
                {
                    case "wait":
                        Engine.Wait(Number(words[1]));
                        break;
                    case "key":
                        Engine.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true));
                        break;
                    case "click":
                        // The offset is used only when both X and Y are given. "click Play 5" has
                        // three words, so it clicks with a zero offset and ignores the 5.
                        Engine.Click(Find(words[1]), words.Length > 3 ? new Vector2(Number(words[2]), Number(words[3])) : Vector2.zero);
                        break;
                    case "drag":
                        Engine.Drag(Find(words[1]), new Vector2(Number(words[2]), Number(words[3])));
                        break;
                    case "show":
                        Show();
                        break;
                    case "quit":
                        return false;
                    default:
                        Console.WriteLine("commands: wait SECONDS, key KEYCODE, click NAME [X Y], drag NAME DX DY, show, quit");
                        break;
                }
            }
            catch (Exception ex) when (ex is ArgumentException || ex is IndexOutOfRangeException || ex is FormatException || ex is InvalidOperationException)
            {
                // Only the four listed exception types are reported and skipped here. Any other
                // exception leaves Run and ends Main.
                Console.WriteLine(ex.Message);
            }
            return true;
        }

        /// <summary>The newest active object of that name.</summary>
        public static GameObject Find(string name)
        {
            // Picks the last match in Engine.AllObjects. If nothing matches, the exception it
            // throws is one of the types Run catches, so a wrong name prints a message and the
            // player carries on.
            var found = Engine.AllObjects.LastOrDefault(go => go.name == name);
            if (found == null) throw new InvalidOperationException("no active object named " + name);
            return found;
        }

        /// <summary>The stand-in for looking at the screen: the active objects as a tree, with their texts.</summary>
        public static void Show()
        {
            Console.WriteLine("scene " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            // Starts only from parentless objects and walks down from each one, so every child is
            // printed under its root and never again as a root.
            foreach (var root in Engine.AllObjects.Where(go => go.transform.parent == null)) Show(root.transform, 0);
        }

        private static void Show(Transform t, int depth)
        {
            var text = t.GetComponent<TMP_Text>();
            // Indents two spaces per depth level. Text is shown only when a TMP_Text exists and is
            // not empty, and newlines are escaped so each object stays on one output line.
            Console.WriteLine(new string(' ', depth * 2) + t.name + (text != null && text.text.Length > 0 ? ": \"" + text.text.Replace("\n", "\\n") + "\"" : string.Empty));
            foreach (Transform child in t)
            {
                // Children with activeSelf false are skipped, and so is everything below them.
                if (child.gameObject.activeSelf) Show(child, depth + 1);
            }
        }

        private static float Number(string word)
        {
            // Parsing with the invariant culture makes "0.5" read the same whatever the machine's
            // locale.
            return float.Parse(word, CultureInfo.InvariantCulture);
        }
    }
}
