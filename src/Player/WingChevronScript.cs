/*
 * One wing segment. It eases its local x toward a target set by the wing, takes on a target
 * colour, and finds its wing through the parent chain.
 */
using UnityEngine;

namespace Assets.Scripts.Player
{
	public class WingChevronScript : MonoBehaviour
	{
		private Material _material;

		[SerializeField]
		private MeshRenderer _mesh;

		public Color TargetColor { get; internal set; }

		public float TargetX { get; set; }

		public WingScript Wing
		{
			get
			{
				WingScript wing = GetComponentInParent<WingScript>();
				if (wing != null)
				{
					return wing;
				}
				return null;
			}
		}

		private Transform _transform;

		/// <summary>
		/// Each call closes the gap by deltaTime × 5, about 8% per frame at 60 fps, so the segment
		/// glides toward TargetX instead of jumping there.
		/// </summary>
		public void UpdateTargetX(float deltaTime)
		{
			Vector3 position = _transform.localPosition;
			if (position.x != TargetX)
			{
				float dif = TargetX - position.x;
				position.x += dif * deltaTime * 5;
				_transform.localPosition = position;
			}

			_material.color = TargetColor;
			_mesh.material = _material;
		}

		private void Awake()
		{
			_transform = transform;
			_material = _mesh.material;

			// Trails are switched off unless graphics quality is High.
			if (Game.Instance.UserSettings.Graphics != UserSettings.GraphicsQuality.High)
			{
				TrailRenderer[] wingTrails = GetComponentsInChildren<TrailRenderer>();
				if (wingTrails != null)
				{
					foreach (TrailRenderer tr in wingTrails)
					{
						if (tr != null)
						{
							tr.gameObject.SetActive(false);
						}
					}
				}
			}
		}
	}
}
