/*
 * Checks the level select page reached from the main menu. Prefs are seeded with scores, unlocked
 * stages and a last-played level before the game starts. The tests then read the stage title, the
 * progress text, the fill bar width, and the chevron and square colours. Stages are switched with
 * the left arrow or with drags on the page. The first test also checks that a locked stage reacts
 * to a level click by scaling its lock icon instead of loading, and that a level of an unlocked
 * stage starts play.
 */
using Assets.Scripts;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>The level select page.</summary>
    public class LevelSelectTests : GameTest
    {
        /// <summary>
        /// Returns the Image colour of one named child (a chevron or the square) of a level button.
        /// Callers compare it with the stage colour or half of it.
        /// </summary>
        private static Color Color(string level, string part) { return Find(level).transform.Find(part).GetComponent<Image>().color; }

        /// <summary>
        /// The fill is read as the bar's width. For example, the first test expects 400 * 4 / 30
        /// for 4 of 30 stars.
        /// </summary>
        private static float Fill() { return ((RectTransform)Find("ProgressFill").transform).sizeDelta.x; }

        private static void OpenLevels()
        {
            StartGame();
            Wait(1f);
            Click("LevelsButton");
            Wait(1f);
        }

        [Fact]
        public void LevelSelectShowsStagesAndLoadsAnUnlockedLevel()
        {
            // Three stars on level 2 and one on level 5 make 4 of 30, shown as 4/30.
            PlayerPrefs.SetInt("Score-1-2", 3);
            PlayerPrefs.SetInt("Score-1-5", 1);
            OpenLevels();
            var cyan = Game.Instance.GetStageColor(1);
            Assert.Equal("STAGE-1", Text("StagesText"));
            Assert.Equal("4/30", Text("ProgressText"));
            Assert.True(Active("UnlockHint"));
            Assert.Equal(400f * 4 / 30, Fill(), 2);
            Assert.Equal("2", Find("Level2").GetComponentInChildren<TextMeshProUGUI>().text);
            // A lit chevron takes the full stage colour and an unlit one half of it. Level 1,
            // which has no score, gets a half-colour square.
            Assert.Equal(cyan, Color("Level2", "Chevron3"));
            Assert.Equal(cyan, Color("Level5", "Chevron1"));
            Assert.Equal(cyan * 0.5f, Color("Level5", "Chevron2"));
            Assert.Equal(cyan * 0.5f, Color("Level1", "Square"));

            // Left from stage 1 wraps to stage 5, which is locked: progress is hidden and the
            // squares turn a dim grey. A single StageMenu clone shows that switching does not pile
            // up menus.
            Click("LeftArrow");
            Wait(1f);
            Assert.Equal("STAGE-5", Text("StagesText"));
            Assert.True(Active("StageLocked"));
            Assert.False(Active("StageProgress"));
            Assert.Single(Engine.AllObjects, go => go.name == "StageMenu(Clone)");
            Assert.Equal(new Color(0.25f, 0.25f, 0.25f, 0.25f), Color("Level1", "Square"));
            // Clicking a level of a locked stage only plays the click sound and briefly scales
            // StageLocked above 1.1, back to 1 by 0.6 s.
            Click("Level1");
            Assert.True(Find<AudioSource>("MenuClick").isPlaying);
            Wait(0.1f);
            Assert.True(Find("StageLocked").transform.localScale.x > 1.1f);
            Wait(0.5f);
            Assert.Equal(1f, Find("StageLocked").transform.localScale.x);
            Assert.True(Active("LevelsPage"));

            // A drag of -300 in x goes forward from stage 5 to stage 1.
            Engine.Drag(Find("LevelsPage"), new Vector2(-300f, 20f));
            Wait(1f);
            Assert.Equal("STAGE-1", Text("StagesText"));
            // Starting level 3 must hide the menu, show the header 1-3 and run at time scale 1,
            // which means unpaused.
            Click("Level3");
            Wait(0.1f);
            Assert.False(Active("MainMenu"));
            Assert.Equal("1-3", Find<TextMeshPro>("LevelHeader").text);
            Assert.Equal(1f, Time.timeScale);
        }

        [Fact]
        public void SwipesAndProgressFollowTheirRules()
        {
            // Seven three-star levels in stage 1, one star in stage 5, and unlocks for stages 2
            // and 5. With LastLevel set to 2,4, the page opens on stage 2.
            for (int l = 1; l <= 7; l++) PlayerPrefs.SetInt("Score-1-" + l, 3);
            PlayerPrefs.SetInt("Score-5-1", 1);
            PlayerPrefs.SetInt("Stage-Unlocked-2", 1);
            PlayerPrefs.SetInt("Stage-Unlocked-5", 1);
            PlayerPrefs.SetString("LastLevel", "2,4");
            OpenLevels();
            Assert.Equal("STAGE-2", Text("StagesText"));
            Assert.Equal("0/30", Text("ProgressText"));
            // At 0/30 the fill object is inactive rather than drawn with zero width.
            Assert.False(Active("ProgressFill"));
            Assert.True(Active("UnlockHint"));

            // A mostly vertical drag and a short horizontal one of 90 must both leave the stage
            // unchanged.
            Engine.Drag(Find("LevelsPage"), new Vector2(30f, -300f));
            Engine.Drag(Find("LevelsPage"), new Vector2(90f, 0f));
            Wait(1f);
            Assert.Equal("STAGE-2", Text("StagesText"));

            // Dragging +300 moves back to stage 1, where 7 levels times 3 stars give 21/30 and a
            // width of 400 * 21 / 30 = 280.
            Engine.Drag(Find("LevelsPage"), new Vector2(300f, 0f));
            Wait(1f);
            Assert.Equal("21/30", Text("ProgressText"));
            Assert.False(Active("UnlockHint"));
            Assert.Equal(280f, Fill(), 2);

            // Another +300 wraps back to stage 5. There one star gives 1/30 with an expected width
            // of 35, and lit chevrons use stage 5's colour.
            Engine.Drag(Find("LevelsPage"), new Vector2(300f, 0f));
            Wait(1f);
            Assert.Equal("STAGE-5", Text("StagesText"));
            Assert.Equal("1/30", Text("ProgressText"));
            Assert.False(Active("UnlockHint"));
            Assert.Equal(35f, Fill(), 2);
            Assert.Equal(Game.Instance.GetStageColor(5), Color("Level1", "Chevron1"));
        }
    }
}
