using DG.Tweening;
using UnityEngine;

namespace Assets.Scripts.Level
{
	/// <summary>
	/// Keeps the camera at its starting offset from the wing as it falls; when the level is won it
	/// stops following and moves over the goal's grid display.
	/// </summary>
	public class CameraControllerScript : MonoBehaviour
	{
		private bool _following = true;
		private Vector3 _offset;

		[SerializeField]
		private float _endLevelDuration = 1.5f;

		[SerializeField]
		private Vector3 _endLevelOffset = new Vector3(0f, 0f, -20f);

		[SerializeField]
		private LevelScript _level;

		public void StartEndLevelAnimation()
		{
			_following = false;
			var target = _level.Goal.GridDisplay.transform.position + _endLevelOffset;
			DOTween.To(() => transform.position, p => transform.position = p, target, _endLevelDuration).SetEase(Ease.OutCubic);
		}

		private void LateUpdate()
		{
			if (_following)
			{
				transform.position = _level.Wing.transform.position + _offset;
			}
		}

		private void Start()
		{
			_offset = transform.position - _level.Wing.transform.position;
		}
	}
}
