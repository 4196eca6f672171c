/*
 * Drives the Game scene through whole levels and checks the outcome through UI state, PlayerPrefs,
 * Settings, the audio mixer and log lines. Some tests first register a level prefab built in code
 * under the resource path the game loads it from. They then play it and steer the wing with
 * simulated drags, clicks and key presses. LevelTest supplies shortcuts that always resolve
 * through the current LevelScript instance. It also gives two ways to finish a level: letting the
 * wing land on the goal unaided, or forcing a win at a chosen time.
 */
using System.Linq;
using Assets.Scripts;
using Assets.Scripts.Level;
using Assets.Scripts.Level.Goal;
using Assets.Scripts.Player;
using Assets.Scripts.Ui.Menu;
using GliderPlayer;
using GooglePlayGames;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>Helpers for the tests that play a level.</summary>
    public abstract class LevelTest : GameTest
    {
        protected LevelTest(bool development = true) : base(development)
        {
        }

        /// <summary>
        /// The singleton is read on every access rather than cached, so after another PlayLevel
        /// call it returns the level now loaded.
        /// </summary>
        protected static LevelScript Level { get { return LevelScript.Instance; } }

        /// <summary>
        /// Goes through Level, so it also follows the current level instead of keeping a wing from
        /// an earlier one.
        /// </summary>
        protected static WingScript Wing { get { return Level.Wing; } }

        /// <summary>
        /// Matches on the GameObject name among the audio object's child sources. First throws if
        /// no source has that name, which fails the test.
        /// </summary>
        protected static AudioSource Source(string name) { return Game.Instance.Audio.GetComponentsInChildren<AudioSource>().First(a => a.name == name); }

        /// <summary>
        /// Writes PlayerTime through reflection by property name. If the property is renamed,
        /// GetProperty returns null and this call throws.
        /// </summary>
        protected static void SetTime(float seconds) { typeof(LevelScript).GetProperty("PlayerTime").SetValue(Level, seconds); }

        /// <summary>Plays a level and lets the wing fall onto the goal.</summary>
        protected static void FallOntoGoal(int stage, int level)
        {
            PlayLevel(stage, level);
            // No input is given, so the level must be winnable by falling straight down within 20
            // seconds.
            Assert.True(WaitUntil(() => Active("WinUi"), 20f));
        }

        /// <summary>Plays a level and ends it as won at once after the given time.</summary>
        protected static void WinAfter(int stage, int level, float seconds)
        {
            PlayLevel(stage, level);
            // One frame runs before the time is overwritten.
            Engine.Frame();
            SetTime(seconds);
            // The win is called directly with no goal landing, so the score rests only on the
            // seconds set above. For example, 35 s on level 1-5 gives 3 big chevrons in
            // ParTimesGiveTheBigChevronsAndTheBestIsKept.
            Level.PlayerWin(false);
        }
    }

    /// <summary>Playing a level in the Game scene.</summary>
    public class PlayTests : LevelTest
    {
        /// <summary>
        /// Creates a child at local (0, y) on the given layer, scaled width by 2 by 1 and drawn as
        /// a white quad. It is returned so callers can add a collider or fill settings to it.
        /// </summary>
        private static GameObject Mesh(GameObject block, string name, int layer, float y, float width = 4f)
        {
            var mesh = Build.Object(name, block.transform, 0f, y);
            mesh.layer = layer;
            mesh.transform.localScale = new Vector3(width, 2f, 1f);
            Build.Quad(mesh, Color.white);
            return mesh;
        }

        /// <summary>
        /// Registers the prefab under "Levels/StageN/LevelM"; stage 2 level 3 gives
        /// "Levels/Stage2/Level3". fill runs inside the factory before the block is returned, so
        /// every mesh it adds becomes part of the prefab.
        /// </summary>
        private void UseLevel(int stage, int level, System.Action<GameObject> fill)
        {
            UseResource(string.Format("Levels/Stage{0}/Level{1}", stage, level), Engine.Prefab(() =>
            {
                // The goal is later found at y = -60, matching the 60 passed here.
                var block = GameResources.LevelBlock(string.Empty, 60f);
                fill(block);
                return block;
            }));
        }

        /// <summary>Level 1-4 gets a hurt block across the wing's path, 8 units under its start.</summary>
        private void UseSpikes()
        {
            // The 20-unit width makes the strip wide enough that the wing cannot pass beside it.
            UseLevel(1, 4, block => Build.Box(Mesh(block, "Spikes", Constants.Layers.Hurt, -3f, 20f)));
        }

        [Fact]
        public void TheLevelIsBuiltAndTheWingFliesDownIt()
        {
            UseLevel(2, 3, block =>
            {
                // Sets the level's private fields by name: header text, hard walls in place of
                // easy ones, and a red fog colour.
                Build.Set(block.GetComponent<LevelInfoScript>(), "_levelName", "CANYON", "_easyWalls", false, "_fogColor", Color.red);
                Mesh(block, "Rock", Constants.Layers.Kill, -30f);
                // _ignoreFill keeps the fill child off this mesh, while _autoScale off on the next
                // mesh keeps its z scale at 1 but still gives it a fill.
                Build.Add<BlockFillInfoScript>(Mesh(block, "Bare", Constants.Layers.Safe, -40f), "_ignoreFill", true);
                Build.Add<BlockFillInfoScript>(Mesh(block, "Flat", Constants.Layers.Hurt, -45f), "_autoScale", false);
            });
            PlayLevel(2, 3);
            Assert.Equal("CANYON", Text("LevelHeader"));
            Assert.True(Active("HardWalls") && !Active("EasyWalls"));
            Assert.Equal(Color.red, Find<MeshRenderer>("Fog").material.GetColor("_Emission"));
            Assert.Equal(-60f, Find("GoalBlock(Clone)").transform.position.y);
            var rock = Find("Rock").transform;
            var fill = rock.GetChild(0);
            // The Rock's depth grows from 1 to 1.5. Its fill covers 0.875 by 0.75 of it, which is
            // 3.5 by 1.5 units inside the 4 by 2 rock.
            Assert.Equal(new Vector3(4f, 2f, 1.5f), rock.localScale);
            Assert.Equal(new Vector3(0.875f, 0.75f, 1.1f), fill.localScale);
            Assert.Equal(Constants.Layers.Fill, fill.gameObject.layer);
            Assert.True(fill.GetComponent<MeshRenderer>().sharedMaterial == Resources.Load("Materials/BlockFillMaterial"));
            Assert.Equal(0, Find("Bare").transform.childCount);
            Assert.Equal(1f, Find("Flat").transform.localScale.z);
            Assert.Equal(1, Find("Flat").transform.childCount);

            Wait(1f);
            var camera = Find("Main Camera").transform;
            Assert.Equal(5, Wing.ChevronCount);
            Assert.True(Active("Trail"));
            Assert.InRange(Wing.transform.position.y, 0f, 4f);
            // The camera tracks the wing's height exactly, not with a lag.
            Assert.Equal(Wing.transform.position.y, camera.position.y);
            // A downward swipe turns the wing towards 90 degrees; each press also counts as a tap,
            // so the presses are kept apart until the double tap.
            Engine.Drag(Find("InputPanel"), new Vector2(0f, -300f));
            Assert.InRange(Wing.transform.rotation.eulerAngles.z, 45f, 100f);
            Wait(1f);
            // A sideways swipe sets a spin faster than 500 degrees per second in the negative
            // direction.
            Engine.Drag(Find("InputPanel"), new Vector2(-300f, 0f));
            Assert.True(Wing.AngularVelocity < -500f);
            Wait(1f);
            // Speed is taken before the double tap so that the boost can be measured as a gain of
            // more than 20.
            var speed = Wing.Velocity.magnitude;
            Click("InputPanel");
            Click("InputPanel");
            // The boost spends one segment, going from 5 to 4.
            Assert.Equal(4, Wing.ChevronCount);
            Assert.True(Active("Boost(Clone)"));
            Assert.True(Wing.Velocity.magnitude > speed + 20f);
            Assert.Equal(Wing.transform.position.y, camera.position.y);
            // A tap, a pause, then a double tap: the late press starts the count that boosts.
            Click("InputPanel");
            Wait(1f);
            Click("InputPanel");
            Click("InputPanel");
            Assert.Equal(3, Wing.ChevronCount);

            // The clock is split in two texts: whole seconds, and a dot with the tenths digit. For
            // example, 12.37 s shows "12" and ".3".
            Assert.Equal(((int)Level.PlayerTime).ToString(), Text("TimeSeconds"));
            Assert.Equal("." + (int)(Level.PlayerTime * 10f) % 10, Text("TimeDecimal"));
            SetTime(98.95f);
            Wait(0.2f);
            // The joined clock text is "99.0" after the time is set to 98.95.
            Assert.Equal("99.0", Text("TimeSeconds") + Text("TimeDecimal"));
            // A click on the seconds switches the clock to a whole number from 59 to 60 with the
            // decimal part blank; a second click restores it.
            Click("TimeSeconds");
            Wait(0.5f);
            Assert.InRange(int.Parse(Text("TimeSeconds")), 59, 60);
            Assert.Equal(string.Empty, Text("TimeDecimal"));
            Click("TimeSeconds");
            Assert.Equal("99.0", Text("TimeSeconds") + Text("TimeDecimal"));
        }

        [Theory]
        [InlineData(UserSettings.GraphicsQuality.Low, false)]
        [InlineData(UserSettings.GraphicsQuality.Medium, true)]
        public void LowerQualityHidesItsListAndTheTrails(UserSettings.GraphicsQuality quality, bool backgroundShown)
        {
            // The quality is stored before the level loads so the scene reads it as it starts.
            // Both tested levels hide the trail and the fog; only Low also hides the background
            // and the dot grid.
            PlayerPrefs.SetInt("GraphicsQuality", (int)quality);
            PlayLevel(1, 1);
            Engine.Frame();
            Assert.Equal(5, Wing.ChevronCount);
            Assert.False(Active("Trail"));
            Assert.False(Active("Fog"));
            Assert.Equal(backgroundShown, Active("Background"));
            Assert.Equal(backgroundShown, Active("DotGrid"));
        }

        [Fact]
        public void AHurtBlockBreaksSegmentsUntilTheWingCrashes()
        {
            UseSpikes();
            PlayLevel(1, 4);
            // The first hit on the spikes costs one segment but leaves the wing alive. The wing is
            // thrown upward, with a positive y velocity.
            Assert.True(WaitUntil(() => Wing.ChevronCount == 4, 5f));
            Assert.True(Wing.Alive);
            Assert.True(Active("Explosion(Clone)"));
            Assert.True(Wing.Velocity.y > 0f);
            Assert.True(Wing.GetComponentsInChildren<AudioSource>().First(a => a.name == "Break").isPlaying);

            // Further hits take the rest; at zero segments the wing dies and the lose screen
            // replaces the game UI.
            Assert.True(WaitUntil(() => !Wing.Alive, 10f));
            Assert.Equal(0, Wing.ChevronCount);
            Assert.True(Active("LoseUi"));
            Assert.False(Active("GameUi"));
            Assert.True(Source("Lose").isPlaying);
            // Exactly one crash is counted for this one death.
            Assert.Equal(1, Settings.GetPlayerCrashCount());
            Click("RestartButton");
            Wait(0.1f);
            Assert.False(Active("LoseUi"));
            Assert.Equal(5, Wing.ChevronCount);
            // Restarting refills all 5 segments and stores the level as "stage,level" under
            // LastLevel.
            Assert.Equal("1,4", PlayerPrefs.GetString("LastLevel"));
        }

        [Fact]
        public void OneSegmentCannotBoostAndOnlyItsLossCrashes()
        {
            UseSpikes();
            PlayLevel(1, 4);
            Engine.Frame();
            // X is the game's own key that drops a segment.
            for (int i = 0; i < 4; i++) Engine.PressKey(KeyCode.X);
            // Four presses take the wing from 5 segments to 1.
            Assert.Equal(1, Wing.ChevronCount);
            Assert.True(Wing.Alive);
            Click("InputPanel");
            Click("InputPanel");
            // With one segment left, a double tap neither boosts nor spends it.
            Assert.Equal(1, Wing.ChevronCount);
            Assert.False(Active("Boost(Clone)"));
            // Dropping to one segment does not end the run; losing comes only when the spikes take
            // that last segment.
            Assert.False(Active("LoseUi"));
            Assert.True(WaitUntil(() => Active("LoseUi"), 5f));
            Assert.False(Wing.Alive);
            Assert.True(Active("Explosion(Clone)"));
        }

        [Fact]
        public void LandingOnTheGoalWinsScoresAndGoesOn()
        {
            PlayLevel(1, 1);
            var grid = Level.Goal.GridDisplay;
            // Holds the floating pixel in the centre column, the one the wing falls into.
            Engine.Set(grid, "_floatingPixelTimer", 100f);
            Assert.True(WaitUntil(() => Active("WinUi"), 20f));
            Assert.True(Source("Win").isPlaying);
            Assert.Equal(GridDisplayScript.DisplayMode.AnimateWave, grid.Mode);
            Assert.True(Level.FloatingPixelBonus);
            // The 16 s taken off the time is one more than the 15 s ScoreBonus seen when the
            // floating pixel is missed.
            Assert.Equal(new PlayerScore(Level.PlayerTime - 16f).FixedPointScore, Level.Score.FixedPointScore);
            // The win earns 3 big chevrons on level 1-1, and Settings stores that as the level
            // score.
            Assert.Equal(3, Level.BigChevronScore);
            Assert.Equal(3, Settings.GetLevelScore(1, 1));
            // Best times are kept in the same fixed-point form as the score.
            Assert.Equal(Level.Score.FixedPointScore, Settings.GetBestLevelTime(1, 1));
            Assert.Equal("NEW BEST TIME", Text("BestTime"));
            Assert.Equal(string.Format(".{0:000}", Level.Score.Milliseconds), Text("Milliseconds"));

            // The bonus count starts 2 s after the win; a double tap makes the rest run at once.
            Wait(1.5f);
            Click("WinUi");
            Click("WinUi");
            Wait(1f);
            // After the skipped bonus count, EndBonus holds six children and every big chevron
            // image is white.
            Assert.Equal(6, Find("EndBonus").transform.childCount);
            Assert.All(Find("BigChevrons").GetComponentsInChildren<Image>(), image => Assert.Equal(Color.white, image.color));
            Assert.True(Active("LeaderboardButton"));
            // Next leads from level 1-1 to 1-2 and closes the win screen.
            Click("NextButton");
            Wait(0.1f);
            Assert.Equal("1-2", Text("LevelHeader"));
            Assert.False(Active("WinUi"));
        }

        [Theory]
        [InlineData(35f, 3, 2, 3)]
        [InlineData(35.5f, 2, 3, 3)]
        [InlineData(45f, 2, 0, 2)]
        [InlineData(45.5f, 1, 0, 1)]
        [InlineData(99f, 1, 0, 1)]
        public void ParTimesGiveTheBigChevronsAndTheBestIsKept(float seconds, int chevrons, int stored, int kept)
        {
            // The stored score is kept under "Score-stage-level". The kept value is the higher of
            // the stored and earned values. For example, 35.5 s earns 2, but a stored 3 stays.
            PlayerPrefs.SetInt("Score-1-5", stored);
            WinAfter(1, 5, seconds);
            // The par bounds show at the inputs: 35 s earns 3 and 35.5 s earns 2; 45 s earns 2 and
            // 45.5 s earns 1.
            Assert.Equal(15, Level.ScoreBonus);
            Assert.Equal(chevrons, Level.BigChevronScore);
            Assert.Equal(kept, Settings.GetLevelScore(1, 5));
        }

        [Fact]
        public void BestTimeIsStoredOnlyWhenLowerAndAMissedPixelGivesNoBonus()
        {
            // Best times are in milliseconds: 500 is shown as "0.500s".
            PlayerPrefs.SetInt("BestTime-1-1", 500);
            PlayLevel(1, 1);
            // Moving the floating pixel to column 0 takes it out of the wing's path, so no bonus
            // is given.
            Engine.Set(Level.Goal.GridDisplay, "_floatingPixel", 0);
            Engine.Set(Level.Goal.GridDisplay, "_floatingPixelTimer", 100f);
            Assert.True(WaitUntil(() => Active("WinUi"), 20f));
            Assert.False(Level.FloatingPixelBonus);
            Assert.Equal(15, Level.ScoreBonus);
            Assert.False(Level.NewBestTime);
            Assert.Equal(500, Settings.GetBestLevelTime(1, 1));
            // The slower run leaves the stored best unchanged and shows it instead of "NEW BEST
            // TIME".
            Assert.Equal("BEST TIME: 0.500s", Text("BestTime"));

            // 15.5 s minus the 15 s bonus is 500 ms, equal to the stored best, and an equal time
            // is not a new best. At 15.25 s the result is 250 ms, which is lower and so is stored.
            WinAfter(1, 1, 15.5f);
            Assert.False(Level.NewBestTime);
            WinAfter(1, 1, 15.25f);
            Assert.True(Level.NewBestTime);
            Assert.Equal(250, Settings.GetBestLevelTime(1, 1));
        }

        [Theory]
        [InlineData(17, false)]
        [InlineData(18, true)]
        public void TheNextStageUnlocksAtTwentyChevrons(int earned, bool unlocked)
        {
            // Earned chevrons are spread over levels 2 and up, at most 3 each. For example, 17
            // gives 3, 3, 3, 3, 3, 2 on levels 2 to 7.
            for (int level = 2; earned > 0; level++, earned -= 3) PlayerPrefs.SetInt("Score-1-" + level, System.Math.Min(3, earned));
            WinAfter(1, 1, 36f);
            // Unlocking depends on those stored chevrons plus what the win at 36 s adds: 17 stays
            // locked and 18 unlocks.
            Assert.Equal(unlocked, Level.NextStageUnlocked);
            Assert.Equal(unlocked, Settings.IsStageUnlocked(2));
            Assert.Equal(unlocked, Logged("Unlocked Stage 2"));
        }

        [Theory]
        [InlineData(1, false, "1-10")]
        [InlineData(1, true, "2-1")]
        [InlineData(5, false, "5-10")]
        public void NextAfterLevelTenGoesOnOrToTheMenu(int stage, bool nextUnlocked, string next)
        {
            // The unlock flag for the next stage is stored as 1 or 0 under "Stage-Unlocked-n".
            PlayerPrefs.SetInt("Stage-Unlocked-" + (stage + 1), nextUnlocked ? 1 : 0);
            FallOntoGoal(stage, 10);
            Click("NextButton");
            Wait(1.5f);
            // When the next stage is locked, the level name stays on level 10 and the main menu
            // opens instead.
            Assert.Equal(next, Level.LevelName);
            Assert.Equal(!nextUnlocked, Active("MainMenu"));
            Assert.Equal(stage == 1 && !nextUnlocked, Active("LevelsPage"));
            // The ?? "" guards a null message. After stage 5 the message ends in "!", and after
            // stage 1 it does not.
            if (!nextUnlocked) Assert.Equal(stage == 5, ((string)Get(Find<MenuGridScript>("MenuGrid"), "_message") ?? "").EndsWith("!"));
        }

        [Fact]
        public void MusicFollowsTheStageAndTheMenuMutesTheGame()
        {
            StartGame();
            var music = Game.Instance.Audio.BackgroundAudioSource;
            // On the menu, the game group is muted at -80 dB while music and sound sit at 0 dB.
            Assert.Equal(-80f, Mixer("GameVolume"));
            Assert.Equal(0f, Mixer("MusicVolume"));
            Assert.Equal(0f, Mixer("SoundVolume"));
            Click("PlayButton");
            Wait(0.5f);
            Assert.Equal(0f, Mixer("GameVolume"));
            // The double tap in play must reach the powerup sound before the menu mutes the game
            // group again.
            Click("InputPanel");
            Click("InputPanel");
            Assert.True(Source("ChevronPowerup").isPlaying);
            Click("MenuButton");
            Assert.Equal(-80f, Mixer("GameVolume"));

            Assert.Equal("Stage-1", music.clip.name);
            PlayLevel(2, 1);
            // A new stage fades the music: at 0.25 s the old clip still plays below full volume,
            // and by 0.75 s the Stage-2 clip has taken over.
            Wait(0.25f);
            Assert.Equal("Stage-1", music.clip.name);
            Assert.InRange(music.volume, 0.01f, 0.9f);
            Wait(0.5f);
            Assert.Equal("Stage-2", music.clip.name);
            Assert.True(music.isPlaying);
            Wait(0.5f);
            Assert.Equal(1f, music.volume);
            var playing = music.time;
            // Another level in the same stage keeps the clip running without a new fade; its time
            // only moves forward.
            PlayLevel(2, 2);
            Wait(0.25f);
            Assert.Equal(1f, music.volume);
            Assert.True(music.time > playing);
        }

        [Fact]
        public void MixerVolumesAreInDecibelsAndZeroVolumesSilence()
        {
            PlayLevel(1, 1);
            var audio = Game.Instance.Audio;
            Settings.SoundVolume = 0.5f;
            Settings.MusicVolume = 0f;
            audio.UpdateMixerVolumes();
            // A linear 0.5 becomes 20·log10(0.5) ≈ -6.02 dB, compared to 2 decimal places, and 0
            // becomes the -80 dB floor.
            Assert.Equal(-6.02f, Mixer("SoundVolume"), 2);
            Assert.Equal(-80f, Mixer("MusicVolume"));
            audio.PlaySoundEffect(AudioScript.SoundEffect.EndLevelBonus, 1.3f);
            Assert.True(Source("EndLevelBonus").isPlaying);
            Assert.Equal(1.3f, Source("EndLevelBonus").pitch);
            audio.PlayBackgroundMusic(3);
            // With music volume at 0, the track is not started at all.
            Assert.False(audio.BackgroundAudioSource.isPlaying);

            // No UpdateMixerVolumes call comes between the change and the effect, yet the effect
            // does not play.
            Settings.SoundVolume = 0f;
            audio.PlaySoundEffect(AudioScript.SoundEffect.MenuClick);
            Assert.False(Source("MenuClick").isPlaying);
            Settings.MusicVolume = 1f;
            // Stage 1 music starts again once the volume is above zero.
            audio.PlayBackgroundMusic(1);
            Wait(1f);
            Assert.Equal("Stage-1", audio.BackgroundAudioSource.clip.name);
            Assert.True(audio.BackgroundAudioSource.isPlaying);
        }

        [Fact]
        public void ScoresGoToTheLevelsBoardAndLevelTenToTheStageAchievement()
        {
            FallOntoGoal(1, 10);
            Assert.True(Game.Instance.GameService.Enabled);
            Assert.True(Logged("Game service signed in: True"));
            Assert.True(WaitUntil(() => Active("LeaderboardButton"), 10f));
            Click("LeaderboardButton");
            // The leaderboard id is built from stage and level, and the fixed-point score is what
            // gets submitted.
            Assert.True(Logged("PlayGames leaderboard leaderboard_level_1_10: local player " + Level.Score.FixedPointScore));
            Game.Instance.GameService.ShowAchievementsUi();
            // Winning level 10 of stage 1 sets that stage's achievement to 100%.
            Assert.True(Logged("PlayGames achievements: achievement_stage_1 100%"));
            // A reset returns all five stage achievements to 0%.
            Game.Instance.GameService.ResetAchievements();
            Game.Instance.GameService.ShowAchievementsUi();
            Assert.True(Logged("PlayGames achievements: achievement_stage_1 0%, achievement_stage_2 0%, achievement_stage_3 0%, achievement_stage_4 0%, achievement_stage_5 0%"));
        }

        [Fact]
        public void AReplayIsRecordedPausedByTheMenuAndPlayedAfterAWin()
        {
            // Replays record only while this pref is 1.
            PlayerPrefs.SetInt("VideoReplayEnabled", 1);
            PlayLevel(1, 2);
            Assert.True(Everyplay.IsRecording());
            Click("MenuButton");
            // Opening the menu pauses the recording rather than stopping it, and play resumes it.
            Assert.True(Everyplay.IsPaused());
            Click("PlayButton");
            Wait(0.5f);
            Assert.False(Everyplay.IsPaused());
            Assert.True(Everyplay.IsRecording());
            Assert.True(WaitUntil(() => Active("ReplayButton"), 25f));
            // Recording has ended by the time the replay button appears after the win.
            Assert.False(Everyplay.IsRecording());
            Click("ReplayButton");
            // The log names the level and the score's seconds.
            Assert.True(Logged("Everyplay: playing last recording (level=1-2, time=" + Level.Score.Seconds + ")"));
        }

        [Fact]
        public void ReplaySkipsTheFirstLevelAndStopsOnACrashOrWhenTurnedOff()
        {
            PlayerPrefs.SetInt("VideoReplayEnabled", 1);
            PlayLevel(1, 1);
            // Level 1-1 is never recorded, even with replays turned on.
            Assert.False(Everyplay.IsRecording());
            PlayLevel(1, 2);
            Click("MenuButton");
            // Turning replays off while in the menu stops the recording once play resumes.
            Settings.VideoReplayEnabled = false;
            Click("PlayButton");
            Assert.False(Everyplay.IsRecording());

            Settings.VideoReplayEnabled = true;
            PlayLevel(1, 3);
            Engine.Frame();
            Assert.True(Everyplay.IsRecording());
            // Five presses drop all five segments, which crashes the wing and stops the recording.
            for (int i = 0; i < 5; i++) Engine.PressKey(KeyCode.X);
            Assert.True(Active("LoseUi"));
            Assert.False(Everyplay.IsRecording());
        }
    }
}
