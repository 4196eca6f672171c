/*
 * Drives the grid display behind the menu, alternating between an audio visualizer phase and a
 * scrolling text message. While _animationTimer is positive and music is audible, Update feeds
 * spectrum data from the background audio to the grid and counts down on unscaled time; on expiry
 * it fetches the next message. In the text phase the message scrolls left one column every 0.065
 * s, and once it has fully left the grid the visualizer timer is reset. Messages are drawn without
 * replacement from a list rebuilt when empty, each passing a percentage roll and an optional
 * condition, and riddles queue their answer as the following message. Show and Hide slide the
 * camera down into place or up out of view.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Level.Goal;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Ui.Menu {
    public class MenuGridScript : MonoBehaviour {
        private Tweener _animation;

        private AudioSpectrumAnalyzer _analyzer = new AudioSpectrumAnalyzer(128, 9);

        /// <summary>
        /// Seconds of visualizer phase left; positive means visualizer, zero or below means
        /// scrolling text. Starting at 30 opens the menu on the visualizer.
        /// </summary>
        private float _animationTimer = 30;
        /// <summary>
        /// Scales the next visualizer phase. A riddle sets it to 0.15, so its answer follows after
        /// 30 * 0.15 = 4.5 s, then it returns to 1.
        /// </summary>
        private float _animationTimerMultiplier = 1;
        private Vector3 _cameraHiddenPosition;
        private Vector3 _cameraStartPosition;

        [SerializeField]
        private Camera _camera;

        /// <summary>
        /// Grid column of the first character. It starts at 14 and drops by one each step, so text
        /// enters from the right and moves left.
        /// </summary>
        private int _drawX = 14;

        [SerializeField]
        private GridDisplayScript _gridDisplay;

        /// <summary>
        /// Entries are removed as they are drawn, whether shown or not, and the list is rebuilt
        /// once empty.
        /// </summary>
        private List<Message> _messages = new List<Message>();

        private string _message;
        /// <summary>
        /// Riddle whose Conclusion is returned by the next GetNextMessage call.
        /// </summary>
        private Message _messageToConclude;
        /// <summary>
        /// Countdown to the next one-column scroll step.
        /// </summary>
        private float _timer;

        /// <summary>
        /// Random.Range(0, 100) yields 0 to 99, so each of the five lines has a 20 in 100 chance; a
        /// roll of 45 picks the third. Zeroing the timer sends Update straight into the text phase.
        /// </summary>
        public void DisplayBeatMessage() {
            _drawX = 14;
            _gridDisplay.Mode = GridDisplayScript.DisplayMode.MenuText;

            int chance = UnityEngine.Random.Range(0, 100);
            if (chance < 20) {
                _message = "YOU ARE A WINNER!";
            } else if (chance < 40) {
                _message = "YOU ARE BOSS!";
            } else if (chance < 60) {
                _message = "YOU ARE A SUPERSTAR!";
            } else if (chance < 80) {
                _message = "YOU ARE MY HERO!";
            } else {
                _message = "AWESOMENESS!";
            }

            _animationTimer = 0;
        }

        /// <summary>
        /// Any running camera tween is killed first so two tweens never fight over the camera;
        /// deactivation after the 0.1 s slide also stops Update.
        /// </summary>
        public void Hide() {
            KillAnimation();
            _animation = DOTween.To(() => _camera.transform.localPosition, p => _camera.transform.localPosition = p, _cameraHiddenPosition, 0.1f).SetUpdate(true).SetEase(Ease.OutCubic)
                                   .OnComplete(() => {
                                                   gameObject.SetActive(false);
                                               });
        }

        /// <summary>
        /// The object is activated so Update runs, and the camera is snapped to the hidden position
        /// so the slide always starts from there, even after an interrupted Hide.
        /// </summary>
        public void Show() {
            KillAnimation();

            gameObject.SetActive(true);
            _camera.transform.localPosition = _cameraHiddenPosition;
            _animation = DOTween.To(() => _camera.transform.localPosition, p => _camera.transform.localPosition = p, _cameraStartPosition, 0.25f).SetUpdate(true).SetEase(Ease.OutCubic);
        }

        /// <summary>
        /// Text is a function evaluated only when the message is drawn. Probability is a percent
        /// compared with a 0 to 99 roll; a null condition means always eligible; a non-null
        /// conclusion makes a two-part riddle.
        /// </summary>
        private void AddMessage(Func<string> text, int probability, Func<bool> condition = null, string conclusion = null) {
            var m = new Message();
            m.Text = text;
            m.Probability = probability;
            m.Condition = condition;
            m.Conclusion = conclusion;

            _messages.Add(m);
        }

        private void Awake() {
            _cameraStartPosition = _camera.transform.localPosition;
            // Hidden position is 2 units above the start; both are taken in Awake, before Show or
            // Hide can use them.
            _cameraHiddenPosition = _cameraStartPosition + Vector3.up * 2;

            BuildMessageList();
        }

        private void BuildMessageList() {
            // The lambdas capture us and read the settings when a message is drawn, not when the
            // list is built.
            var us = Game.Instance.UserSettings;

            AddMessage(() => "What has an eye but cannot see?", 10, null, "A needle");
            AddMessage(() => "What gets wetter the more it dries?", 10, null, "A towel");
            AddMessage(() => "What kind of room has no doors?", 10, null, "A mushroom");
            AddMessage(() => "What gets broken without being held?", 10, null, "A promise");
            AddMessage(() => "What has a head and a tail but no body?", 10, null, "A coin");

            AddMessage(() => "Spiders living in a blind person's home have really hit the lottery.", 5);
            AddMessage(() => "5 is like an honorary even number.", 10);
            AddMessage(() => "Car keys travel farther than cars.", 10);
            AddMessage(() => "Sneezing is like using sonar to find polite people.", 10);
            AddMessage(() => "Most of the sky is actually below your feet.", 10);
            AddMessage(() => "Cup holders are just cup cups.", 10);
            AddMessage(() => "I have a step ladder. I never knew my real ladder.", 10);

            // Both the text and the condition query the crash count at draw time, so the shown
            // number is current.
            AddMessage(() => string.Format("You have crashed {0} times.", us.GetPlayerCrashCount()), 90, () => us.GetPlayerCrashCount() > 10);

            AddMessage(() => "You don't like my music? :(", 100, () => us.MusicVolume == 0);

            AddMessage(() => "Welcome back!", 40, () => us.NumApplicationRuns > 5);
            AddMessage(() => "I missed you.", 60);
            AddMessage(() => "Hi. :)", 20);
            AddMessage(() => "How ya doing?", 40);
            AddMessage(() => "I'm glad you're back :)", 40, () => us.NumApplicationRuns > 10);
            AddMessage(() => "Thanks for playing! :D", 40);
            AddMessage(() => "You keep being you!", 20, () => us.IsStageUnlocked(5));
            AddMessage(() => "You are doing great!", 20, () => us.IsStageUnlocked(3));
            AddMessage(() => "Keep it up!", 20, () => us.IsStageUnlocked(3));
            AddMessage(() => "You are amazing.", 40, () => us.GetStageProgress(5) > 20);
            AddMessage(() => "You don't like my music? :(", 100, () => us.MusicVolume == 0);

            AddMessage(() => "Processing...", 40);
            AddMessage(() => "I am hungry.", 40);
            AddMessage(() => "When is lunch?", 40);
            AddMessage(() => "I just print what I'm told.", 40);
            AddMessage(() => "When I grow up I want to be a 4K TV.", 40);
            AddMessage(() => "My mind is blank.", 40);
            AddMessage(() => "Are you tired of these messages yet?", 10);
            AddMessage(() => "I forgot what I was going to say.", 40);
        }

        /// <summary>
        /// A queued riddle answer bypasses the draw and is cleared, so it is shown exactly once.
        /// Otherwise up to 20 draws each remove a random entry and keep it if the roll is below
        /// Probability and the condition passes: Probability 10 passes on rolls 0 to 9, and 100
        /// always passes. After 20 failed draws the fixed fallback text is returned.
        /// </summary>
        private string GetNextMessage() {
            if (_messageToConclude != null) {
                string conclusion = _messageToConclude.Conclusion;
                _messageToConclude = null;
                return conclusion;
            }

            for (int tries = 0; tries < 20; tries++) {
                // Checked inside the loop so a list emptied partway through the 20 draws is
                // refilled.
                if (_messages.Count == 0) {
                    BuildMessageList();
                }

                int messageIndex = UnityEngine.Random.Range(0, _messages.Count);
                Message message = _messages[messageIndex];
                _messages.RemoveAt(messageIndex);

                int chance = UnityEngine.Random.Range(0, 100);
                if (chance < message.Probability) {
                    if (message.Condition == null || message.Condition()) {
                        // For a riddle, the answer is queued and the next visualizer phase
                        // shortened so the answer follows soon.
                        if (message.Conclusion != null) {
                            _messageToConclude = message;
                            _animationTimerMultiplier = 0.15f;
                        }

                        return message.Text();
                    }
                }
            }

            return "I DON'T KNOW WHAT TO SAY";
        }

        private void KillAnimation() {
            // Only a playing tween is killed, but the field is cleared either way so the next
            // tween starts from a clean state.
            if (_animation != null && _animation.IsPlaying()) {
                _animation.Kill();
            }

            _animation = null;
        }

        private void Start() {
            _gridDisplay.Mode = GridDisplayScript.DisplayMode.MenuText;
        }

        private void Update() {
            if (_animationTimer > 0) {
                // With music volume at 0 the countdown is skipped, so the sine wave display stays
                // until music is audible again.
                if (Game.Instance.UserSettings.MusicVolume > 0) {
                    _gridDisplay.Mode = GridDisplayScript.DisplayMode.Music;

                    float[] data = _analyzer.AnalyzeFrequencyBands(Game.Instance.Audio.BackgroundAudioSource);
                    _gridDisplay.SetMusicSamples(data);

                    // Unscaled time keeps the countdown running while Time.timeScale is 0.
                    _animationTimer -= Time.unscaledDeltaTime;
                    if (_animationTimer <= 0) {
                        _gridDisplay.Mode = GridDisplayScript.DisplayMode.MenuText;
                        _message = GetNextMessage();
                    }
                } else {
                    _gridDisplay.Mode = GridDisplayScript.DisplayMode.SinWaves;
                }
            } else {
                if (_timer > 0) {
                    _timer -= Time.unscaledDeltaTime;
                }

                if (_timer <= 0) {
                    // Adding the step to a negative remainder carries overshoot into the next
                    // step: 0.01 left minus a 0.03 s frame gives -0.02, plus 0.065 gives 0.045. A
                    // remainder still negative after adding is clamped to 0.
                    _timer += 0.065f;
                    if (_timer < 0) {
                        _timer = 0;
                    }

                    _drawX--;

                    _gridDisplay.ClearDisplay();
                    // Each character advances 4 columns, drawn in row 2.
                    int x = _drawX;
                    for (int i = 0; i < _message.Length; i++) {
                        char c = _message[i];

                        _gridDisplay.DrawCharacter(x, 2, c, 10);
                        x += 4;
                    }

                    // After the loop x is _drawX + 4 * length, the column past the last character,
                    // so x <= 0 means the whole message has left the grid. For "Hi. :)" (6
                    // characters) _drawX must fall from 14 to -24, which takes 38 steps, about
                    // 2.47 s.
                    if (x <= 0) {
                        _drawX = 14;
                        _animationTimer = 30 * _animationTimerMultiplier;
                        _animationTimerMultiplier = 1;
                    }
                }
            }
        }

        /// <summary>
        /// One candidate message for GetNextMessage; the properties are set by AddMessage.
        /// </summary>
        private class Message {
            public string Conclusion {
                get;
                set;
            }

            public Func<bool> Condition {
                get;
                set;
            }

            public int Probability {
                get;
                set;
            }

            public Func<string> Text {
                get;
                set;
            }
        }
    }
}
