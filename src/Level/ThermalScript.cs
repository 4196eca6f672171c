/*
 * Pushes each wing segment inside the trigger along the wing's up axis and draws the area as a
 * scrolling, tiled texture. The push shrinks as the wing tilts away from the thermal's up axis,
 * fades near the top of the area and is split across the segments. Start reshapes a per-object
 * mesh copy to the fade height.
 */
using Assets.Scripts.Player;
using UnityEngine;

namespace Assets.Scripts.Level
{
	public class ThermalScript : MonoBehaviour
	{
		private const float GlobalThermalForceScale = 5f;

		private Material _material;
		[SerializeField]
		private float _visualPercentage = 0f;

		[SerializeField]
		private float _chevrons = 2.0f;

		[SerializeField]
		private float _force = 20f;

		[SerializeField]
		private float _forcePercentage = 0.9f;

		protected virtual void OnTriggerStay2D(Collider2D other)
		{
			WingChevronScript wingChevron = other.GetComponent<WingChevronScript>();
			if (wingChevron != null && wingChevron.Wing != null)
			{
				Vector3 wingUp = wingChevron.Wing.transform.up;
				float forceScale = Vector3.Dot(transform.up, wingUp);

				float fade = 1f;
				Vector3 point = transform.InverseTransformPoint(wingChevron.transform.position);
				// For a unit-high area centred on its origin this runs from 0 at the bottom to 1
				// at the top. Above _forcePercentage the force falls off linearly: 0.95 against
				// 0.9 gives a fade of 0.5.
				float percentage = point.y + 0.5f;
				if (percentage > _forcePercentage)
				{
					fade = 1f - (percentage - _forcePercentage) / (1f - _forcePercentage);
				}

				// Dividing by the segment count keeps the total push the same however many
				// segments are inside.
				float currentForceMultiplier = 1f / wingChevron.Wing.ChevronCount;
				Vector2 force = _force * GlobalThermalForceScale * forceScale * fade * currentForceMultiplier * wingUp;
				Rigidbody2D rb = wingChevron.Wing.GetComponent<Rigidbody2D>();
				rb.AddForceAtPosition(force, wingChevron.transform.position);
			}
		}

		protected virtual void Start()
		{
			_material = GetComponent<MeshRenderer>().material;
			
			// The number of tiles across x always comes out as _chevrons, and y keeps the object's
			// aspect. A scale of (6, 30) gives (1, 5), which the factor of 2 turns into (2, 10).
			Vector2 textureScale = transform.localScale / 6f;
			float scale = _chevrons / textureScale.x;
			textureScale *= scale;
			
			_material.mainTextureScale = textureScale;
			
			MeshFilter filter = GetComponent<MeshFilter>();
			Mesh mesh = filter.mesh;
			
			Color[] colors = new Color[mesh.vertices.Length];
			for (int i = 0; i < colors.Length; i++)
			{
				colors[i] = new Color(1f, 1f, 1f, 1f);
			}

			colors[3] = new Color(1f, 1f, 1f, 0f);
			colors[2] = new Color(1f, 1f, 1f, 0f);
			mesh.colors = colors;


			// Vertices 0 and 1 and their UV v are moved to the same height, so the texture is cut
			// there rather than stretched.
			float visualUV = _forcePercentage;
			if (_visualPercentage > 0f)
			{
				visualUV = _visualPercentage;
			}
			Vector3[] vertices = mesh.vertices;
			vertices[0].y = visualUV - 0.5f;
			vertices[1].y = visualUV - 0.5f;
			mesh.vertices = vertices;
			Vector2[] uvs = mesh.uv;
			uvs[0].y = visualUV;
			uvs[1].y = visualUV;
			mesh.uv = uvs;
			filter.mesh = mesh;
		}

		protected virtual void Update()
		{
			_material.mainTextureOffset = new Vector2(0f, Time.time * -_force * 0.075f);
		}
	}
}
