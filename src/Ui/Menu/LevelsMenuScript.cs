namespace Assets.Scripts.Ui.Menu
{
    using DG.Tweening;
    using Assets.Scripts.Level;
    using UnityEngine;
    using UnityEngine.UI;
    using TMPro;

    /// <summary>
    /// Component for the levels menu.
    /// </summary>
    public class LevelsMenuScript : MenuPageScript
    {
        /// <summary>
        /// The background image.
        /// </summary>
        [SerializeField]
        private Image _backgroundImage;

        /// <summary>
        /// The background lines image.
        /// </summary>
        [SerializeField]
        private Image _backgroundLinesImage;

        /// <summary>
        /// The background start color.
        /// </summary>
        private Color _backgroundStartColor;

        /// <summary>
        /// The color tween.
        /// </summary>
        private Tweener _colorTween;

        /// <summary>
        /// The current buttons.
        /// </summary>
        private GameObject _currentButtons;

        /// <summary>
        /// Colors for all the stages.
        /// </summary>
        [SerializeField]
        private Color[] _stageColors;

        /// <summary>
        /// The stage lock animation.
        /// </summary>
        private Tweener _stageLockAnimation;

        /// <summary>
        /// The stage locked object.
        /// </summary>
        [SerializeField]
        private GameObject _stageLocked;

        /// <summary>
        /// Prefab for a stage menu.
        /// </summary>
        [SerializeField]
        private GameObject _stageMenuPrefab;

        /// <summary>
        /// The stage progression object.
        /// </summary>
        [SerializeField]
        private GameObject _stageProgress;

        /// <summary>
        /// The stage progress fill image.
        /// </summary>
        [SerializeField]
        private RectTransform _stageProgressFill;

        /// <summary>
        /// The stage progress fill maximum width.
        /// </summary>
        private float _stageProgressFillMaxWidth;

        /// <summary>
        /// The stage progress fill minimum width.
        /// </summary>
        private float _stageProgressFillMinWidth;

        /// <summary>
        /// The stage progression text.
        /// </summary>
        [SerializeField]
        private TextMeshProUGUI _stageProgressText;

        /// <summary>
        /// The stage progress unlock status text.
        /// </summary>
        [SerializeField]
        private TextMeshProUGUI _stageProgressUnlockStatusText;

        /// <summary>
        /// The stage number text.
        /// </summary>
        [SerializeField]
        private TextMeshProUGUI _stagesText;

        /// <summary>
        /// The number of stages.
        /// </summary>
        private int _numStages = 5;

        /// <summary>
        /// The stage number being displayed.
        /// </summary>
        private int _stageNumber = 1;

        /// <summary>
        /// Hides the page.
        /// </summary>
        public override void Hide()
        {
            base.Hide();
            this.AnimateMenuColor(_backgroundStartColor);
        }

        /// <summary>
        /// Called when a level button is clicked.
        /// </summary>
        /// <param name="levelButtonScript">
        /// The level button script.
        /// </param>
        public void OnLevelButtonClicked(LevelButtonScript levelButtonScript)
        {
            // Locked buttons stay clickable so a press can play feedback and pulse the lock icon.
            if (!levelButtonScript.StageLocked)
            {
                // launch the level
                LevelScript.Level = levelButtonScript.LevelNumber;
                LevelScript.Stage = _stageNumber;
                LevelScript.Instance.ReloadScene();
            }
            else
            {
                Game.Instance.Audio.PlaySoundEffect(AudioScript.SoundEffect.MenuClick, 1f);

                if (_stageLockAnimation != null)
                {
                    // Killing the previous pulse and resetting the scale stops rapid taps from
                    // leaving the icon stuck part-way up.
                    _stageLockAnimation.Kill();
                }

                var scaleTo = 1.25f;
                _stageLocked.transform.localScale = Vector3.one;
                // Yoyo with two loops scales up to 1.25 and back to 1 over 0.3 seconds in total.
                _stageLockAnimation = _stageLocked.transform.DOScale(scaleTo, 0.15f).SetUpdate(true).SetLoops(2, LoopType.Yoyo);
            }
        }

        /// <summary>
        /// Called when the stages left is clicked.
        /// </summary>
        public void OnStagesLeftClicked()
        {
            // Stage numbers are 1-based and wrap between 1 and _numStages.
            if (_stageNumber > 1)
            {
                _stageNumber--;
            }
            else
            {
                _stageNumber = _numStages;
            }

            this.LoadStage(_stageNumber, false);
        }

        /// <summary>
        /// Called when the stages right is clicked.
        /// </summary>
        public void OnStagesRightClicked()
        {
            if (_stageNumber < _numStages)
            {
                _stageNumber++;
            }
            else
            {
                _stageNumber = 1;
            }

            this.LoadStage(_stageNumber, true);
        }

        /// <summary>
        /// Shows this instance.
        /// </summary>
        public override void Show()
        {
            base.Show();
            // Stage colours are stored 0-based, hence the minus one.
            this.AnimateMenuColor(_stageColors[_stageNumber - 1]);
        }

        /// <summary>
        /// Awake this instance.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            // Restores the stage last played so the menu opens on it.
            _stageNumber = LevelScript.Stage;
        }

        /// <summary>
        /// Start this instance.
        /// </summary>
        protected virtual void Start()
        {
            // The width set up in the scene is kept as the full-bar width before the bar is shrunk
            // to its minimum.
            var size = _stageProgressFill.sizeDelta;
            _stageProgressFillMaxWidth = size.x;
            _stageProgressFillMinWidth = 35;
            _stageProgressFill.sizeDelta = new Vector2(_stageProgressFillMinWidth, size.y);

            _backgroundStartColor = _backgroundImage.color;

            // The first load skips the colour tween because Show sets the colour.
            this.LoadStage(_stageNumber, true, false);
        }

        /// <summary>
        /// Sets the x.
        /// </summary>
        /// <param name="t">
        /// The transform.
        /// </param>
        /// <param name="x">
        /// The x value.
        /// </param>
        private static void SetX(Transform t, float x)
        {
            var p = t.localPosition;
            p.x = x;
            t.localPosition = p;
        }

        /// <summary>
        /// Animates the color of the menu.
        /// </summary>
        /// <param name="color">
        /// The color.
        /// </param>
        private void AnimateMenuColor(Color color)
        {
            if (_colorTween != null)
            {
                // Killing the running tween stops two tweens from writing the background colour at
                // once.
                _colorTween.Kill();
            }

            _colorTween = DOTween.To(() => _backgroundImage.color, c => this.SetMenuColor(c), color, 0.5f).SetUpdate(true);
        }

        /// <summary>
        /// Loads the stage.
        /// </summary>
        /// <param name="stageNumber">
        /// The stage number.
        /// </param>
        /// <param name="right">
        /// If set to <c>true</c> animate to the right.
        /// </param>
        /// <param name="animateBackgroundColors">
        /// If true animate stage background colors.
        /// </param>
        private void LoadStage(int stageNumber, bool right, bool animateBackgroundColors = true)
        {
            var fillColor = Game.Instance.GetStageColor(stageNumber);
            if (animateBackgroundColors)
            {
                this.AnimateMenuColor(fillColor);
            }

            _stagesText.text = "STAGE-" + stageNumber;

            var locked = !Game.Instance.UserSettings.IsStageUnlocked(stageNumber);
            if (locked)
            {
                _stageLocked.SetActive(true);
                _stageProgress.SetActive(false);
            }
            else
            {
                _stageLocked.SetActive(false);
                _stageProgress.SetActive(true);

                var progress = Game.Instance.UserSettings.GetStageProgress(stageNumber);
                // Each stage counts progress out of 30.
                _stageProgressText.text = string.Format("{0}/30", progress);

                // The unlock hint shows below 20 progress on stages 1–4; stage 5 has no next stage
                // to unlock.
                _stageProgressUnlockStatusText.gameObject.SetActive(progress < 20 && stageNumber < 5);

                // if there is no progress, do not show fill bar
                if (progress == 0)
                {
                    _stageProgressFill.gameObject.SetActive(false);
                }
                else
                {
                    _stageProgressFill.gameObject.SetActive(true);
                    var endSize = _stageProgressFill.sizeDelta;
                    // Width is proportional but never below the minimum; for example with max 400
                    // a progress of 1 gives 13.3, clamped up to 35.
                    endSize.x = Mathf.Clamp(
                        _stageProgressFillMaxWidth * (progress / 30.0f),
                        _stageProgressFillMinWidth,
                        _stageProgressFillMaxWidth);
                    DOTween.To(() => _stageProgressFill.sizeDelta, x => _stageProgressFill.sizeDelta = x, endSize, 0.5f)
                        .SetUpdate(true);
                }
            }

            var go = Instantiate(_stageMenuPrefab);
            var stageMenu = go.GetComponent<StageMenuScript>();
            var buttonColor = fillColor;
            if (locked)
            {
                buttonColor = new Color(0.5f, 0.5f, 0.5f, 0.5f);
            }

            stageMenu.Initialize(stageNumber, buttonColor, locked);

            go.transform.SetParent(this.transform, false);

            // On the first load there is nothing to replace, so the new buttons appear in place
            // without sliding.
            if (_currentButtons != null)
            {
                var rt = this.GetComponent<RectTransform>();
                var animationXSign = 1.0f;
                if (!right)
                {
                    animationXSign = -1;
                }

                // The extra 200 past the page width keeps the buttons fully off screen at the ends
                // of the slide.
                var offscreenX = rt.rect.width + 200;
                var pos = go.transform.localPosition;
                pos.x = animationXSign * offscreenX;
                go.transform.localPosition = pos;
                DOTween.To(() => go.transform.localPosition.x, x => SetX(go.transform, x), 0, 0.5f)
                    .SetEase(Ease.OutCirc)
                    .SetUpdate(true);
                // Captured locally because _currentButtons is replaced before the slide-out
                // finishes and destroys it.
                var oldButtons = _currentButtons;
                DOTween.To(() => oldButtons.transform.localPosition.x, x => SetX(oldButtons.transform, x), -animationXSign * offscreenX, 0.5f)
                    .SetEase(Ease.OutCirc)
                    .SetUpdate(true)
                    .OnComplete(() => Destroy(oldButtons));
            }

            _currentButtons = go;
        }

        /// <summary>
        /// Sets the color of the menu.
        /// </summary>
        /// <param name="color">
        /// The color.
        /// </param>
        private void SetMenuColor(Color color)
        {
            _backgroundImage.color = color;
            // Keeps the lines' own alpha and takes only the RGB of the tween colour.
            _backgroundLinesImage.color = new Color(color.r, color.g, color.b, _backgroundLinesImage.color.a);
            _stagesText.color = color;
            _stageProgressFill.GetComponent<Image>().color = new Color(color.r, color.g, color.b, 0.5f);
        }
    }
}
