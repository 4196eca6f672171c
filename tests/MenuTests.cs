/*
 * Walks the pause menu from a fresh start through play, pausing by Escape and by the menu button,
 * the levels and about pages, and the quit popup. At each step it checks the time scale, the
 * GameVolume mixer value and the header buttons' heights. Pausing is expected to give time scale 0
 * and GameVolume -80; resuming gives 1 and 0. Escape acts as back: it closes an open page first,
 * and only on the bare menu does it open the quit popup, where OK sets the engine's quit flag.
 */
using Assets.Scripts;
using Assets.Scripts.Ui.Menu;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The pause menu, its header buttons and pages, and the quit popup.</summary>
    public class MenuTests : GameTest
    {
        /// <summary>
        /// The header buttons are placed by anchored y. The test expects -100 for the active page's
        /// button, -300 for About at rest, and -475 for Levels while its page is open.
        /// </summary>
        private static float Y(string name) { return ((RectTransform)Find(name).transform).anchoredPosition.y; }

        [Fact]
        public void MenuPausesOpensPagesAndAsksBeforeQuitting()
        {
            StartGame();
            Wait(1f);
            Click("PlayButton");
            Wait(0.5f);
            Assert.False(Active("MainMenu"));
            Assert.True(Active("Level"));
            Assert.Equal(1f, Time.timeScale);
            Assert.Equal(0f, Mixer("GameVolume"));

            Engine.PressKey(KeyCode.Escape);
            Wait(0.6f);
            Assert.True(Active("MainMenu"));
            Assert.False(Active("PopupDialog(Clone)"));
            Assert.Equal(0f, Time.timeScale);
            Assert.Equal(-80f, Mixer("GameVolume"));
            // While paused, the grid camera must sit at local y 0.
            Assert.Equal(0f, Find("GridCamera").transform.localPosition.y, 3);
            Click("PlayButton");
            Wait(0.5f);
            Assert.False(Active("MainMenu"));
            Assert.Equal(1f, Time.timeScale);

            // The in-game menu button pauses just as Escape does.
            Click("MenuButton");
            Wait(0.5f);
            Assert.Equal(0f, Time.timeScale);
            // Opening the levels page hides Play, About and the grid and moves the Levels button
            // down. The logo stays fully visible.
            Click("LevelsButton");
            Wait(0.5f);
            Assert.True(Active("LevelsPage"));
            Assert.True(Active("LevelsButtonBack"));
            Assert.False(Active("PlayButton"));
            Assert.False(Active("AboutButton"));
            Assert.False(Active("MenuGrid"));
            Assert.Equal(-475f, Y("LevelsButton"));
            Assert.Equal(1f, Find<UnityEngine.UI.Image>("Logo").color.a);
            Click("LevelsButton");
            Wait(0.6f);
            Assert.False(Active("LevelsPage"));
            Assert.True(Active("PlayButton"));
            Assert.True(Active("MenuGrid"));
            Assert.Equal(-100f, Y("LevelsButton"));

            // The about page, unlike the levels page, fades the logo to alpha 0. Escape restores
            // it without opening the quit popup.
            Click("AboutButton");
            Wait(0.5f);
            Assert.True(Active("AboutPage"));
            Assert.Equal(-100f, Y("AboutButton"));
            Assert.Equal(0f, Find<UnityEngine.UI.Image>("Logo").color.a);
            Engine.PressKey(KeyCode.Escape);
            Wait(0.6f);
            Assert.False(Active("AboutPage"));
            Assert.Equal(-300f, Y("AboutButton"));
            Assert.Equal(1f, Find<UnityEngine.UI.Image>("Logo").color.a);
            Assert.False(Active("PopupDialog(Clone)"));

            Engine.PressKey(KeyCode.Escape);
            Wait(0.2f);
            var popup = Find<PopupDialogScript>("PopupDialog(Clone)");
            Assert.StartsWith("Quit ", popup.HeaderText);
            Assert.False(Active("MenuGrid"));
            // A second Escape while the popup is up must not open another one.
            Engine.PressKey(KeyCode.Escape);
            Assert.Single(Engine.AllObjects, go => go.name == "PopupDialog(Clone)");
            Click("CancelButton");
            Wait(0.5f);
            Assert.False(Active("PopupDialog(Clone)"));
            Assert.True(Active("MenuGrid"));
            Assert.False(Engine.QuitRequested);

            Engine.PressKey(KeyCode.Escape);
            Click("OkButton");
            Assert.True(Engine.QuitRequested);
        }
    }
}
