/*
 * Fades a page's canvas group in and out on unscaled time, starting transparent from Awake. Show
 * activates the object before fading in and calls the overridable OnShowComplete at full alpha;
 * Hide deactivates only once alpha is 0. Showing and Hiding are raised as each fade starts, not
 * when it finishes.
 */
using System;
using DG.Tweening;
using UnityEngine;

namespace Assets.Scripts.Ui.Menu {
    public class MenuPageScript : MonoBehaviour {
        private CanvasGroup _canvasGroup;

        public virtual void Hide() {
            DOTween.To(() => _canvasGroup.alpha, a => _canvasGroup.alpha = a, 0, 0.25f).SetUpdate(true).OnComplete(() => { gameObject.SetActive(false); });

            if (Hiding != null) {
                Hiding(this, new EventArgs());
            }
        }

        public virtual void Show() {
            gameObject.SetActive(true);

            DOTween.To(() => _canvasGroup.alpha, a => _canvasGroup.alpha = a, 1, 0.25f).SetUpdate(true).OnComplete(() => { OnShowComplete(); });

            if (Showing != null) {
                Showing(this, new EventArgs());
            }
        }

        public event EventHandler Hiding;

        public event EventHandler Showing;

        protected virtual void Awake() {
            _canvasGroup = GetComponent<CanvasGroup>();
            _canvasGroup.alpha = 0;
        }

        /// <summary>
        /// Subclass hook, run only after the fade-in tween completes.
        /// </summary>
        protected virtual void OnShowComplete() {
        }
    }
}
