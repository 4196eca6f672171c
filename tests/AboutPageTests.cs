/*
 * Drives the about page from the main menu the way a player would. Each test seeds prefs, opens
 * the page, then clicks the page arrows, the download button and single characters of the INFO
 * text, and checks the captured log for the URL or service call each click produced. The first
 * test walks forward to the INFO page and confirms a progress reset. The second disables the game
 * service, walks backward so the pages wrap around, and takes the cancel paths. Both rely on the
 * base class collecting log lines, which Logged searches.
 */
using Assets.Scripts;
using Assets.Scripts.Ui.Menu;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>The about page, its screenshot cube, download button and credit links.</summary>
    public class AboutPageTests : GameTest
    {
        /// <summary>
        /// The one-second waits let start-up and then the page transition run before anything is
        /// clicked or asserted.
        /// </summary>
        private static void OpenAbout()
        {
            StartGame();
            Wait(1f);
            Click("AboutButton");
            Wait(1f);
        }

        /// <summary>Clicks a character of the INFO text: 10x20 cells from the top-left of its 900x1000 rect.</summary>
        private static void ClickText(int line, int column) { Click("PageContent", -445f + column * 10f, 490f - line * 20f); }

        /// <summary>
        /// Assert.Same compares this texture with a Resources asset by reference, which tells which
        /// screenshot the cube face is showing.
        /// </summary>
        private static Texture FaceTexture() { return Find<MeshRenderer>("Face1").material.mainTexture; }

        [Fact]
        public void AboutPageCyclesPagesAndFollowsLinks()
        {
            // A saved score for level 1-1 gives the later reset something to clear: GetLevelScore
            // must drop from 3 to 0.
            PlayerPrefs.SetInt("Score-1-1", 3);
            OpenAbout();
            Assert.Contains("Build airplanes", Find<TextMeshProUGUI>("PageContent").text);
            Assert.Same(Resources.Load<Sprite>("Menu/About/IconSimplePlanes"), Find<Image>("PageIcon").sprite);
            Assert.False(Active("PageName"));
            Assert.Same(Resources.Load("Menu/About/SimplePlanes-1"), FaceTexture());
            // On the first page the cube is expected to rest at local (0, 2, 0).
            Assert.Equal(new Vector3(0f, 2f, 0f), Find("ScreenshotCube(Clone)").transform.localPosition);
            Click("DownloadButton");
            Assert.True(Logged("OpenURL: https://play.google.com/store/apps/details?id=com.dorteria.SimplePlanes&hl=en"));

            // A tenth of a second after Next, the cube is still sliding (x past 1). One second
            // later exactly one cube clone exists, back at x 0 and showing the next screenshot, so
            // a page change does not leave extra cubes behind.
            Click("NextPage");
            Wait(0.1f);
            Assert.True(Find("ScreenshotCube(Clone)").transform.localPosition.x > 1f);
            Wait(1f);
            Assert.Single(Engine.AllObjects, go => go.name == "ScreenshotCube(Clone)");
            Assert.Same(Resources.Load("Menu/About/SimpleRockets-1"), FaceTexture());
            Assert.Equal(0f, Find("ScreenshotCube(Clone)").transform.localPosition.x, 3);
            Click("DownloadButton");
            Assert.True(Logged("OpenURL: https://play.google.com/store/apps/details?id=com.dorteria.simplerockets&hl=en"));

            Click("NextPage");
            Wait(1f);
            // Once INFO is shown, the icon, the download button and the cube are all expected to
            // be inactive.
            Assert.Equal("INFO", Find<TextMeshProUGUI>("PageName").text);
            Assert.False(Active("PageIcon"));
            Assert.False(Active("DownloadButton"));
            Assert.False(Active("ScreenshotCube(Clone)"));
            // ClickText(2, 3) targets (-445 + 30, 490 - 40) = (-415, 450) in the page rect.
            ClickText(2, 3);
            Assert.True(Logged("OpenURL: http://studio.example/person/sam-porter"));
            ClickText(13, 20);
            Assert.True(Logged("OpenURL: https://creativecommons.org/licenses/by-sa/4.0/deed.en_US"));
            ClickText(19, 5);
            Assert.True(Logged("PlayGames achievements"));
            ClickText(16, 5);
            Wait(0.1f);
            Assert.Equal("Reset Progress", Find<PopupDialogScript>("PopupDialog(Clone)").HeaderText);
            Click("OkButton");
            Wait(0.1f);
            Assert.Equal(0, Settings.GetLevelScore(1, 1));
            Assert.False(Active("MainMenu"));
            Assert.True(Active("Level"));
            // The special link targets must be handled inside the game and never reach the OpenURL
            // log.
            Assert.False(Logged("OpenURL: ResetProgress"));
            Assert.False(Logged("OpenURL: Achievements"));
        }

        [Fact]
        public void PagesWrapAndSpecialLinksAreCancelled()
        {
            PlayerPrefs.SetInt("Score-1-1", 3);
            // The game is loaded first so that its GameService exists and can be switched off by
            // reflection. With the service off, the INFO text must leave out the achievements
            // entry.
            Game.Load();
            typeof(GameService).GetProperty("Enabled").SetValue(Game.Instance.GameService, false);
            OpenAbout();
            Wait(3f);
            // After three seconds on the first page, the idle cube is expected at a y rotation of
            // 270 degrees.
            Assert.Equal(270f, Find("ScreenshotCube(Clone)").transform.localRotation.eulerAngles.y, 1);

            // Prev from the first page wraps around to INFO.
            Click("PrevPage");
            Wait(1f);
            Assert.Equal("INFO", Find<TextMeshProUGUI>("PageName").text);
            Assert.DoesNotContain("Achievements", Find<TextMeshProUGUI>("PageContent").text);
            Assert.False(Active("ScreenshotCube(Clone)"));
            // With the service disabled, neither of these clicks may log an OpenURL.
            ClickText(3, 3);
            ClickText(16, 30);
            Assert.False(Logged("OpenURL"));
            // Cancel on the reset popup closes it, keeps the score at 3 and leaves the about page
            // open.
            ClickText(16, 5);
            Click("CancelButton");
            Wait(0.1f);
            Assert.False(Active("PopupDialog(Clone)"));
            Assert.False(Logged("OpenURL"));
            Assert.Equal(3, Settings.GetLevelScore(1, 1));
            Assert.True(Active("AboutPage"));

            // Next from INFO wraps back to the first page. Clicking AboutButton again closes the
            // page and removes the cube.
            Click("NextPage");
            Wait(1f);
            Assert.Contains("Build airplanes", Find<TextMeshProUGUI>("PageContent").text);
            Click("AboutButton");
            Wait(1f);
            Assert.False(Active("AboutPage"));
            Assert.False(Active("ScreenshotCube(Clone)"));
        }
    }
}
