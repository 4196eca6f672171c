/*
 * Spins a trigger area that pulls the wing toward its center and, after holding it for 3 seconds,
 * throws it outward for 2.5 seconds. OnTriggerStay2D applies the force and a torque and marks the
 * wing as caught. FixedUpdate clears that mark on each physics step, before Unity sends trigger
 * callbacks, so Update sees it only while the wing is still inside.
 */
using Assets.Scripts.Player;
using UnityEngine;

namespace Assets.Scripts.Level
{
    public class GravityWellScript : MonoBehaviour
    {
        private float _catchDuration = 3f;

        private float _catchTimer;

        private bool _caught;

        [SerializeField]
        private float _force = 20f;

        [SerializeField]
        private float _rotationSpeed = 30f;

        private float _throwDuration = 2.5f;

        private float _throwTimer;

        [SerializeField]
        private float _torque = 20f;

        protected virtual void OnTriggerStay2D(Collider2D other)
        {
            var wingCenter = other.GetComponent<WingCenterScript>();
            if (wingCenter != null)
            {
                var direction = wingCenter.transform.position - transform.position;
                direction.z = 0;
                var distance = direction.magnitude;
                // Flooring the distance at 0.2 caps the force at five times _force, e.g. 100 with
                // the default 20; at distance 4 it is 5.
                if (distance < 0.2f)
                {
                    distance = 0.2f;
                }

                _caught = true;

                float pullScale = 1;
                if (_throwTimer > 0)
                {
                    // During a throw the force reverses and doubles, pushing away from the center.
                    pullScale = -2;
                }

                var rb = wingCenter.Wing.GetComponent<Rigidbody2D>();

                var force = _force / distance * -direction.normalized * pullScale;
                rb.AddForceAtPosition(force, wingCenter.transform.position);
                // The z of this cross product is positive or negative depending on which side of
                // the offset the velocity points. It is scaled by the sine of the angle between
                // them, so head-on or straight-out motion gets no torque.
                var torqueDirection = Vector3.Cross(direction.normalized, rb.velocity.normalized);
                rb.AddTorque(torqueDirection.z * _torque);
            }
        }

        protected virtual void Start() { }

        protected virtual void Update()
        {
            transform.Rotate(new Vector3(0, 0, Time.deltaTime * _rotationSpeed));

            if (_throwTimer > 0)
            {
                _throwTimer -= Time.deltaTime;
                _catchTimer = 0;
            }
            else if (_caught)
            {
                _catchTimer += Time.deltaTime;
                if (_catchTimer > _catchDuration)
                {
                    // While the throw runs, the catch timer is held at zero, so a new 3-second
                    // hold starts once it ends.
                    _throwTimer = _throwDuration;
                }
            }
            else
            {
                // Leaving the well ends the hold, so a later visit starts a new 3 seconds.
                _catchTimer = 0;
            }
        }

        private void FixedUpdate()
        {
            _caught = false;
        }
    }
}
