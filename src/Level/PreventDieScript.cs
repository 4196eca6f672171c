/*
 * Has no members, so only its presence on an object can matter.
 */
using UnityEngine;

namespace Assets.Scripts.Level
{
	public class PreventDieScript : MonoBehaviour
	{
	}
}
