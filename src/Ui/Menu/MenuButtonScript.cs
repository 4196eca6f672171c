/*
 * Implements a menu button that can slide up to a given height and back, fade in and out, and show
 * or hide an optional page and a back button along with the slide. Awake hides the page and back
 * button. Start caches the canvas group and transform, records the starting anchored position, and
 * turns the UI Button's click into the Clicked event carrying this button. Every tween uses
 * SetUpdate(true), so it runs on unscaled time and keeps moving while the menu holds
 * Time.timeScale at 0.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Ui.Menu {
    public class MenuButtonScript : MonoBehaviour {
        [SerializeField]
        private GameObject _backButton;

        /// <summary>
        /// Fetched in Start; FadeIn and FadeOut tween its alpha.
        /// </summary>
        private CanvasGroup _canvasGroup;

        [SerializeField]
        private bool _hideLogo;

        [SerializeField]
        private MenuPageScript _menuPage;

        /// <summary>
        /// Captured in Start. AnimateToOriginalPosition returns y to this value, and SetY always
        /// keeps its x.
        /// </summary>
        private Vector2 _startPosition;

        private RectTransform _transform;

        public bool HideLogo {
            get { return _hideLogo; }
        }

        public MenuPageScript MenuPage {
            get { return _menuPage; }
        }

        /// <summary>
        /// The back button and page are hidden at once, so the page fades out while the button
        /// slides back down over 0.25 s.
        /// </summary>
        public void AnimateToOriginalPosition() {
            _backButton.SetActive(false);
            if (_menuPage != null) {
                _menuPage.Hide();
            }

            DOTween.To(() => _transform.anchoredPosition.y, y => SetY(y), _startPosition.y, 0.25f).SetUpdate(true);
        }

        /// <summary>
        /// The page and back button appear only in OnComplete, after the 0.25 s slide has reached
        /// targetY.
        /// </summary>
        public void AnimateToTop(float targetY) {
            DOTween.To(() => _transform.anchoredPosition.y, y => SetY(y), targetY, 0.25f).SetUpdate(true).SetEase(Ease.OutCirc).OnComplete(() => {
                                                                                                                                              if (_menuPage != null) {
                                                                                                                                                  _menuPage.Show();
                                                                                                                                              }

                                                                                                                                              _backButton.SetActive(true);
                                                                                                                                          });
        }

        /// <summary>
        /// The object is activated before the tween so the fade is visible; alpha rises from its
        /// current value to 1.
        /// </summary>
        public void FadeIn() {
            gameObject.SetActive(true);
            DOTween.To(() => _canvasGroup.alpha, a => _canvasGroup.alpha = a, 1, 0.5f).SetUpdate(true);
        }

        public void FadeOut() {
            // The object is deactivated only once alpha reaches 0, so the fade is seen before it
            // disappears.
            DOTween.To(() => _canvasGroup.alpha, a => _canvasGroup.alpha = a, 0, 0.25f).SetUpdate(true).OnComplete(() => { gameObject.SetActive(false); });
        }

        public event MenuButtonDelegate Clicked;

        protected virtual void Awake() {
            if (_menuPage != null) {
                _menuPage.gameObject.SetActive(false);
            }

            _backButton.SetActive(false);
        }

        /// <summary>
        /// The animation methods dereference these fields, so they rely on Start having run first.
        /// </summary>
        protected virtual void Start() {
            _canvasGroup = GetComponent<CanvasGroup>();
            _transform = GetComponent<RectTransform>();
            _startPosition = _transform.anchoredPosition;

            var b = GetComponent<Button>();
            b.onClick.AddListener(() => { OnClicked(); });
        }

        private void OnClicked() {
            if (Clicked != null) {
                Clicked(this);
            }
        }

        private void SetY(float y) {
            // Only y changes, so the slide is purely vertical from the recorded start x.
            _transform.anchoredPosition = new Vector2(_startPosition.x, y);
        }

        public delegate void MenuButtonDelegate(MenuButtonScript menuButton);
    }
}
