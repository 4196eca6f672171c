/*
 * Controls the in-game menu. ShowMenu pauses any video recording, mutes game audio, freezes
 * Time.timeScale and fades the menu in, showing the grid once visible; CloseMenu resumes or stops
 * the recording, raises MenuClosed, restores audio and unfreezes time after the fade. Start
 * subscribes every child button to one handler with two states: the main list, or one button
 * raised as a header with its page open, which is left by clicking that header or pressing Escape.
 * The play button closes the menu, and Escape on the main list opens a quit confirmation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Ui.Menu {
    public class MenuScript : MonoBehaviour {
        private CanvasGroup _canvasGroup;

        private List<MenuButtonScript> _buttons = new List<MenuButtonScript>();

        /// <summary>
        /// Button currently raised as the header with its page shown; null while the main list is
        /// showing. Escape handling and clicks both branch on it.
        /// </summary>
        private MenuButtonScript _headerButton;

        /// <summary>
        /// Remembered when a button is raised so going back knows whether to fade the logo in
        /// again.
        /// </summary>
        private bool _hideLogo;

        [SerializeField]
        private MenuButtonScript _levelMenuButton;

        [SerializeField]
        private Image _logoImage;

        [SerializeField]
        private GameObject _mainButtons;

        [SerializeField]
        private MenuGridScript _menuGrid;

        [SerializeField]
        private MenuButtonScript _playButton;

        /// <summary>
        /// This flag and _showLevelMenuOnStart are set by ShowMenu but read only in Start, so they
        /// apply to the showing that first activates the menu.
        /// </summary>
        private bool _playerBeatGame;

        private bool _showingExitPopup;

        private bool _showLevelMenuOnStart;

        /// <summary>
        /// A recording paused by ShowMenu is resumed when replay is enabled and stopped otherwise.
        /// </summary>
        public void CloseMenu() {
            if (Everyplay.IsPaused()) {
                if (Game.Instance.UserSettings.VideoReplayEnabled) {
                    Everyplay.ResumeRecording();
                } else {
                    Everyplay.StopRecording();
                }
            }

            FadeOut();
        }

        public void ShowMenu(float duration = 0.25f, bool showLevelMenuOnStart = false, bool playerJustBeatGame = false) {
            if (Everyplay.IsRecording()) {
                Everyplay.PauseRecording();
            }

            _playerBeatGame = playerJustBeatGame;
            _showLevelMenuOnStart = showLevelMenuOnStart;
            FadeIn(duration);
        }

        protected virtual void Awake() {
            _canvasGroup = GetComponent<CanvasGroup>();
            _canvasGroup.alpha = 0;
        }

        protected virtual void Start() {
            // Activated first because GetComponentsInChildren skips inactive objects, so the main
            // buttons must be active to be found.
            _mainButtons.SetActive(true);

            var buttons = GetComponentsInChildren<MenuButtonScript>();
            foreach (var button in buttons) {
                _buttons.Add(button);

                button.Clicked += OnMenuButtonClicked;
            }

            // The beat message takes precedence over opening the level menu.
            if (_playerBeatGame) {
                _menuGrid.DisplayBeatMessage();
            } else if (_showLevelMenuOnStart) {
                StartCoroutine(ShowLevelMenuOnStart());
            }
        }

        protected virtual void Update() {
            // Escape either goes back from an open page or, on the main list, opens the quit
            // dialog; the flag blocks a second dialog until Closed resets it.
            if (Input.GetKeyUp(KeyCode.Escape)) {
                if (_headerButton != null) {
                    // try to go back
                    OnMenuButtonClicked(_headerButton);
                } else if (!_showingExitPopup) {
                    // open exit confirmation
                    _menuGrid.Hide();
                    _showingExitPopup = true;

                    var popup = PopupDialogScript.Create(GetComponentInParent<Canvas>());
                    popup.HeaderText = "Quit Aero Effect";
                    popup.ContentText = "Please, confirm that you want to exit the game.";
                    popup.OkayClicked += x => { Application.Quit(); };
                    popup.Closed += x => {
                                        _showingExitPopup = false;
                                        _menuGrid.Show();
                                    };
                }
            }
        }

        private void FadeIn(float duration = 0.25f) {
            Game.Instance.Audio.EnableGameAudio(false);
            // Freezing time pauses gameplay; the menu tweens use SetUpdate(true) so they still
            // run.
            Time.timeScale = 0;
            gameObject.SetActive(true);
            // Alpha is reset so the fade always starts from transparent; the grid is shown only
            // once fully visible.
            _canvasGroup.alpha = 0;
            DOTween.To(() => _canvasGroup.alpha, a => _canvasGroup.alpha = a, 1, duration).SetUpdate(true).OnComplete(() => { _menuGrid.Show(); });
        }

        private void FadeOut() {
            if (MenuClosed != null) {
                // MenuClosed is raised before the fade starts, while Time.timeScale returns to 1
                // only when the 0.25 s fade completes.
                MenuClosed(this, new EventArgs());
            }

            Game.Instance.Audio.EnableGameAudio(true);
            DOTween.To(() => _canvasGroup.alpha, a => _canvasGroup.alpha = a, 0, 0.25f).SetUpdate(true).OnComplete(() => {
                                                                                                                       gameObject.SetActive(false);
                                                                                                                       Time.timeScale = 1;
                                                                                                                   });
            _menuGrid.Hide();
        }

        /// <summary>
        /// With no header, the play button closes the menu and any other button is raised to the
        /// top while the rest fade out. With a header set, only a click on that header acts,
        /// reversing the expansion; clicks on other buttons are ignored.
        /// </summary>
        private void OnMenuButtonClicked(MenuButtonScript menuButton) {
            if (_headerButton == null) {
                if (menuButton == _playButton) {
                    // close the menu
                    CloseMenu();
                } else {
                    // disable all buttons except for this one
                    _headerButton = menuButton;
                    _hideLogo = _headerButton.HideLogo;

                    if (_hideLogo) {
                        // fade out title (if applicable)
                        DOTween.To(() => _logoImage.color.a, x => _logoImage.color = new Color(1, 1, 1, x), 0, 0.25f).SetUpdate(true);
                        // The target y values are anchored positions passed to AnimateToTop, which
                        // shows the page when the slide ends.
                        _headerButton.AnimateToTop(-100);
                    } else {
                        _headerButton.AnimateToTop(-475);
                    }

                    foreach (var b in _buttons) {
                        if (b != _headerButton) {
                            b.FadeOut();
                        }
                    }

                    // shutdown grid display
                    _menuGrid.Hide();
                }
            } else {
                if (_headerButton == menuButton) {
                    // go back
                    if (_hideLogo) {
                        // fade in title (if applicable)
                        _hideLogo = false;
                        DOTween.To(() => _logoImage.color.a, x => _logoImage.color = new Color(1, 1, 1, x), 1, 0.25f).SetUpdate(true);
                    }

                    _headerButton.AnimateToOriginalPosition();

                    foreach (var b in _buttons) {
                        if (b != _headerButton) {
                            b.FadeIn();
                        }
                    }

                    _menuGrid.Show();

                    // Cleared last so the handler returns to its main-list state only after the
                    // restore steps have started.
                    _headerButton = null;
                }
            }
        }

        private IEnumerator ShowLevelMenuOnStart() {
            // Deferring the click to the end of the frame lets the buttons' Start methods cache
            // their transform and start position before the level button is animated.
            yield return new WaitForEndOfFrame();
            OnMenuButtonClicked(_levelMenuButton);
        }

        public event EventHandler MenuClosed;
    }
}
