using DG.Tweening;
using UnityEngine;

namespace Assets.Scripts.Level
{
    /// <summary>
    /// Fades the renderer's material to transparent, then destroys the object.
    /// </summary>
    public class DestroyOnFade : MonoBehaviour
    {
        [SerializeField]
        private float _fadeDuration = 1.5f;

        private void Start()
        {
            var material = GetComponent<Renderer>().material;
            var transparent = material.color;
            transparent.a = 0f;
            DOTween.To(() => material.color, c => material.color = c, transparent, _fadeDuration).OnComplete(() => Destroy(gameObject));
        }
    }
}
