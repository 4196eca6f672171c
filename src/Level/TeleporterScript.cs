/*
 * Moves a wing from this trigger to a target point. On entry the wing is hidden, tweened to the
 * target and shown again with its saved velocity. A short cooldown on the wing, kept topped up
 * while the wing stays inside a teleporter, stops it from firing again as soon as it arrives.
 */
using Assets.Scripts.Player;
using DG.Tweening;
using UnityEngine;

namespace Assets.Scripts.Level
{
	public class TeleporterScript : MonoBehaviour
	{
		private const float TeleporterCooldown = 0.1f;
		private const float TeleporterSpeed = 100f;

		[SerializeField]
		private Transform _target;

		private float _minDuration = 0.35f;

		private void Awake()
		{
			if (_target == null)
			{
				Debug.Log("Teleporter does not have a target: " + gameObject.name);
			}
		}

		/// <summary>
		/// Only colliders that carry a WingCenterScript count, so the wing's other colliders return
		/// null here.
		/// </summary>
		private WingScript GetWing(Collider2D collider)
		{
			WingCenterScript wingCenter = collider.GetComponent<WingCenterScript>();
			if (wingCenter != null)
			{
				return wingCenter.Wing;
			}
			return null;
		}

		private void OnTriggerEnter2D(Collider2D collider)
		{
			WingScript wing = GetWing(collider);
			if (wing != null && wing.TeleporterCooldown <= 0f)
			{
				wing.TeleporterCooldown = TeleporterCooldown;

				if (_target != null)
				{
					Vector3 targetPos = _target.position;
					float distance = (targetPos - wing.transform.position).magnitude;
					// Travel time is distance over speed, clamped to 0.35–2 s. For example, 50
					// units gives 0.5 s, 20 units rises to 0.35 s and 300 units drops to 2 s.
					float moveDuration = distance / TeleporterSpeed;
					moveDuration = Mathf.Clamp(moveDuration, _minDuration, 2f);

					Vector2 wingVelocity = wing.Velocity;
					wing.gameObject.SetActive(false);

					DOTween.To(() => { return wing.transform.position; }, x => { wing.transform.position = x; }, targetPos, moveDuration)
					.SetEase(Ease.OutCirc)
					.OnComplete(() => 
					{
						wing.gameObject.SetActive(true);
						wing.TeleporterCooldown = TeleporterCooldown;
						wing.Velocity = wingVelocity;
					});
				}
			}
		}

		private void OnTriggerStay2D(Collider2D collider)
		{
			WingScript wing = GetWing(collider);
			if (wing != null && wing.TeleporterCooldown <= 0f)
			{
				wing.TeleporterCooldown = TeleporterCooldown;
			}
		}
	}
}
