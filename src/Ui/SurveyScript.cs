/*
 * Runs the feedback scene. Two sliders rate difficulty and fun, and their whole-number values are
 * echoed into labels. Submit posts those values as a form together with the level, stage, play
 * time, device identifier and game version. The scene then returns to the game scene whether the
 * request fails or not. Callers fill in the static level properties before ShowSurvey loads the
 * scene.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;

namespace Assets.Scripts.Ui
{

	public class SurveyScript : MonoBehaviour
	{
		[SerializeField]
		private Slider _sliderDifficulty;
		[SerializeField]
		private Slider _sliderFun;
		[SerializeField]
		private TextMeshProUGUI _submitButtonText;
		/// <summary>
		/// Set on the first submit and never cleared, so later clicks are ignored until the scene
		/// loads again.
		/// </summary>
		private bool _submitting;
		[SerializeField]
		private TextMeshProUGUI _valueDifficulty;
		[SerializeField]
		private TextMeshProUGUI _valueFun;

		public static int LevelNumber { get; set; }
		public static int LevelTime { get; set; }
		public static int StageNumber { get; set; }

		public static void ShowSurvey()
		{
			SceneManager.LoadScene("Survey");
		}

		public void OnCancelClicked()
		{
			SceneManager.LoadScene("Game");
		}

		public void OnSubmitClicked()
		{
			if (!_submitting)
			{
				_submitting = true;
				StartCoroutine(SubmitForm());
				_submitButtonText.text = "SENDING...";
			}
		}

		private void OnSliderChanged()
		{
			// Both labels are read straight from the sliders, so the listeners ignore the value
			// passed in. Fractional values are truncated.
			_valueDifficulty.text = ((int)_sliderDifficulty.value).ToString();
			_valueFun.text = ((int)_sliderFun.value).ToString();
		}

		private void Start()
		{
			_sliderDifficulty.onValueChanged.AddListener(x => OnSliderChanged());
			_sliderFun.onValueChanged.AddListener(x => OnSliderChanged());
		}

		private IEnumerator SubmitForm()
		{
		// Because the coroutine yields first, the button text set just after StartCoroutine shows
		// before the request starts.
		yield return new WaitForEndOfFrame();
		Debug.Log("Submitting feedback");
			var form = new WWWForm();
			form.AddField("Difficulty", (int)_sliderDifficulty.value);
			form.AddField("Fun", (int)_sliderFun.value);
			form.AddField("LevelNumber", LevelNumber);
			form.AddField("StageNumber", StageNumber);
			form.AddField("LevelTime", LevelTime);
			form.AddField("DeviceId", SystemInfo.deviceUniqueIdentifier);
			form.AddField("Version", Game.Version.ToString());
			string url = "http://feedback.example/AeroEffect/SubmitFeedback";
		var submitRequest = new WWW(url, form);
		yield return submitRequest;
		if (submitRequest.error != null)
		{
			Debug.Log("Server returned error: " + submitRequest.error);
		}
		else
		{
			Debug.Log("Server responded: " + submitRequest.text);
		}
		SceneManager.LoadScene("Game");
	}

		private void Update()
		{
		}
	}
}
