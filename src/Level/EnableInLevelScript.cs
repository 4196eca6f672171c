/*
 * Deactivates this object on Awake unless the current LevelScript level and stage match the
 * configured ones. A value of -1 in either field means any value, and the stage is checked only
 * when the level passes.
 */
using UnityEngine;

namespace Assets.Scripts.Level
{
    public class EnableInLevelScript : MonoBehaviour
    {
        [SerializeField]
        private int _level = -1;

        [SerializeField]
        private int _stage = -1;

        private void Awake()
        {
            var level = LevelScript.Level;
            var stage = LevelScript.Stage;

            if (_level != -1 && level != _level)
            {
                gameObject.SetActive(false);
            }
            else if (_stage != -1 && stage != _stage)
            {
                gameObject.SetActive(false);
            }
        }
    }
}
