/*
 * Moves a background layer by a per-axis fraction of how far the camera found at Start has moved
 * since then, keeping z; with no camera it stays put.
 */
using UnityEngine;

namespace Assets.Scripts.Level
{
	/// <summary>
	/// Manages the translation for a background layer
	/// </summary>
	public class ParallaxLayerScript : MonoBehaviour
	{
		private Vector3 _startPosition;

		private Transform _target;

		private Vector3 _targetStartPosition;

		[SerializeField]
		private Vector2 _movementRate = new Vector2(0f, 0f);

		private void LateUpdate()
		{
			if (_target != null)
			{
				// Example: a rate of (0, 0.5) with the camera 10 units lower moves the layer 5
				// lower; LateUpdate follows camera moves made in Update.
				var difference = _target.position - _targetStartPosition;

				transform.position = _startPosition + new Vector3(
					_movementRate.x * difference.x,
					_movementRate.y * difference.y,
					0.0f);
			}
		}

		private void Start()
		{
			var camera = FindObjectOfType<Camera>();
			if (camera != null)
			{
				_target = camera.transform;
				_targetStartPosition = _target.position;
				_startPosition = transform.position;
			}
		}
	}
}
