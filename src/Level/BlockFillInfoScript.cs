using UnityEngine;

namespace Assets.Scripts.Level
{
	/// <summary>
	/// Per-mesh settings for the fill copy that LevelBlockScript adds to blocks.
	/// </summary>
	public class BlockFillInfoScript : MonoBehaviour
	{
		public bool AutoScale
		{
			get { return _autoScale; }
		}

		public bool IgnoreFill
		{
			get { return _ignoreFill; }
		}

		[SerializeField] private bool _autoScale = true;
		[SerializeField] private bool _ignoreFill = false;
	}
}
