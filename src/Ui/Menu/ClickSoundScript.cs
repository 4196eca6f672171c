namespace Assets.Scripts.Ui.Menu
{
    using UnityEngine;
    using UnityEngine.EventSystems;

    /// <summary>
    /// Component that plays a sound when a button is clicked.
    /// </summary>
    public class ClickSoundScript : MonoBehaviour, IPointerClickHandler
    {
        /// <summary>
        /// Called when the button is clicked.
        /// </summary>
        /// <param name="eventData">
        /// The event data.
        /// </param>
        public void OnPointerClick(PointerEventData eventData)
        {
            // Plays on every pointer click, even when the button's own action is ignored.
            Game.Instance.Audio.PlaySoundEffect(AudioScript.SoundEffect.MenuClick, 1f);
        }
    }
}
