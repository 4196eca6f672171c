/*
 * Caps the frame rate at 60 with vsync off and fades the image in over one second. After 2.5 s it
 * loads the game data, restores the last stage and level, starts that stage's music and opens the
 * Game scene.
 */
using Assets.Scripts.Level;
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Assets.Scripts
{
	public class StartupScript : MonoBehaviour
	{
		[SerializeField]
		private Image _image;

		private IEnumerator Load()
		{
			yield return new WaitForSeconds(2.5f);
			// Game.Load runs before Game.Instance is first read.
			Game.Load();

			int stageNumber = 1;
			int levelNumber = 1;
			Game.Instance.UserSettings.GetLastLevelPlayed(out stageNumber, out levelNumber);

			LevelScript.Level = levelNumber;
			LevelScript.Stage = stageNumber;
			LevelScript.ShowMenuOnStart = true;

			Game.Instance.Audio.PlayBackgroundMusic(stageNumber);
			SceneManager.LoadScene("Game");
		}

		private void Start()
		{
			QualitySettings.vSyncCount = 0;
			Application.targetFrameRate = 60;

			_image.color = new Color(1f, 1f, 1f, 0f);
			DOTween.To(() => { return _image.color.a; },
				x => { _image.color = new Color(1f, 1f, 1f, x); },
				1f, 1f);

			StartCoroutine(Load());
		}
	}
}
