/*
 * Ends the level when a living wing's chevron enters this trigger. On the first such contact it
 * plays the win sound, silences the wing and starts the grid's touchdown wave. It then reports the
 * win with whether the floating pixel was hit, shows the score and fades the grid lines to black
 * over 2.5 seconds.
 */
using Assets.Scripts.Player;
using DG.Tweening;
using UnityEngine;

namespace Assets.Scripts.Level.Goal
{
    public class GoalScript : MonoBehaviour
    {
        private bool _done;

        [SerializeField]
        private GridDisplayScript _gridDisplay;

        [SerializeField]
        private MeshRenderer _gridLines;

        private LevelScript _level;

        public GridDisplayScript GridDisplay
        {
            get { return _gridDisplay; }
        }

        private void OnTriggerEnter2D(Collider2D collision)
        {
            if (_done)
            {
                return;
            }

            var chevron = collision.GetComponentInParent<WingChevronScript>();
            if (chevron == null || chevron.Wing == null || !chevron.Wing.Alive)
            {
                return;
            }

            _done = true;
            Game.Instance.Audio.PlaySoundEffect(AudioScript.SoundEffect.PlayerWin, 1f);
            chevron.Wing.DisableAudio();
            // Touchdown must run before PlayerWin, because it sets HitFloatingPixel.
            _gridDisplay.OnPlayerTouchdown(chevron.transform.position, chevron.Wing.Speed);
            _level.PlayerWin(_gridDisplay.HitFloatingPixel);
            // The score is read after PlayerWin has been called.
            _gridDisplay.Score = _level.ScoreTime;

            DOTween.To(() => _gridLines.material.color, c => _gridLines.material.color = c, Color.black, 2.5f);
        }

        private void Start()
        {
            _level = GetComponentInParent<LevelScript>();
        }
    }
}
