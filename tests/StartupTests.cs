/*
 * Runs the Startup scene and checks the splash fade-in, the switch to the Game scene and the state
 * the game opens in. That state covers the run count, quality level, last level restored from
 * PlayerPrefs, the paused menu and the stage music. A second test shows that a stored quality
 * choice and run count are carried into start-up.
 */
using Assets.Scripts;
using Assets.Scripts.Level;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>Start-up through the Startup scene.</summary>
    public class StartupTests : GameTest
    {
        [Fact]
        public void SplashFadesInThenTheGameOpensOnTheMenu()
        {
            // The stored last level "2,3" is what LevelScript.Stage and Level are expected to
            // restore once the Game scene opens.
            PlayerPrefs.SetString("LastLevel", "2,3");
            Engine.LoadScene(Constants.Scenes.Startup);
            var splash = Find<Image>("Splash");
            Wait(0.5f);
            Assert.InRange(splash.color.a, 0.3f, 0.9f);
            Wait(0.6f);
            Assert.Equal(1f, splash.color.a);
            // At 2.4 s the Startup scene is still active, and by 2.6 s the Game scene has replaced
            // it.
            Wait(1.3f);
            Assert.Equal(Constants.Scenes.Startup, SceneManager.GetActiveScene().name);

            Wait(0.2f);
            Assert.Equal(Constants.Scenes.Game, SceneManager.GetActiveScene().name);
            Assert.True(Logged("Version: 0.7.1. Num Runs: 1"));
            Assert.Equal(1, PlayerPrefs.GetInt("NumApplicationRuns"));
            // The default High setting maps to Unity quality level 2, and Low maps to level 0 in
            // the next test.
            Assert.Equal(2, QualitySettings.GetQualityLevel());
            Assert.Equal(2, LevelScript.Stage);
            Assert.Equal(3, LevelScript.Level);
            Assert.True(Active("Audio(Clone)"));
            Assert.True(Active("MainMenu"));
            Assert.False(Active("Level"));
            // Time is stopped while the main menu shows.
            Assert.Equal(0f, Time.timeScale);
            Wait(1f);
            Assert.Equal("Stage-2", Game.Instance.Audio.BackgroundAudioSource.clip.name);
            Assert.True(Game.Instance.Audio.BackgroundAudioSource.isPlaying);
        }

        [Fact]
        public void StoredQualityAndRunCountCarryOver()
        {
            PlayerPrefs.SetInt("GraphicsQuality", (int)UserSettings.GraphicsQuality.Low);
            PlayerPrefs.SetInt("NumApplicationRuns", 4);
            StartGame();
            // The run count goes from the stored 4 to 5, and the log line reports the new value.
            Assert.Equal(0, QualitySettings.GetQualityLevel());
            Assert.Equal(5, PlayerPrefs.GetInt("NumApplicationRuns"));
            Assert.True(Logged("Num Runs: 5"));
        }
    }
}
