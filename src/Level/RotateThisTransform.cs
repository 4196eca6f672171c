/*
 * Spins the object about its z axis at a fixed rate in degrees per second, set by the inspector's
 * spinner type. Start picks the rate, sets both box types to 1.5 in x and y, and adds
 * ExplodingObstacleScript to hurt boxes; Update then rotates each frame.
 */
using UnityEngine;

namespace Assets.Scripts.Level
{
	public class RotateThisTransform : MonoBehaviour
	{
		public enum SpinnerType
		{
			UNDEFINED,
			BouncyBox,
			HurtBox,
			Spinwheel,
			BouncyBumper,
			BoxSpinner,
			Baton,
		}


		public SpinnerType Spinner { get { return _spinnerType; } }

		// Use this for initialization
		void Start ()
		{
			_speed = FindSpeed();
			if (Spinner == SpinnerType.HurtBox)
			{
				gameObject.AddComponent<ExplodingObstacleScript>();
			}
		}

		// Update is called once per frame
		void Update ()
		{
			transform.Rotate(new Vector3(0f, 0f, 1f), _speed * Time.deltaTime);
		}


		void AdjustCubeShape()
		{
			var size = 1.5f;
			var currentScale = transform.localScale;
			var newScale = new Vector3(size, size, currentScale.z);
			transform.localScale = newScale;
		}

		float FindSpeed()
		{
			float speed;

			switch (_spinnerType)
			{
				case SpinnerType.BouncyBox:
					speed = _SpeedBouncyBox;
					AdjustCubeShape();
					break;

				case SpinnerType.HurtBox:
					speed = _SpeedHurtBox;
					AdjustCubeShape();
					break;

				case SpinnerType.Spinwheel:
					speed = _SpeedSpinWheel;
					break;

				case SpinnerType.BouncyBumper:
					speed = _SpeedBouncyBumper;
					break;

				case SpinnerType.BoxSpinner:
					speed = _SpeedBoxSpinner;
					break;

				case SpinnerType.Baton:
					speed = _SpeedBaton;
					break;

				default:
					// An unset type throws from Start, so each placed spinner needs a type.
					throw new MissingReferenceException("Set the Spinner Type in the Unity Inspector, dumb ass!");
			}

			// Example: a baton marked clockwise turns at -90 degrees per second.
			speed *= _rotatesClockwise ? -1 : 1;
			return speed;
		}

		[SerializeField] bool _rotatesClockwise;

		const float _SpeedBaton = 90;
		const float _SpeedBouncyBox = 120;
		/// <summary>
		/// Bumpers share the bouncy box rate of 120.
		/// </summary>
		const float _SpeedBouncyBumper = _SpeedBouncyBox;
		const float _SpeedBoxSpinner = 60;
		const float _SpeedHurtBox = 180;
		const float _SpeedSpinWheel = 30;

		float _speed;

		[SerializeField] SpinnerType _spinnerType;
	}
}
