/*
 * Lazily created singleton. On first access it detects the platform, instantiates the Audio prefab
 * from Resources, loads and applies user settings, counts the run and creates the game service;
 * other code reaches all of these through Game.Instance.
 */
using UnityEngine;
using System;

namespace Assets.Scripts
{
	public class Game
	{
		private static Game _instance;

		private Game()
		{
		}

		public static Game Instance
		{
			get
			{
				if (_instance == null)
				{
					Load();
				}

				return _instance;
			}
		}

		public static Version Version
		{
			get { return new Version(0, 7, 1); }
		}

		public AppStore AppStore
		{
			get;
			private set;
		}


		public AudioScript Audio
		{
			get;
			private set;
		}

		public GameService GameService
		{
			get;
			private set;
		}

		public bool Mobile
		{
			get;
			private set;
		}

		public UserSettings UserSettings
		{
			get;
			private set;
		}

		public static void Load()
		{
			if (_instance == null)
			{
				_instance = new Game();
				_instance.AppStore = GamePlatform.AppStore;

				switch (GamePlatform.RuntimePlatform)
				{
					case RuntimePlatform.Android:
					case RuntimePlatform.IPhonePlayer:

						// Only Android and iPhone set Mobile; every other platform leaves it
						// false.
						_instance.Mobile = true;
						break;
				}

				GameObject audioObject = UnityEngine.Object.Instantiate(Resources.Load("Audio")) as GameObject;
				_instance.Audio = audioObject.GetComponent<AudioScript>();
				_instance.UserSettings = new UserSettings();
				_instance.UserSettings.ApplySettings();
				// Incremented once per process, because Load runs its body only while no instance
				// exists.
				_instance.UserSettings.NumApplicationRuns++;
				Debug.LogFormat("Version: {0}. Num Runs: {1}", Version.ToString(), _instance.UserSettings.NumApplicationRuns);
				_instance.GameService = new GameService();

                Debug.Log("DPI: " + Screen.dpi);
			}
		}

		public Color GetStageColor(int stageNumber)
		{
			Color[] colors = new Color[] { new Color32(0, 234, 255, 255), new Color32(0, 255, 0, 255), new Color32(255, 162, 39, 255), new Color32(255, 0, 237, 255), new Color32(255, 0, 0, 255) };

			// stageNumber is 1-based over five colors: 1 gives cyan and 5 gives red. Values
			// outside 1 to 5 throw IndexOutOfRangeException.
			return colors[stageNumber - 1];
		}
	}
}
