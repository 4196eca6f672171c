namespace Assets.Scripts.Ui.Menu
{
    using UnityEngine;
    using UnityEngine.EventSystems;

    /// <summary>
    /// A script that detects swipes on the levels menu.
    /// </summary>
    public class LevelsSwipeScript : MonoBehaviour, IDragHandler, IPointerDownHandler
    {
        /// <summary>
        /// The start time of the swipe.
        /// </summary>
        private float _startTime;

        /// <summary>
        /// A value indicating whether the swipe has been determined.
        /// </summary>
        private bool _swiped;

        /// <summary>
        /// The total drag delta.
        /// </summary>
        private Vector2 _totalDelta = Vector2.zero;

        /// <summary>
        /// Called when the pointer is dragged.
        /// </summary>
        /// <param name="eventData">
        /// Event data.
        /// </param>
        public void OnDrag(PointerEventData eventData)
        {
            _totalDelta = _totalDelta + eventData.delta;

            var time = Time.unscaledTime - _startTime;

            // See if this was a fast enough swipe and long enough
            if (time < 0.5f && !_swiped)
            {
                var dx = Mathf.Abs(_totalDelta.x);
                if (dx > 100 && dx > Mathf.Abs(_totalDelta.y))
                {
                    var levelsMenu = this.GetComponentInParent<LevelsMenuScript>();
                    if (levelsMenu != null)
                    {
                        _swiped = true;
                        // Dragging left moves to the next stage, like pushing the page away.
                        if (_totalDelta.x < 0.0f)
                        {
                            levelsMenu.OnStagesRightClicked();
                        }
                        else
                        {
                            levelsMenu.OnStagesLeftClicked();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Called when the pointer is down.
        /// </summary>
        /// <param name="eventData">
        /// Event data.
        /// </param>
        public void OnPointerDown(PointerEventData eventData)
        {
            // Each press starts a fresh measurement.
            _swiped = false;
            _startTime = Time.unscaledTime;
            _totalDelta = Vector2.zero;
        }
    }
}
