using Assets.Scripts.Player;
using UnityEngine;

namespace Assets.Scripts.Level
{
    /// <summary>
    /// Moves this object along the child points of the path, driven by the wing's height rather
    /// than by time.
    /// </summary>
    public class FollowPathScript : MonoBehaviour
    {
        private int _currentIndex;

        private Vector3 _end;

        [SerializeField]
        private Transform _path;

        private Vector3 _start;

        [SerializeField]
        private float _threshold = 50f;

        private WingScript _wing;

        private void FixedUpdate()
        {
            var position = transform.position;

            // Once the wing is more than the threshold below this object, its y (minus threshold)
            // picks the position on the current segment.
            var wingY = _wing.transform.position.y - _threshold;
            if (wingY < position.y)
            {
                // Having passed the segment end, snap to it and start the next segment from there.
                if (wingY < _end.y)
                {
                    transform.position = _end;
                    GetNextPoint(_currentIndex + 1);
                }

                // GetNextPoint may have deactivated the object after the last point.
                // A segment with no height is skipped here; the next step snaps to its end.
                if (gameObject.activeSelf && _end.y != _start.y)
                {
                    var offsetY = (wingY - _start.y);
                    var normalizedDirection = (_end - _start).normalized;

                    // Divides by the direction's y so the object's y tracks the wing's.
                    transform.position = _start + normalizedDirection * (offsetY / normalizedDirection.y);
                }
            }
        }

        /// <summary>
        /// Past the last child the object is deactivated, so later FixedUpdate calls stop.
        /// </summary>
        private void GetNextPoint(int index)
        {
            if (index < _path.childCount)
            {
                _currentIndex = index;
                _start = transform.position;
                _end = _path.GetChild(_currentIndex).position;
            }
            else
            {
                Debug.Log("Complete");
                gameObject.SetActive(false);
            }
        }

        private void Start()
        {
            _wing = LevelScript.Instance.Wing;
            GetNextPoint(0);
        }

        private void Update()
        {
        }
    }
}
