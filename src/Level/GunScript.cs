/*
 * Fires projectiles along the muzzle's up direction on a fixed delay while the level's wing is
 * vertically near this gun. Update turns firing on or off from the wing's height and counts down
 * the timer. FireProjectile plays a sound and spawns the prefab with a lifetime and velocity,
 * which the projectile applies in its own Start.
 */
using Assets.Scripts.Player;
using UnityEngine;

namespace Assets.Scripts.Level
{
    public class GunScript : MonoBehaviour
    {
        [SerializeField]
        private float _distanceActivate = 100;

        [SerializeField]
        private float _distanceDeactivate = 100;

        private bool _active;

        [SerializeField]
        private float _fireDelay;

        private float _fireTimer;

        [SerializeField]
        private GameObject _projectilePrefab;

        [SerializeField]
        private float _projectileSpeed;

        [SerializeField]
        private Transform _projectileStart;

        private WingScript _wing;

        [SerializeField]
        private AudioScript.SoundEffect _fireSoundEffect = AudioScript.SoundEffect.EnemyFire1;

        [SerializeField]
        private float _projectileLifeTime = 10f;

        protected virtual void Start()
        {
            _wing = LevelScript.Instance.Wing;
        }

        protected virtual void Update()
        {
            var y = transform.position.y;
            var wingY = _wing.transform.position.y;
            // Firing stops once the wing is more than _distanceDeactivate below the gun and starts
            // once it is less than _distanceActivate above; while the wing is higher than that,
            // the previous state is kept. Example with defaults: a gun at y 300 turns on for wing
            // heights from 200 up to just under 400.
            if (wingY < y - _distanceDeactivate)
            {
                _active = false;
            }
            else if (wingY < y + _distanceActivate)
            {
                _active = true;
            }

            if (_active)
            {
                // The timer starts at zero, so the first activation fires immediately.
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
            // Unlike enemy shots, the velocity follows the muzzle's facing.
            projectile.Velocity = _projectileSpeed * _projectileStart.up;
        }
    }
}
