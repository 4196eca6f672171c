/*
 * Runs the in-game HUD and switches between gameplay, the main menu and the win and lose screens.
 * Awake hides the menus. When the level flagged it, Awake also hides the level and HUD and opens
 * the menu, and closing that menu brings them back. Each frame shows the player's time with one
 * decimal, or a frame-rate readout that is toggled by clicking the time.
 */
using Assets.Scripts.Level;
using Assets.Scripts.Ui.Menu;
using Assets.Scripts.Ui;
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Assets.Scripts.Ui
{

	public class UserInterfaceScript : MonoBehaviour
	{
		/// <summary>
		/// Static, so the frame-rate toggle survives scene reloads.
		/// </summary>
		private static bool _showFps = false;

		private int _fpsFrames;
		private float _fpsTimer;
		[SerializeField]
		private GameObject _gameUi;
		[SerializeField]
		private LevelScript _level;
		[SerializeField]
		private GameObject _loseLevelUi;
		[SerializeField]
		private MenuScript _mainMenu;
		[SerializeField]
		private TextMeshProUGUI _timeDecimal;
		[SerializeField]
		private TextMeshProUGUI _timeSeconds;
		[SerializeField]
		private GameObject _winLevelUi;

		public void EndLevel(bool playerWon)
		{
			_gameUi.SetActive(false);

			if (playerWon)
			{
				WinLevelScript script = _winLevelUi.GetComponent<WinLevelScript>();
				script.StartAnimation(_level);
			}
			else
			{
				_loseLevelUi.gameObject.SetActive(true);
			}
		}
		public void NextLevel()
		{
			_level.AdvanceLevel();
		}

		public void OnMenuButtonClicked()
		{
			ToggleMainMenu();
		}

		public void RestartLevel()
		{
			_level.ReloadScene();
		}

		private void Awake()
		{
			// Restores normal speed in case the previous scene was left paused, for example by the
			// F1 toggle below.
			Time.timeScale = 1.0f;

			_mainMenu.gameObject.SetActive(false);
			_loseLevelUi.gameObject.SetActive(false);
			_winLevelUi.gameObject.SetActive(false);

			_mainMenu.MenuClosed += this.OnMainMenuClosed;

			QualitySettings.vSyncCount = 0;

			_timeSeconds.GetComponent<Button>().onClick.AddListener(() => OnTimeClicked());

			if (LevelScript.ShowMenuOnStart)
			{
				_level.gameObject.SetActive(false);
				_gameUi.gameObject.SetActive(false);

				_mainMenu.ShowMenu(1.0f, LevelScript.ShowLevelMenuOnStart, LevelScript.BeatGame);
				// These static flags are one-shot. Clearing them after use stops a later reload of
				// the scene from reopening the menu.
				LevelScript.ShowMenuOnStart = false;
				LevelScript.ShowLevelMenuOnStart = false;
				LevelScript.BeatGame = false;
			}
		}

		private void OnMainMenuClosed(object sender, EventArgs e)
		{
			// Only restores the level and HUD when Awake hid them. A menu opened during play
			// leaves them as they are.
			if (!_level.gameObject.activeSelf)
			{
				_level.gameObject.SetActive(true);
				_gameUi.gameObject.SetActive(true);
			}
		}

		private void OnTimeClicked()
		{
			_showFps = !_showFps;
		}

		private void Start()
		{
		}

		private void ToggleMainMenu()
		{
			if (!_mainMenu.gameObject.activeSelf)
			{
              _mainMenu.ShowMenu(0.25f, false, false);
			}
			else
			{
				_mainMenu.CloseMenu();
			}
		}

		private void Update()
		{
			// Escape only opens the menu and never closes it.
			if (Input.GetKeyUp(KeyCode.Escape) && !_mainMenu.gameObject.activeSelf)
			{
				ToggleMainMenu();
			}

			if (Debug.isDebugBuild && Input.GetKeyUp(KeyCode.F1))
			{
				if (Time.timeScale == 0.0f)
					Time.timeScale = 1.0f;
				else
					Time.timeScale = 0.0f;
			}

			_timeSeconds.text = string.Format("{0}", (int)_level.PlayerTime);
			// Computes the tenths digit. A time of 12.37 gives 123 - 120 = 3, shown as ".3".
			var decimalSeconds = (int)(_level.PlayerTime * 10.0f) - (int)_level.PlayerTime * 10;
			_timeDecimal.text = string.Format(".{0}", decimalSeconds);
			if (_showFps)
			{
				// Frames and time build up until more than 5 seconds have passed and then restart,
				// so the readout averages over up to about five seconds.
				if (_fpsTimer > 5.0f)
				{
					_fpsTimer = 0.0f;
					_fpsFrames = 0;
				}
				_fpsFrames++;
				_fpsTimer += Time.deltaTime;
				_timeSeconds.text = string.Format("{0}", (int)(_fpsFrames / _fpsTimer));
				_timeDecimal.text = string.Empty;
			}
		}
	}
}
