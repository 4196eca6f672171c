/*
 * Checks what the 9x9 dot grid on the main menu shows over time. It reads the grid script's
 * private message fields and the display's brightness field by reflection. The stage music is
 * swapped for a steady tone so the music bars light up predictably. The first test waits through
 * the music phase to a scrolling message, then finishes level 5-10 and expects a praise line. The
 * second cuts the message pool down to riddles, checks that the answer follows, and checks that
 * muted music switches the grid to sine waves.
 */
using System.Collections;
using System.Linq;
using Assets.Scripts.Level.Goal;
using Assets.Scripts.Ui.Menu;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The menu dot grid: music bars, scrolling messages and riddles, sine waves, praise.</summary>
    public class MenuGridTests : GameTest
    {
        private static MenuGridScript Grid { get { return Find<MenuGridScript>("MenuGrid"); } }

        private static GridDisplayScript Display { get { return Find<GridDisplayScript>("MenuGridDisplay"); } }

        /// <summary>
        /// Null while no message has been shown. The tests use this to tell when the text phase
        /// starts.
        /// </summary>
        private static string Message { get { return (string)Get(Grid, "_message"); } }

        /// <summary>The lit cells (brightness over 0.5) of each row, bottom row first.</summary>
        private static int[] LitRows()
        {
            var field = (float[,])Get(Display, "_field");
            // Counting the x cells over 0.5 for each y turns the 9x9 field into per-row lit
            // counts.
            return Enumerable.Range(0, 9).Select(y => Enumerable.Range(0, 9).Count(x => field[x, y] > 0.5f)).ToArray();
        }

        /// <summary>The stage music replaced by a 4 s loop of a 1 kHz tone.</summary>
        private void UseTone()
        {
            // 4 s at 44100 samples per second is 176400 samples. A full-scale sine keeps the level
            // steady, and UseResource restores the original clip when the test is disposed.
            var data = new float[44100 * 4];
            for (int i = 0; i < data.Length; i++) data[i] = Mathf.Sin(2f * Mathf.PI * 1000f * i / 44100f);
            var clip = AudioClip.Create("Stage-1", data.Length, 1, 44100, false);
            clip.SetData(data, 0);
            UseResource("Music/Stage-1", clip);
        }

        [Fact]
        public void GridShowsMusicBarsThenAMessageAndPraiseAfterTheGameIsBeaten()
        {
            UseTone();
            StartGame();
            Wait(2f);
            Assert.Equal(GridDisplayScript.DisplayMode.Music, Display.Mode);
            // With the loud tone playing, at least 5 cells of the bottom row must be lit.
            Assert.True(LitRows()[0] >= 5);
            Assert.Null(Message);

            Assert.True(WaitUntil(() => Display.Mode == GridDisplayScript.DisplayMode.MenuText, 29f));
            Assert.NotNull(Message);
            Wait(0.5f);
            var rows = LitRows();
            // Text is drawn on rows 2 to 6 only; rows 0, 1, 7 and 8 must stay dark.
            Assert.True(rows.Skip(2).Take(5).Sum() > 0);
            Assert.Equal(0, rows.Take(2).Sum() + rows.Skip(7).Sum());

            // Playing 5-10 until NextButton appears, then clicking it, returns to the menu, where
            // the grid must show one of the praise lines.
            PlayLevel(5, 10);
            Assert.True(WaitUntil(() => Active("NextButton"), 40f));
            Click("NextButton");
            Wait(1f);
            Assert.Equal(GridDisplayScript.DisplayMode.MenuText, Display.Mode);
            Assert.Contains(Message, new[] { "YOU ARE A WINNER!", "YOU ARE BOSS!", "YOU ARE A SUPERSTAR!", "YOU ARE MY HERO!", "AWESOMENESS!" });
        }

        [Fact]
        public void RiddleAnswerFollowsSoonAndMutedMusicGivesSineWaves()
        {
            UseTone();
            StartGame();
            var pool = (IList)Get(Grid, "_messages");
            // The loop runs backwards so that RemoveAt does not skip the entry after each removed
            // one. Messages without a Conclusion are dropped, and every riddle gets probability
            // 100.
            for (int i = pool.Count - 1; i >= 0; i--)
            {
                var message = pool[i];
                if (message.GetType().GetProperty("Conclusion").GetValue(message) == null) pool.RemoveAt(i);
                else message.GetType().GetProperty("Probability").SetValue(message, 100);
            }
            Assert.True(WaitUntil(() => Message != null, 31f));
            Assert.EndsWith("?", Message);
            var riddle = Get(Grid, "_messageToConclude");
            var answer = (string)riddle.GetType().GetProperty("Conclusion").GetValue(riddle);
            // The expected order is riddle, music, the riddle's Conclusion within 4.6 s, then
            // music again with _animationTimer at about 30.
            Assert.True(WaitUntil(() => Display.Mode == GridDisplayScript.DisplayMode.Music, 20f));
            Assert.True(WaitUntil(() => Message == answer, 4.6f));
            Assert.True(WaitUntil(() => Display.Mode == GridDisplayScript.DisplayMode.Music, 20f));
            Assert.Equal(30f, (float)Get(Grid, "_animationTimer"), 0);

            // With music volume at 0, the next idle phase must show sine waves, and the message
            // must stay the last answer.
            Settings.MusicVolume = 0f;
            Wait(35f);
            Assert.Equal(GridDisplayScript.DisplayMode.SinWaves, Display.Mode);
            Assert.Equal(answer, Message);
            Assert.Equal(30f, (float)Get(Grid, "_animationTimer"), 0);
            var field = (float[,])Get(Display, "_field");
            // A traced wave lights one or two cells over 0.9 in every column.
            for (int x = 0; x < 9; x++) Assert.InRange(Enumerable.Range(0, 9).Count(y => field[x, y] > 0.9f), 1, 2);
        }
    }
}
