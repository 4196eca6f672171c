using UnityEngine;

namespace Assets.Scripts.Level
{	
	/// <summary>
    /// Needed to place objects in level design.
    /// </summary>
	public class ObjectPlaceholderScript : MonoBehaviour
	{
		protected virtual void Start()
		{
			// The prefab is spawned as a child at the placeholder's origin, so moving the
			// placeholder moves the spawned object.
			var spawnedObject = Instantiate(_prefab);
			spawnedObject.transform.SetParent(transform, false);
			spawnedObject.transform.localPosition = Vector3.zero;
		}
		[SerializeField] private GameObject _prefab;
	}
}
