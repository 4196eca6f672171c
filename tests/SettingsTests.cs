/*
 * Checks that user settings and progress live in PlayerPrefs through the UserSettings object that
 * Game.Load sets up: first-run defaults, per-level scores and best times, stage unlocks, the last
 * level played, crash counts, seen notifications and a progress reset. A save-and-reload test
 * reads values back through a fresh UserSettings. A theory covers last-level strings that fail to
 * parse. PlayerScore is checked for how it splits, formats, caps and restores times.
 */
using Assets.Scripts;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>Settings and progress, through Game.Load and Game.Instance.UserSettings.</summary>
    public class SettingsTests : GameTest
    {
        [Fact]
        public void ProgressIsKeptAndReset()
        {
            // Game.Load counts one application run, so both the setting and the raw PlayerPrefs
            // key read 1 on a clean start.
            Game.Load();
            Assert.Equal(1, Settings.NumApplicationRuns);
            Assert.Equal(1, PlayerPrefs.GetInt("NumApplicationRuns"));
            Assert.Equal(UserSettings.GraphicsQuality.High, Settings.Graphics);
            Assert.Equal(1f, Settings.MusicVolume);
            Assert.False(Settings.VideoReplayEnabled);
            Assert.True(Settings.IsStageUnlocked(1));
            Assert.False(Settings.IsStageUnlocked(2));
            // A level that has never been finished reports -1 as its best time.
            Assert.Equal(-1, Settings.GetBestLevelTime(1, 1));

            Settings.SetLevelScore(2, 1, 3);
            Settings.SetLevelScore(2, 10, 2);
            // Stage 3's score is set so that the total for stage 2 can be shown to leave it out.
            Settings.SetLevelScore(3, 1, 3);
            Settings.SetBestLevelTime(2, 1, 12345);
            Settings.SetStageUnlocked(2, true);
            Settings.SetLastLevelPlayed(2, 7);
            Settings.IncrementPlayerCrashCount();
            Settings.IncrementPlayerCrashCount();
            Settings.MarkNotificationsAsSeen("welcome");
            // Stage progress adds up the level scores within one stage: 3 for level 1 plus 2 for
            // level 10 gives 5.
            Assert.Equal(5, Settings.GetStageProgress(2));
            Assert.Equal(12345, Settings.GetBestLevelTime(2, 1));
            Assert.True(Settings.IsStageUnlocked(2));
            Assert.Equal(2, Settings.GetPlayerCrashCount());
            Assert.True(Settings.HasSeenNotification("welcome"));
            Assert.False(Settings.HasSeenNotification("other"));
            int stage, level;
            Settings.GetLastLevelPlayed(out stage, out level);
            Assert.Equal(2, stage);
            Assert.Equal(7, level);

            // Scores, best times, unlocks and the crash count are cleared by the reset, but the
            // last level played is kept, as the final assertion shows.
            Settings.ResetProgress();
            Assert.Equal(0, Settings.GetStageProgress(2));
            Assert.Equal(0, Settings.GetStageProgress(3));
            Assert.Equal(-1, Settings.GetBestLevelTime(2, 1));
            Assert.False(Settings.IsStageUnlocked(2));
            Assert.Equal(0, Settings.GetPlayerCrashCount());
            Settings.GetLastLevelPlayed(out stage, out level);
            Assert.Equal(7, level);
        }

        [Fact]
        public void SettingsSurviveSaveAndLoad()
        {
            Game.Load();
            Settings.MusicVolume = 0.25f;
            Settings.SoundVolume = 0f;
            Settings.Sensitivity = 2f;
            Settings.Graphics = UserSettings.GraphicsQuality.Low;
            Settings.VideoReplayEnabled = true;
            Settings.SaveSettings();

            // A new UserSettings reads back what SaveSettings wrote. The run count stays 1, so
            // constructing one does not count another run.
            var loaded = new UserSettings();
            Assert.Equal(0.25f, loaded.MusicVolume);
            Assert.Equal(0f, loaded.SoundVolume);
            Assert.Equal(2f, loaded.Sensitivity);
            Assert.Equal(UserSettings.GraphicsQuality.Low, loaded.Graphics);
            Assert.True(loaded.VideoReplayEnabled);
            Assert.Equal(1, loaded.NumApplicationRuns);
        }

        /// <summary>
        /// The cases are an empty string, a single number, a non-numeric part and three parts. Each
        /// falls back to stage 1, level 1.
        /// </summary>
        [Theory]
        [InlineData("")]
        [InlineData("3")]
        [InlineData("2,x")]
        [InlineData("1,2,3")]
        public void MissingOrMalformedLastLevelGivesTheFirstLevel(string stored)
        {
            PlayerPrefs.SetString("LastLevel", stored);
            int stage, level;
            new UserSettings().GetLastLevelPlayed(out stage, out level);
            Assert.Equal(1, stage);
            Assert.Equal(1, level);
        }

        [Fact]
        public void PlayerScoreSplitsAndFormatsTimes()
        {
            // Milliseconds are truncated, not rounded: 12.3456 s gives 12 s and 345 ms, not 346.
            var score = new PlayerScore(12.3456f);
            Assert.Equal(12, score.Seconds);
            Assert.Equal(345, score.Milliseconds);
            Assert.Equal("12.345", score.ToString());
            // The fixed-point score counts milliseconds and is clamped: 150 s is capped at 99000,
            // and a negative time gives 0.
            Assert.Equal(99000, new PlayerScore(150f).FixedPointScore);
            Assert.Equal(0, new PlayerScore(-4f).FixedPointScore);

            var stored = PlayerScore.CreateFromFixedPointScore(12005);
            Assert.Equal(12, stored.Seconds);
            Assert.Equal(5, stored.Milliseconds);
            // Milliseconds are zero-padded to three digits, so 12005 formats as 12.005.
            Assert.Equal("12.005", stored.ToString());
        }
    }
}
