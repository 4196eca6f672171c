/*
 * Exposes the WingScript above this object, which is looked up once in Awake.
 */
using UnityEngine;

namespace Assets.Scripts.Player
{
	public class WingCenterScript : MonoBehaviour
	{
		public WingScript Wing { get; private set; }

		private void Awake()
		{
			Wing = GetComponentInParent<WingScript>();
		}
	}
}
