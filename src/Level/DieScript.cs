/*
 * Removes this object on its first unshielded collision and spawns a brief explosion effect where
 * it was. Hits from colliders that have a PreventDieScript on them or a parent are ignored.
 * Nothing is hidden or spawned when the level's wing is more than 15 units below.
 */
using UnityEngine;

namespace Assets.Scripts.Level
{
    public class DieScript : MonoBehaviour
    {
        private bool _exploded;

        [SerializeField]
        private GameObject _particleSystemPrefab;

        private void Awake() { }

        private void OnCollisionEnter2D(Collision2D collision)
        {
            if (_exploded)
            {
                return;
            }

            var shield = collision.collider.GetComponentInParent<PreventDieScript>();
            if (shield != null)
            {
                return;
            }

            // Set before the distance test, so even a far hit ends all later handling of
            // collisions.
            _exploded = true;
            var position = transform.position;

            var wingY = LevelScript.Instance.Wing.transform.position.y;
            var deltaY = wingY - position.y;
            // Example: wing at y 0 and object at y 20 gives deltaY -20, so the hit counts as far.
            var far = deltaY < -15f;
            if (far)
            {
                return;
            }

            gameObject.SetActive(false);

            if (_particleSystemPrefab != null)
            {
                var explosionParticleSystem = Instantiate(_particleSystemPrefab);
                var t = explosionParticleSystem.transform;
                t.position = position;
                t.localScale = Vector3.one;
                t.localRotation = Quaternion.identity;
                Destroy(explosionParticleSystem.gameObject, 0.75f);
            }
        }
    }
}
