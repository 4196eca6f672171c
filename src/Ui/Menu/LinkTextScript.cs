namespace Assets.Scripts.Ui.Menu
{
    using TMPro;
    using UnityEngine;
    using UnityEngine.EventSystems;

    /// <summary>
    /// Component for detecting and actioning on clicks to link text.
    /// </summary>
    public class LinkTextScript : MonoBehaviour, IPointerClickHandler
    {
        /// <summary>
        /// A value indicating whether link was cancelled.
        /// </summary>
        private bool _cancelLink;

        /// <summary>
        /// Event raised when a link is clicked.
        /// </summary>
        public event LinkDelegate LinkClicked;

        /// <summary>
        /// A delegate for link completions.
        /// </summary>
        /// <param name="linkText">
        /// The link text script sending the event.
        /// </param>
        /// <param name="linkUrl">
        /// The link URL.
        /// </param>
        public delegate void LinkDelegate(LinkTextScript linkText, string linkUrl);

        /// <summary>
        /// Cancels the link.
        /// </summary>
        public void CancelLink()
        {
            _cancelLink = true;
        }

        /// <summary>
        /// Called when the pointer is clicked on the text.
        /// </summary>
        /// <param name="eventData">
        /// Event data.
        /// </param>
        public void OnPointerClick(PointerEventData eventData)
        {
            var canvas = this.GetComponentInParent<Canvas>();
            var text = this.GetComponent<TextMeshProUGUI>();

            if (canvas != null && text != null)
            {
                // find clicked link
                int link = TMP_TextUtilities.FindIntersectingLink(text, eventData.position, canvas.worldCamera);

                if (link != -1)
                {
                    TMP_LinkInfo linkInfo = text.textInfo.linkInfo[link];
                    var linkUrl = linkInfo.GetLinkID();

                    // Reset before raising the event so that only a handler from this click can
                    // stop the URL from opening.
                    _cancelLink = false;

                    if (this.LinkClicked != null)
                    {
                        this.LinkClicked(this, linkUrl);
                    }

                    // Any ID not cancelled by a handler is opened as a URL, so special IDs need a
                    // handler that cancels them.
                    if (!_cancelLink)
                    {
                        Application.OpenURL(linkUrl);
                    }
                }
            }
        }
    }
}
