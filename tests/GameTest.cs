using System;
using System.Collections.Generic;
using System.Reflection;
using Assets.Scripts;
using Assets.Scripts.Level;
using Assets.Scripts.Ui;
using GliderPlayer;
using UnityEngine;
using Xunit;

// The engine stand-in keeps its state in statics, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Base of the tests: a fresh engine with the player's scenes and assets, empty prefs, a game
    /// not yet loaded, and the log captured.
    /// </summary>
    public abstract class GameTest : IDisposable
    {
        private readonly Dictionary<string, UnityEngine.Object> _replaced = new Dictionary<string, UnityEngine.Object>();

        protected readonly List<string> Log = new List<string>();

        protected GameTest(bool development = true)
        {
            GamePlayer.Setup(development, null);
            PlayerPrefs.DeleteAll();
            SetStatic(typeof(Game), "_instance", null);
            SetStatic(typeof(UserInterfaceScript), "_showFps", false);
            LevelScript.Stage = 1;
            LevelScript.Level = 1;
            LevelScript.ShowMenuOnStart = false;
            LevelScript.ShowLevelMenuOnStart = false;
            LevelScript.BeatGame = false;
            Everyplay.StopRecording();
            // The sign-in stand-in keeps reported scores in a static; each test starts signed out.
            typeof(GooglePlayGames.PlayGamesPlatform).GetProperty("Instance").SetValue(null, null);
            Application.logMessageReceived += OnLog;
        }

        public void Dispose()
        {
            Application.logMessageReceived -= OnLog;
            foreach (var resource in _replaced) Engine.RegisterResource(resource.Key, resource.Value);
        }

        protected static UserSettings Settings { get { return Game.Instance.UserSettings; } }

        /// <summary>Runs the Startup scene until the Game scene shows its menu.</summary>
        protected static void StartGame()
        {
            Engine.LoadScene(Constants.Scenes.Startup);
            Engine.Wait(2.6f);
        }

        /// <summary>Opens a level straight into play, as a reload does.</summary>
        protected static void PlayLevel(int stage, int level)
        {
            LevelScript.Stage = stage;
            LevelScript.Level = level;
            Engine.LoadScene(Constants.Scenes.Game);
            Engine.Frame();
        }

        /// <summary>Puts a resource in place for this test; the player's one comes back after it.</summary>
        protected void UseResource(string path, UnityEngine.Object asset)
        {
            if (!_replaced.ContainsKey(path)) _replaced[path] = Resources.Load(path);
            Engine.RegisterResource(path, asset);
        }

        protected static GameObject Find(string name) { return GamePlayer.Find(name); }

        protected static T Find<T>(string name) where T : Component { return Find(name).GetComponent<T>(); }

        protected static string Text(string name) { return Find<TMPro.TMP_Text>(name).text; }

        protected static float Mixer(string name)
        {
            float value;
            Game.Instance.Audio.AudioMixer.GetFloat(name, out value);
            return value;
        }

        protected static bool Active(string name) { return GameObject.Find(name) != null; }

        protected static void Click(string name, float x = 0f, float y = 0f) { Engine.Click(Find(name), new Vector2(x, y)); }

        protected static void Wait(float seconds) { Engine.Wait(seconds); }

        /// <summary>Runs frames until the condition holds; false after the given seconds.</summary>
        protected static bool WaitUntil(Func<bool> condition, float seconds)
        {
            for (int i = 0; i < seconds * 60f; i++)
            {
                if (condition()) return true;
                Engine.Frame();
            }
            return condition();
        }

        protected bool Logged(string text) { return Log.Exists(line => line.Contains(text)); }

        protected static object Get(object target, string field)
        {
            for (var type = target.GetType(); type != null; type = type.BaseType)
            {
                var info = type.GetField(field, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (info != null) return info.GetValue(target);
            }
            throw new MissingFieldException(field);
        }

        protected static void SetStatic(Type type, string field, object value)
        {
            type.GetField(field, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, value);
        }

        private void OnLog(string condition, string stackTrace, LogType type)
        {
            Log.Add(condition);
        }
    }
}
