/*
 * Serialized per-level settings that LevelScript.BuildLevel reads from the loaded level prefab:
 * wall mode, fog colour and a header name, empty by default.
 */
using UnityEngine;

namespace Assets.Scripts.Level
{
	public class LevelInfoScript : MonoBehaviour
	{
		public bool EasyWalls
		{
			get { return _easyWalls; }
		}

		public Color FogColor
		{
			get { return _fogColor; }
		}

		public string LevelName
		{
			get { return _levelName; }
		}

		[SerializeField] private bool _easyWalls = true;
		[SerializeField] private Color _fogColor = new Color32(0x00, 0xD5, 0xff, 0xff);
		[SerializeField] private string _levelName = string.Empty;
	}
}
