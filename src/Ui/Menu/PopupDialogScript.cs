/*
 * Create instantiates the prefab under a canvas and returns its script. Awake runs during that
 * instantiation and wires both buttons before the caller can subscribe. Close raises Closed and
 * then destroys the popup, whichever button led to it.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Ui.Menu {
    /// <summary>
    /// Confirmation popup laid over a canvas. OK raises OkayClicked and leaves closing to the
    /// handler; cancel closes it.
    /// </summary>
    public class PopupDialogScript : MonoBehaviour {
        [SerializeField]
        private Button _cancelButton;

        [SerializeField]
        private TextMeshProUGUI _contentText;

        [SerializeField]
        private TextMeshProUGUI _headerText;

        [SerializeField]
        private Button _okayButton;

        public string ContentText {
            get { return _contentText.text; }
            set { _contentText.text = value; }
        }

        public string HeaderText {
            get { return _headerText.text; }
            set { _headerText.text = value; }
        }

        /// <summary>
        /// Makes a popup from the Menu/PopupDialog prefab under the canvas.
        /// </summary>
        public static PopupDialogScript Create(Canvas canvas) {
            var popup = Instantiate(Resources.Load<GameObject>("Menu/PopupDialog"));
            // Passing false keeps the prefab's local position and scale, so it is laid out inside
            // the canvas rather than kept at its world position.
            popup.transform.SetParent(canvas.transform, false);
            // The prefab must carry this script, or the caller gets null.
            return popup.GetComponent<PopupDialogScript>();
        }

        public void Close() {
            // Closed is raised before Destroy, and Destroy only takes effect at the end of the
            // frame, so handlers can still read the popup's texts.
            if (Closed != null) {
                Closed(this);
            }

            Destroy(gameObject);
        }

        public event PopupDelegate Closed;

        public event PopupDelegate OkayClicked;

        private void Awake() {
            // The event is read when the button is clicked, not when this listener is added, so
            // handlers added after Create are still called.
            _okayButton.onClick.AddListener(() => {
                                                if (OkayClicked != null) {
                                                    OkayClicked(this);
                                                }
                                            });
            // Cancel goes through Close, so Closed is raised for it too. OK does not close the
            // popup; its handler must call Close.
            _cancelButton.onClick.AddListener(Close);
        }

        public delegate void PopupDelegate(PopupDialogScript popup);
    }
}
