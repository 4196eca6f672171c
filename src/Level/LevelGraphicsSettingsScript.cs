using UnityEngine;

namespace Assets.Scripts.Level
{
	/// <summary>
	/// Niche script to handle deactivating gameobjects based on graphics settings
	/// </summary>
	public class LevelGraphicsSettingsScript : MonoBehaviour
	{
		/// <summary>
		/// Disabling is one-way; calling it again after a quality change never re-enables objects.
		/// </summary>
		public void ApplyGraphics()
		{
			var graphics = Game.Instance.UserSettings.Graphics;

			// Low disables both lists, so anything hidden on Medium is hidden on Low as well.
			if (graphics == UserSettings.GraphicsQuality.Low) //everything off on low
			{
				DisableGameObjects(_lowQualityDisableList);
				DisableGameObjects(_mediumQualityDisableList);
			}
			else if (graphics == UserSettings.GraphicsQuality.Medium)
			{
				DisableGameObjects(_mediumQualityDisableList);
			}
			else if (graphics == UserSettings.GraphicsQuality.High)
			{
				//nothing to do, everything is enabled by default
			}
		}

		/// <summary>
		/// Null lists and null entries are skipped.
		/// </summary>
		private void DisableGameObjects(GameObject[] gameObjectList)
		{
			if (gameObjectList != null)
			{
				foreach (var go in gameObjectList)
				{
					if (go != null)
					{
						go.SetActive(false);
					}
				}
			}
		}

		[SerializeField] private GameObject[] _lowQualityDisableList;
		[SerializeField] private GameObject[] _mediumQualityDisableList;
	}
}
