/*
 * Makes an enemy fire projectiles on a fixed delay while its StickyScript reports it as active.
 * Each shot plays a sound and spawns the prefab at the muzzle transform. The new projectile gets a
 * lifetime and a fixed world velocity, which it applies in its own Start.
 */
using UnityEngine;

namespace Assets.Scripts.Level
{
    public class EnemyScript : MonoBehaviour
    {
        [SerializeField]
        private float _fireDelay;

        private float _fireTimer;

        [SerializeField]
        private GameObject _projectilePrefab;

        [SerializeField]
        private Transform _projectileStart;

        private StickyScript _stickyScript;

        [SerializeField]
        private AudioScript.SoundEffect _fireSoundEffect = AudioScript.SoundEffect.EnemyFire1;

        [SerializeField]
        private float _projectileLifeTime = 10f;

        [SerializeField]
        private Vector2 _velocity = Vector2.zero;

        protected virtual void Start()
        {
            // Starting at the full delay means the first shot comes one delay after activation,
            // not at once.
            _fireTimer = _fireDelay;
            _stickyScript = GetComponent<StickyScript>();
        }

        protected virtual void Update()
        {
            // Without a StickyScript on the same object the enemy never fires.
            if (_stickyScript != null && _stickyScript.CurrentlyActive)
            {
                if (_fireTimer > 0)
                {
                    _fireTimer -= Time.deltaTime;
                }
                else
                {
                    FireProjectile();
                    _fireTimer = _fireDelay;
                }
            }
        }

        private void FireProjectile()
        {
            Game.Instance.Audio.PlaySoundEffect(_fireSoundEffect, 1f);

            var projectileObject = Instantiate(_projectilePrefab);
            projectileObject.transform.position = _projectileStart.position;
            projectileObject.transform.rotation = _projectileStart.rotation;
            var projectile = projectileObject.GetComponent<EnemyProjectileScript>();
            projectile.LifeTime = _projectileLifeTime;
            // The muzzle's rotation sets the projectile's orientation, but this velocity is fixed
            // in world space and does not follow it.
            projectile.Velocity = _velocity;
        }
    }
}
