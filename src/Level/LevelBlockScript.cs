/*
 * Builds a level block prefab's visuals and tells the level how tall the block is. On Awake, when
 * _autoAdjustBlocks is on, each child mesh on the hurt, kill or safe layer is pushed to z = 0 and
 * gets a stripped, shrunken copy parented under it. LevelScript.AddBlock reads Height to stack
 * blocks downward.
 */
using UnityEngine;

namespace Assets.Scripts.Level
{
	public class LevelBlockScript : MonoBehaviour
	{
		/// <summary>
		/// Uses the absolute local y of a child named "Bottom" when one exists, otherwise the
		/// serialized _height.
		/// </summary>
		public float Height
		{
			get
			{
                Transform bottom = transform.FindChild("Bottom");
                if (bottom != null)
				{
					return Mathf.Abs(bottom.transform.localPosition.y);
				}
				return _height;
			}
		}

		private void Awake()
		{
			if (_autoAdjustBlocks)
			{
				// Each qualifying mesh on the hurt, kill or safe layer gets a shrunken inner copy
				// with the fill material, drawn on the fill layer, leaving a 0.5-unit rim of the
				// original visible.
				Material fillMaterial = Resources.Load("Materials/BlockFillMaterial") as Material;
				// Collected before the loop, so clones added during it are never visited again.
				var meshes = GetComponentsInChildren<MeshRenderer>();
				foreach (var mesh in meshes)
				{
					if (mesh.gameObject.layer == Constants.Layers.Hurt || mesh.gameObject.layer == Constants.Layers.Kill || mesh.gameObject.layer == Constants.Layers.Safe)
					{
						var fillInfo = mesh.GetComponent<BlockFillInfoScript>();
						if (fillInfo == null || !fillInfo.IgnoreFill)
						{
							var meshScale = mesh.transform.localScale;

							// A BlockFillInfoScript with AutoScale off keeps the mesh's own z
							// scale.
							if (fillInfo == null || fillInfo.AutoScale)
							{
								meshScale.z = 1.5f;
								mesh.transform.localScale = meshScale;
							}
							var pos = mesh.transform.position;
							pos.z = 0;
							mesh.transform.position = pos;

							// The copy starts with the mesh's z = 0 position and 1.5 z scale;
							// stripping every component but renderer, filter and transform leaves
							// it drawing only, with none of the original's other components.
							var clone = Instantiate(mesh.gameObject);
							var components = clone.GetComponents<Component>();
							foreach (var component in components)
							{
								if (!(component is MeshRenderer) && !(component is MeshFilter) && !(component is Transform))
								{
									Destroy(component);
								}
							}
							// Passing false keeps local values, and local position zero then
							// centres the copy on the mesh.
							clone.transform.SetParent(mesh.transform, false);
							clone.transform.localPosition = Vector3.zero;
							clone.transform.rotation = mesh.transform.rotation;

							float thickness = 0.5f;
							var scale = Vector3.zero;
							// Example: a mesh 4 units wide gives (4 - 0.5) / 4 = 0.875, so the
							// copy covers 3.5 of the parent's 4 units.
							scale.x = (Mathf.Abs(meshScale.x) - thickness) / Mathf.Abs(meshScale.x);
							scale.y = (Mathf.Abs(meshScale.y) - thickness) / Mathf.Abs(meshScale.y);
							scale.z = 1.1f;
							clone.transform.localScale = scale;
							clone.GetComponent<MeshRenderer>().material = fillMaterial;
							clone.layer = Constants.Layers.Fill;
						}
					}
				}
			}
		}

		[SerializeField] private float _height;
		[SerializeField] private bool _autoAdjustBlocks = true;
	}
}
