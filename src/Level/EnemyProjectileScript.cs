/*
 * Moves a projectile at a fixed velocity handed over by its spawner. It deactivates the projectile
 * when its lifetime runs out or, if configured, on any collision.
 */
using Assets.Scripts.Player;
using UnityEngine;

namespace Assets.Scripts.Level
{
    public class EnemyProjectileScript : MonoBehaviour
    {
        [SerializeField]
        private bool _disableOnCollision;

        private float _lifeTime = 15;

        public float LifeTime
        {
            get { return _lifeTime; }
            set { _lifeTime = value; }
        }

        public Vector2 Velocity { get; set; }

        protected void OnCollisionEnter2D(Collision2D collision)
        {
            if (_disableOnCollision)
            {
                gameObject.SetActive(false);
            }
        }

        protected virtual void Start()
        {
            var rb = GetComponent<Rigidbody2D>();
            // The velocity is applied only once, here, so spawners must set it before Start runs;
            // later changes don't reach the Rigidbody2D.
            rb.velocity = Velocity;
        }

        protected virtual void Update()
        {
            _lifeTime -= Time.deltaTime;
            if (_lifeTime < 0)
            {
                gameObject.SetActive(false);
            }
        }
    }
}
