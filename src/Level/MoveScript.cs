/*
 * Offsets the object from its start local position along _direction by the curve value times
 * _distance, sampling the curve at elapsed time times _speed; _startTime shifts the phase and z
 * never changes.
 */
using UnityEngine;

namespace Assets.Scripts.Level
{
	/// <summary>
	/// A general script which moves its attached GameObject along an animation curve
	/// </summary>
	public class MoveScript : MonoBehaviour
	{
		private void Start()
		{
			_startPosition = transform.localPosition;
			_time = _startTime;
		}

		private void Update()
		{
			_time += Time.deltaTime;
			Vector3 newPosition = _startPosition;
			// Example: a curve value of 0.5 with distance 2 and direction (0, 1) raises y by 1.
			float multi = _curve.Evaluate(_time * _speed);
			newPosition.x += multi * _distance * _direction.x;
			newPosition.y += multi * _distance * _direction.y;
			transform.localPosition = newPosition;
		}

		[SerializeField] private AnimationCurve _curve;
		[SerializeField] private Vector2 _direction = new Vector2(0f, 1f);
		[SerializeField] private float _distance = 1.0f;
		[SerializeField] private float _speed = 1.0f;
		[SerializeField] private float _startTime;
		private float _time;
		private Vector3 _startPosition = Vector3.zero;
	}
}
