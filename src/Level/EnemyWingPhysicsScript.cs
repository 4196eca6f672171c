/*
 * Applies aerodynamic forces to a non-kinematic Rigidbody2D on each physics step. One force acts
 * along the object's up axis and a drag force opposes the motion. Both scale with speed squared
 * and are shaped by inspector curves.
 */
using UnityEngine;

namespace Assets.Scripts.Level
{
    public class EnemyWingPhysicsScript : MonoBehaviour
    {
        [SerializeField]
        private float _dragForce = 0.75f;

        [SerializeField]
        private AnimationCurve _dragCurve;

        [SerializeField]
        private float _liftForce = 1.25f;

        [SerializeField]
        private AnimationCurve _liftCurve;

        private Rigidbody2D _rb;

        private void FixedUpdate()
        {
            // The body is fetched on the first step, so no force is applied during that step.
            if (_rb == null)
            {
                _rb = GetComponent<Rigidbody2D>();
            }
            else if (!_rb.isKinematic)
            {
                var velocity = _rb.velocity;
                var forward = transform.up;
                var speed = velocity.magnitude;
                var forwardVector = new Vector2(forward.x, forward.y).normalized;

                var dotLift = Vector2.Dot(forwardVector, velocity.normalized);
                var dotLiftClamp = Mathf.Clamp01(Mathf.Abs(dotLift));

                // The force points along up, against the sign of the velocity's component on that
                // axis. The curve takes the absolute cosine between up and velocity: 0 when moving
                // sideways, 1 when aligned.
                var liftForce = -Mathf.Sign(dotLift) * _liftCurve.Evaluate(Mathf.Abs(dotLiftClamp)) * _liftForce * speed * speed;
                _rb.AddForce(forwardVector * liftForce);

                var dotDrag = Vector2.Dot(-transform.right, velocity.normalized);

                // Translate the dot value to be (0, 1) instead of (-1, 1).
                dotDrag = (dotDrag + 1) / 2;

                // Example: velocity along -right gives 1, along right gives 0, perpendicular gives
                // 0.5.
                var dragForce = _dragCurve.Evaluate(Mathf.Clamp01(dotDrag)) * _dragForce * speed * speed;
                _rb.AddForce(-velocity.normalized * dragForce);
            }
        }
    }
}
