/*
 * Moves a 2D body toward the player's wing once chasing starts. Chasing starts in Start when
 * _chaseOnEnable is set, or when a wing collider enters this object's trigger. Either way, a
 * Rigidbody2D is fetched or added, and FixedUpdate and Update act only once one exists.
 * FixedUpdate first steers through the children of _path in order, then homes on the wing cached
 * in Start. Update turns the body to face its velocity or the current waypoint. Collisions with
 * the wing, walls or hurt layers can deactivate the object or pause homing.
 */
using Assets.Scripts.Player;
using UnityEngine;

namespace Assets.Scripts.Level {
    public class ChaseScript : MonoBehaviour {
        [SerializeField]
        private bool _alignWithVelocity;
        [SerializeField]
        private bool _chaseOnEnable;
        [SerializeField]
        private bool _dieOnHurtCollision;
        [SerializeField]
        private bool _dieOnWallCollision;
        [SerializeField]
        private bool _dieOnWingCollision;
        [SerializeField]
        private GameObject _diePrefab;

        [SerializeField]
        private float _drag;

        [SerializeField]
        private float _force = 10;

        [SerializeField]
        private float _gravityScale;

        [SerializeField]
        private float _mass = 1;

        [SerializeField]
        private float _pathAcceleration = 0.35f;

        [SerializeField]
        private float _pathMaxTurnRate = 200;

        [SerializeField]
        private float _pathTurnAcceleration = 40;

        [SerializeField]
        private Transform _path;

        /// <summary>
        /// Index of the _path child being steered toward; it only ever increases.
        /// </summary>
        private int _pathIndex;
        /// <summary>
        /// Multiplier on path force, starting at 0 and ramping toward 1, so path motion eases in.
        /// </summary>
        private float _pathSpeed;
        /// <summary>
        /// Stays null until StartChasing, which keeps all movement and rotation off.
        /// </summary>
        private Rigidbody2D _rb;

        private float _targetAngle;
        private Transform _transform;

        private WingScript _wing;

        [SerializeField]
        private float _wingCollisionCooldown = 1;

        /// <summary>
        /// Counts down in Update; homing on the wing is skipped while it is above zero.
        /// </summary>
        private float _wingCollisionTimer;

        private void Awake() {
            _transform = transform;
        }

        /// <summary>
        /// Spawns the optional effect at the current position, then deactivates rather than
        /// destroys the object.
        /// </summary>
        private void Die() {
            if (_diePrefab != null) {
                var die = Instantiate(_diePrefab);
                die.transform.position = transform.position;
            }
            gameObject.SetActive(false);
        }

        private void FixedUpdate() {
            if (_rb != null && _force != 0) {
                if (_path != null) {
                    if (_pathIndex < _path.childCount) {
                        var target = _path.GetChild(_pathIndex);
                        Vector3 disp = target.position - _transform.position;
                        // Within 5 units a waypoint counts as reached; after the last child, _path
                        // is cleared so the next step homes on the wing.
                        if (disp.magnitude < 5) {
                            if (_pathIndex < _path.childCount - 1) {
                                _pathIndex++;
                            } else {
                                _path = null;
                            }
                        } else {
                            // The force is zero on the first step, because _pathSpeed starts at 0.
                            _rb.AddForce(disp.normalized * _force * _pathSpeed);
                            if (_pathSpeed < 1) {
                                // With the default 0.35 and a 0.02 s step, this adds 0.007 per
                                // step, so _pathSpeed reaches 1 after about 143 steps.
                                _pathSpeed += Mathf.Clamp01(_pathAcceleration * Time.fixedDeltaTime);
                            }
                        }
                    }
                } else if (_wingCollisionTimer <= 0) {
                    Vector3 disp = _wing.transform.position - _transform.position;
                    // The force has fixed magnitude _force and uses only the direction, so
                    // distance does not change its strength.
                    _rb.AddForce(disp.normalized * _force);
                }
            }
        }

        private void OnCollisionEnter2D(Collision2D collision) {
            var wing = collision.collider.GetComponentInParent<WingScript>();
            if (wing != null) {
                if (_dieOnWingCollision) {
                    Die();
                } else {
                    // A non-lethal wing hit pauses homing for _wingCollisionCooldown seconds.
                    _wingCollisionTimer = _wingCollisionCooldown;
                }
            }

            if (_dieOnWallCollision) {
                // Both Safe and Wall layers count as walls here.
                if (collision.collider.gameObject.layer == Constants.Layers.Safe || collision.collider.gameObject.layer == Constants.Layers.Wall) {
                    Die();
                }
            }

            if (_dieOnHurtCollision && collision.collider.gameObject.layer == Constants.Layers.Hurt) {
                Die();
            }
        }

        private void OnTriggerEnter2D(Collider2D collider) {
            var wing = collider.GetComponentInParent<WingScript>();
            if (wing != null) {
                StartChasing();
            }
        }

        private void Start() {
            _wing = LevelScript.Instance.Wing;
            if (_chaseOnEnable) {
                StartChasing();
            }
        }

        /// <summary>
        /// Drag, mass and gravity scale are applied only when the body is added here, not to a
        /// Rigidbody2D already on the object.
        /// </summary>
        private void StartChasing() {
            if (_rb == null) {
                _rb = gameObject.GetComponent<Rigidbody2D>();
                if (_rb == null) {
                    _rb = gameObject.AddComponent<Rigidbody2D>();
                    _rb.drag = _drag;
                    _rb.mass = _mass;
                    _rb.gravityScale = _gravityScale;
                }
            }
        }

        private void Update() {
            if (_wingCollisionTimer > 0) { _wingCollisionTimer -= Time.deltaTime; }
            if (_rb != null) {
                if (_alignWithVelocity) {
                    var velocity = _rb.velocity;
                    _targetAngle = Mathf.Atan2(velocity.y, velocity.x) * Mathf.Rad2Deg;
                    float currentAngle = transform.rotation.eulerAngles.z;

                    // Wraps the angle difference to take the shorter turn. For example, target
                    // -170 and current 190 give -360, which wraps to 0.
                    float da = _targetAngle - currentAngle;
                    if (da < -180f) {
                        da += 360f;
                    } else if (da > 180f) {
                        da -= 360f;
                    }
                    // A proportional turn with a gain of 20, capped at 1000 degrees per second.
                    // For example, a 30 degree gap gives 600.
                    da = Mathf.Clamp(da * 20f, -1000f, 1000f);

                    _rb.angularVelocity = da;
                } else if (_path != null) {
                    var target = _path.GetChild(_pathIndex);
                    Vector3 disp = target.position - transform.position;
                    _targetAngle = Mathf.Atan2(disp.y, disp.x) * Mathf.Rad2Deg;
                    float currentAngle = transform.rotation.eulerAngles.z;

                    float da = _targetAngle - currentAngle;
                    if (da < -180f) {
                        da += 360f;
                    } else if (da > 180f) {
                        da -= 360f;
                    }
                    // With the defaults, a 10 degree gap gives 400, which is capped to 200 degrees
                    // per second.
                    da = Mathf.Clamp(da * _pathTurnAcceleration, -_pathMaxTurnRate, _pathMaxTurnRate);

                    _rb.angularVelocity = da;
                }
            }
        }
    }

}
