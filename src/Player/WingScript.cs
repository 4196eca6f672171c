/*
 * A player wing built from a row of segments. FixedUpdate applies lift, drag and the player's
 * turning. Update runs the timers and audio, eases the segments and bends the row. Hitting the
 * hurt layer knocks off one segment; losing the last one stops the body and reports a crash to the
 * level.
 */
using Assets.Scripts.Level;
using Assets.Scripts.Level.Goal;
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Player
{
	public class WingScript : MonoBehaviour
	{
		/// <summary>
		/// Contacts with colliders on this layer cost a segment.
		/// </summary>
		private const int DestructibleLayer = Constants.Layers.Hurt;
		/// <summary>
		/// Removed segments are moved to this layer.
		/// </summary>
		private const int OnlyCollideWithObstaclesLayer = Constants.Layers.WingUnlit;

		[SerializeField]
		private AudioSource _audioBreak;

		[SerializeField]
		private AudioSource _audioBump;

		[SerializeField]
		private AudioSource _audioGliding;

		[SerializeField]
		private AudioSource _audioSpring;

		[SerializeField]
		private AudioSource _audioWind;

		/// <summary>
		/// Segment i is placed at i × _chevronSpacing. SelfBoost spends the last segment, and
		/// thermals divide their force by the count.
		/// </summary>
		private List<WingChevronScript> _chevrons = new List<WingChevronScript>();

		[SerializeField]
		private float _chevronSpacing = 1.1f;

		[SerializeField]
		private Transform _chevronParent;

		[SerializeField]
		private GameObject _chevronPrefab;

		[SerializeField]
		private float _collisionCooldown = 0.5f;

		[SerializeField]
		private float _collisionForce = 25f;

		[SerializeField]
		private Color _colorBase = new Color32(0, 171, 255, 255);

		[SerializeField]
		private Color _colorTip = Color.white;

		[SerializeField]
		private GameObject _boostParticleSystem;

		[SerializeField]
		private float _deflectionScale = 0.5f;

		[SerializeField]
		private AnimationCurve _dragCurve;

		[SerializeField]
		private float _dragForce = 0.75f;

		[SerializeField]
		private GameObject _explosionPrefab;

		[SerializeField]
		private float _liftForce = 1.25f;

		[SerializeField]
		private AnimationCurve _liftCurve;

		[SerializeField]
		private LevelScript _level;

		[SerializeField]
		private float _mass = 2f;

		[SerializeField]
		private float _maxDeflection = 15f;

		[SerializeField]
		private float _maxVelocity = 200f;

		/// <summary>
		/// Set to 1 s by SelfBoost. While it is positive, air drag is cut to a tenth.
		/// </summary>
		private float _boostTimer = 0f;

		/// <summary>
		/// Mean current local x of the segments, or 0 when there are none. The segment parent is
		/// moved toward its negative so the row stays centred on the body.
		/// </summary>
		private float _chevronCenterX;

		/// <summary>
		/// While this is positive, further hurt-layer contacts are ignored.
		/// </summary>
		private float _collisionCooldownTimer;

		private float _deflection;

		private float _glidingVolume;

		private Rigidbody2D _rb;

		private float _targetDeflection;

		[SerializeField]
		private Color _tracerColor = Color.white;

		private Tweener _tracerColorAnimation;
		[SerializeField]
		private Material _tracerMaterialFlipped;
		[SerializeField]
		private Material _tracerMaterialNormal;

		public bool Alive { get; set; }

		public float AngularVelocity => _rb.angularVelocity;

		public int ChevronCount => _chevrons.Count;

		public int Coins { get; internal set; }

		public float Distance => Mathf.Abs(transform.position.y);

		public bool InsideBooster { get; set; }

		public bool Kinematic
		{
			get { return _rb.isKinematic; }
			set { _rb.isKinematic = value; }
		}

		public float Speed { get; private set; }

		public float Straighten { get; internal set; }

		/// <summary>
		/// Counts down in Update. Teleporters act only once it is zero or below.
		/// </summary>
		public float TeleporterCooldown { get; set; }

		public float Turn { get; set; }

		public bool Turning { get; internal set; }

		public Vector2 Velocity
		{
			get { return _rb.velocity; }
			set { _rb.velocity = value; }
		}

		/// <summary>
		/// Places the new segment straight away at count × spacing, so with two existing segments
		/// and a spacing of 1.1 it appears at x 2.2.
		/// </summary>
		public void AddChevron()
		{
			int chevronCount = _chevrons.Count;

			GameObject chevronClone = Instantiate(_chevronPrefab);
			chevronClone.transform.SetParent(_chevronParent, false);
			chevronClone.transform.localScale = Vector3.one;
			chevronClone.transform.localRotation = Quaternion.identity;
			WingChevronScript chevron = chevronClone.GetComponent<WingChevronScript>();

			_chevrons.Add(chevron);

			Vector3 newPos = new Vector3(chevronCount * _chevronSpacing, 0, 0);
			chevron.transform.localPosition = newPos;

			CalculateChevronStates();
		}

		public void DisableAudio()
		{
			transform.FindChild("Audio").gameObject.SetActive(false);
		}

		/// <summary>
		/// Does nothing for a segment that is not in the list. Die runs before the recalculation,
		/// which then resets the centre to 0.
		/// </summary>
		public void RemoveChevron(WingChevronScript chevron)
		{
			if (_chevrons.Contains(chevron))
			{
				_chevrons.Remove(chevron);

				chevron.gameObject.SetActive(false);
				chevron.transform.SetParent(null, true);
				chevron.gameObject.layer = OnlyCollideWithObstaclesLayer;

				if (_chevrons.Count == 0)
				{
					Die();
				}

				CalculateChevronStates();
			}
		}

		/// <summary>
		/// Needs at least two segments, so a boost can never remove the last one.
		/// </summary>
		public void SelfBoost()
		{
			if (_chevrons.Count >= 2)
			{
				WingChevronScript chevron = _chevrons[_chevrons.Count - 1];
				SetTracerColor(new Color(1f, 1f, 1f, 0.5f), 1.5f);
				GameObject boostSystem = Instantiate(_boostParticleSystem);

				boostSystem.transform.position = chevron.transform.position;
				RemoveChevron(chevron);
				// The impulse points along -right, the same direction the drag code treats as
				// forward.
				_rb.AddForce(-transform.right * 75f, ForceMode2D.Impulse);
				_boostTimer = 1.0f;

				Game.Instance.Audio.PlaySoundEffect(AudioScript.SoundEffect.ChevronPowerup, 1f);
			}
		}

		/// <summary>
		/// Sets both tracer materials at once and stops any running fade. With a duration, the
		/// colour then tweens back to _tracerColor with InExpo, so it holds near the given colour
		/// and returns late. Without a duration it stays on the given colour.
		/// </summary>
		public void SetTracerColor(Color color, float duration = 0f)
		{
			_tracerMaterialNormal.color = color;
			_tracerMaterialFlipped.color = color;

			if (_tracerColorAnimation != null)
			{
				if (_tracerColorAnimation.IsPlaying())
				{
					_tracerColorAnimation.Kill();
				}
				_tracerColorAnimation = null;
			}

			if (duration > 0f)
			{
				_tracerColorAnimation = DOTween.To(() =>
				{
					return _tracerMaterialNormal.color;
				}, c =>
				{
					_tracerMaterialNormal.color = c;
					_tracerMaterialFlipped.color = c;
				}, _tracerColor, duration)
				.SetEase(Ease.InExpo);
			}
		}

		/// <summary>
		/// Speed, scaled to 0–1 against 40, blends the base colour toward the tip colour. Each
		/// segment's t runs from 0 for the first to 1 for the last, so the first shows the speed
		/// colour and the last always shows the base colour. For example, five segments get t = 0,
		/// 0.25, 0.5, 0.75 and 1. The centre uses current positions, so it follows the easing.
		/// </summary>
		private void CalculateChevronStates()
		{
			float maxSpeed = 40f;
			float speedPercent = Mathf.Clamp01(Speed / maxSpeed);

			Color speedColor = Color.Lerp(_colorBase, _colorTip, speedPercent);
			float cx = 0;
			for (int i = 0; i < _chevrons.Count; i++)
			{
				float t = 1;
				if (_chevrons.Count > 1)
				{
					t = (float) i / (_chevrons.Count - 1);
				}

				WingChevronScript chevron = _chevrons[i];
				chevron.TargetX = i * _chevronSpacing;
				chevron.TargetColor = Color.Lerp(speedColor, _colorBase, t);
				cx += chevron.transform.localPosition.x;
			}
			if (_chevrons.Count > 0)
			{
				_chevronCenterX = cx / _chevrons.Count;
			}
			else
			{
				_chevronCenterX = 0f;
			}
		}

		private void Die()
		{
			Alive = false;
			Kinematic = true;
			_rb.velocity = Vector2.zero;
			_rb.angularVelocity = 0;
			_level.PlayerLost("YOU CRASHED");

			Light light = GetComponentInChildren<Light>();
			if (light != null)
			{
				light.enabled = false;
			}

			Game.Instance.UserSettings.IncrementPlayerCrashCount();
		}

		/// <summary>
		/// Skipped while the body is kinematic, which is the case after Die.
		/// </summary>
		private void FixedUpdate()
		{
			if (!_rb.isKinematic)
			{
				Vector2 v = _rb.velocity;
				Vector3 up = transform.up;

				Speed = v.magnitude;

				if (Speed > _maxVelocity)
				{
					Speed = _maxVelocity;
					v = v.normalized * _maxVelocity;
					_rb.velocity = v;
				}

				Vector2 forceUp = new Vector2(up.x, up.y).normalized;
				float dot = Vector2.Dot(forceUp, v.normalized);
				float absDot = Mathf.Clamp01(Mathf.Abs(dot));
				// Lift pushes against the velocity's component along up, scaled by speed squared.
				// For example, speed 10, a curve value of 0.5 and a lift force of 1.25 give a
				// magnitude of 62.5.
				float lift = -Mathf.Sign(dot) * _liftCurve.Evaluate(Mathf.Abs(absDot)) * _liftForce * Speed * Speed;
				_rb.AddForce(forceUp * lift);

				float dragDot = Vector2.Dot(-transform.right, v.normalized);
				// This maps the dot from -1..1 onto 0..1, so it reads 1 when moving along -right
				// and 0 when moving along +right.
				dragDot = (dragDot + 1) / 2;
				float airDrag = _dragCurve.Evaluate(Mathf.Clamp01(dragDot)) * _dragForce * Speed * Speed;
				if (_boostTimer > 0) {
					_boostTimer -= Time.fixedDeltaTime;
					airDrag *= 0.1f;
				}
				_rb.AddForce(-v.normalized * airDrag);

				// For example, a lift of 125 gives a gliding volume target of 0.5.
				_glidingVolume = Mathf.Abs(lift) / 250;

				float currentRotation = transform.rotation.eulerAngles.z;

				// While turning, the angular velocity is set directly to Turn × 45, clamped to
				// ±1000, with no damping. Once the turn is released, an angular drag of 4 damps
				// the spin.
				if (Turning)
				{
					if (Alive)
					{
						float turnForce = Turn * 45;
						turnForce = Mathf.Clamp(turnForce, -1000, 1000);
						_rb.angularVelocity = turnForce;
						_rb.angularDrag = 0f;
					}
				}
				else
				{
					_rb.angularDrag = 4f;
				}

				// Only a strong negative Straighten, above 10 and stronger than Turn × 5, rotates
				// the wing toward 90°. The offset is wrapped into ±180 first, so from 300° it
				// becomes +150, which ×20 clamps to 1000. From 80° it gives 200.
				if (Mathf.Abs(Straighten) > 10 && Mathf.Abs(Straighten) > Mathf.Abs(Turn * 5f) && Alive)
				{
					if (Straighten < 0)
					{
						float targetRotation = 90;
						float offset = targetRotation - currentRotation;
						if (offset < -180)
						{
							offset += 360;
						}
						else if (offset > 180)
						{
							offset -= 360;
						}
						offset *= 20;
						offset = Mathf.Clamp(offset, -1000, 1000);
						_rb.angularVelocity = offset;
						_rb.angularDrag = 0f;
					}
				}

				// For example, a lift of 100 gives a target deflection of 10 × _deflectionScale,
				// which is 5 at the default scale.
				_targetDeflection = Mathf.Sign(lift) * Mathf.Sqrt(Mathf.Abs(lift)) * _deflectionScale;
			}
		}

		private void OnCollisionEnter2D(Collision2D collision)
		{
			if (!_rb.isKinematic && Alive)
			{
				bool breaking = false;
				bool bouncing = false;
				foreach (ContactPoint2D point in collision.contacts)
				{
					// Goal contacts never break, bounce or explode anything.
					GoalScript goal = point.collider.GetComponentInParent<GoalScript>();
					if (goal == null && Alive)
					{
						if (point.collider.gameObject.layer == DestructibleLayer)
						{
							if (_collisionCooldownTimer <= 0f)
							{
								// otherCollider is the wing's own collider, so the segment that
								// was actually hit is the one removed.
								WingChevronScript chevron = point.otherCollider.gameObject.GetComponent<WingChevronScript>();

								breaking = true;
								GameObject fireworks = Instantiate(_explosionPrefab);
								ParticleSystem fireworksPS = fireworks.GetComponent<ParticleSystem>();

								fireworksPS.transform.position = chevron.transform.position;
								// The cooldown is set inside the loop, so other hurt contacts in
								// the same collision are skipped.
								_collisionCooldownTimer = _collisionCooldown;
								RemoveChevron(chevron);
								_rb.AddForce(point.normal * _collisionForce, ForceMode2D.Impulse);
							}
						}
						else if (point.collider.bounciness > 0.5f)
						{
							bouncing = true;
						}

						ExplodingObstacleScript exploding = point.collider.gameObject.GetComponent<ExplodingObstacleScript>();
						if (exploding != null)
						{
							ExplodeMeshScript explode = point.collider.gameObject.AddComponent<ExplodeMeshScript>();
							explode.ExplosionForce = exploding.ExplosionForce;
						}
					}
				}
				// A break takes priority over a bounce, and a bounce over a bump.
				if (breaking)
				{
					_audioBreak.volume = 1f;
					_audioBreak.Play();
				}
				else if (bouncing) {
					// Relative speed over 50 gives the volume, so 25 gives 0.5. A sound plays only
					// above 0.2, and only when it is louder than the current sound or nothing is
					// playing.
					float volume = Mathf.Clamp01(collision.relativeVelocity.magnitude/50);
					if (_audioSpring.volume < volume || !_audioSpring.isPlaying) {
						if (volume > 0.2f) {
							_audioSpring.volume = volume;
							_audioSpring.Play();
						}
					}
				}
				else
				{
					float volume = Mathf.Clamp01(collision.relativeVelocity.magnitude/50);
					if (_audioBump.volume < volume || !_audioBump.isPlaying) {
						if (volume > 0.2f) {
							_audioBump.volume = volume;
							_audioBump.Play();
						}
					}
				}

			}
		}

		private void Start()
		{
			_rb = GetComponent<Rigidbody2D>();
			_rb.mass = _mass;
			_rb.centerOfMass = new Vector2(0f, 0f);

			Alive = true;

			SetTracerColor(_tracerColor);

			// Five segments at a spacing of 1.1 sit at 0 to 4.4 with their centre at 2.2, so the
			// parent starts at -2.2 and the row is centred from the first frame.
			int numChevrons = 5;
			for (int i = 0; i < numChevrons; i++)
			{
				AddChevron();
			}

			CalculateChevronStates();
			_chevronParent.transform.localPosition = new Vector3(-_chevronCenterX, 0f, 0);
		}

		private void Update()
		{
			// X removes the first segment, Z flashes the tracer red for 2 s, and C adds a segment
			// only when at least one is left.
			if (Input.GetKeyDown(KeyCode.X))
			{
				if (_chevrons.Count > 0)
				{
					RemoveChevron(_chevrons[0]);
				}
			}
			else if (Input.GetKeyDown(KeyCode.Z))
			{
				SetTracerColor(Color.red, 2f);
			}
			else if (Input.GetKeyDown(KeyCode.C))
			{
				if (_chevrons.Count > 0)
				{
					AddChevron();
				}
			}

			// Capping the step at 50 ms stops a long frame from overshooting any of the easing
			// below.
			float deltaTime = Mathf.Min(Time.deltaTime, 0.05f);
			if (_collisionCooldownTimer > 0f)
			{
				_collisionCooldownTimer -= deltaTime;
			}
			if (TeleporterCooldown > 0f)
			{
				TeleporterCooldown -= deltaTime;
			}

			float insideVolume = 0f;
			if (InsideBooster)
			{
				insideVolume = 1f;
				// The flag is cleared every frame, so whatever sets it has to keep setting it to
				// hold the booster volume up.
				InsideBooster = false;
			}

			float changeInGliding = _glidingVolume + insideVolume - _audioGliding.volume;
			_audioGliding.volume += changeInGliding * deltaTime * 5;

			float changeInWind = (_rb.velocity.magnitude / 40) - _audioWind.volume;
			_audioWind.volume += changeInWind * deltaTime * 5;

			foreach (var chevron in _chevrons)
			{
				chevron.UpdateTargetX(deltaTime);
			}
			// Recalculating after the easing keeps the centre in step with where the segments are
			// now.
			CalculateChevronStates();

			float targetX = _chevronParent.transform.localPosition.x;
			float targetXOffset = -_chevronCenterX - targetX;
			targetX += targetXOffset * deltaTime * 5;
			_chevronParent.transform.localPosition = new Vector3(targetX, 0f, 0f);

			float dif = _targetDeflection - _deflection;
			_deflection += dif * deltaTime * 20;
			_deflection = Mathf.Clamp(_deflection, -_maxDeflection, _maxDeflection);

			foreach (var chevron in _chevrons)
			{
				Vector3 pos = chevron.transform.localPosition;
				float dist = pos.x - _chevronCenterX;
				// Segments further from the centre lift more. At distance 2.2 with deflection 5,
				// the offset is (1 − cos 0.55) × 5 ≈ 0.74.
				pos.y = (1 - Mathf.Cos(Mathf.Abs(dist) / 4)) * _deflection;
				chevron.transform.localPosition = pos;

				float zRotation = 0f;
				if (dist != 0)
				{
					// The tilt follows the line from the centre to the segment, and the centre
					// segment itself stays flat.
					zRotation = Mathf.Atan(pos.y/(pos.x - _chevronCenterX));
				}
				chevron.transform.localRotation = Quaternion.Euler(0f, 0f, zRotation * Mathf.Rad2Deg);
			}
		}
	}
}
