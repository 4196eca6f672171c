/*
 * Holds an inspector-set explosion force, default 100, exposed read-only for other scripts to
 * query.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Assets.Scripts.Level
{
    public class ExplodingObstacleScript : MonoBehaviour
    {
        [SerializeField]
        private float _explosionForce = 100f;

        public float ExplosionForce
        {
            get { return _explosionForce; }
        }
    }
}
