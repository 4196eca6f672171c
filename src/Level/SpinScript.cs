using UnityEngine;

namespace Assets.Scripts.Level
{
	public class SpinScript : MonoBehaviour
	{
		// Use this for initialization
		void Start ()
		{
		}
	
		// Update is called once per frame
		void Update ()
		{
			// Degrees per second about z; negative spins clockwise.
			transform.Rotate(new Vector3(0f, 0f, 1f), _speed * Time.deltaTime);
		}

		[SerializeField] private float _speed;
	}
}
