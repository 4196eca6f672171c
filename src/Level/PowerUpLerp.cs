/*
 * Sweeps the material colour back and forth between two colours, one full sweep every _duration
 * seconds, driven by the global Time.time.
 */
using UnityEngine;

namespace Assets.Scripts.Level
{
	public class PowerUpLerp : MonoBehaviour
	{
	private Renderer _renderer;

	[SerializeField]
	private float _duration = 2f;

	[SerializeField]
	private Color _powerUpMain = Color.white;

	[SerializeField]
	private Color _powerUpMain1 = Color.white;

	void Start()
	{
		_renderer = GetComponent<Renderer>();
		_renderer.material.color = _powerUpMain;
	}

	void Update()
	{
		float lerp = Mathf.PingPong(Time.time, _duration) / _duration;
		_renderer.material.color = Color.Lerp(_powerUpMain, _powerUpMain1, lerp);
	}
	}
}
