/*
 * Keeps the player's options and progress in PlayerPrefs. The constructor reads the options once,
 * and only SaveSettings writes them back, except the run count, which its setter stores
 * immediately. Progress is stored under keys built from stage and level numbers: scores,
 * fixed-point best times, stage unlock flags, notification flags, the crash count and the last
 * level played. ApplySettings turns the graphics choice into a named quality level for the current
 * platform.
 */
using UnityEngine;
using System;
using System.Text;

namespace Assets.Scripts
{
	public class UserSettings
	{
		private int _numApplicationRuns;

		public enum GraphicsQuality { Low, Medium, High }

		public GraphicsQuality Graphics { get; set; }
		public float MusicVolume { get; set; }
		public int NumApplicationRuns
		{
			get
			{
				return _numApplicationRuns;
			}
			set
			{
				_numApplicationRuns = value;
				PlayerPrefs.SetInt("NumApplicationRuns", _numApplicationRuns);
			}
		}
		public float Sensitivity { get; set; }
		public float SoundVolume { get; set; }
		public bool VideoReplayEnabled { get; set; }
		/// <summary>
		/// Queried from the recording library on every read and never stored.
		/// </summary>
		public bool VideoReplaySupported { get { return Everyplay.IsRecordingSupported(); } }

		public UserSettings()
		{
			LoadSettings();
		}

		public void ApplySettings()
		{
			string qualityName;
			// Builds names such as "Mobile-Medium" or "PC-High". Any value other than Low or
			// Medium maps to High.
			if (Game.Instance.Mobile)
				qualityName = "Mobile-";
			else
				qualityName = "PC-";

			if (Graphics == GraphicsQuality.Low)
				qualityName += "Low";
			else if (Graphics == GraphicsQuality.Medium)
				qualityName += "Medium";
			else
				qualityName += "High";

			SetUnityQualityLevel(qualityName);
		}

		public int GetBestLevelTime(int stageNumber, int levelNumber)
		{
			// Returns -1 when no best time is stored for the level.
			return PlayerPrefs.GetInt(GetBestTimePlayerPrefsKey(stageNumber, levelNumber), -1);
		}

		public void GetLastLevelPlayed(out int stageNumber, out int levelNumber)
		{
			try
			{
				var lastLevel = PlayerPrefs.GetString("LastLevel");
				if (!string.IsNullOrEmpty(lastLevel))
				{
					var split = lastLevel.Split(new[] { ',' });
					// The stored string must be exactly "stage,level". Anything else, including a
					// parse failure caught below, falls back to stage 1, level 1.
					if (split.Length == 2)
					{
						stageNumber = int.Parse(split[0]);
						levelNumber = int.Parse(split[1]);
						return;
					}
				}
			}
			catch(System.Exception ex)
			{
				Debug.Log(string.Format("Failed to get last stage played: {0}", ex.ToString()));
			}
			stageNumber = 1;
			levelNumber = 1;
		}

		public int GetLevelScore(int stageNumber, int levelNumber)
		{
			return PlayerPrefs.GetInt(GetLevelPlayerPrefsKey(stageNumber, levelNumber), 0);
		}

		public int GetPlayerCrashCount()
		{
			return PlayerPrefs.GetInt ("PlayerCrashCount");
		}

		public int GetStageProgress(int stageNumber)
		{
			var total = 0;
			// Sums the scores of levels 1 to 10, and levels with no stored score count as 0.
			const int levelCount = 10;
			for (var i = 1; i <= levelCount; i++)
			{
				total += GetLevelScore(stageNumber, i);
			}
			return total;
		}

		public bool HasSeenNotification(string notificationId)
		{
			return PlayerPrefs.GetInt(GetNotificationIdPlayerPrefName(notificationId), 0) > 0;
		}

		public void IncrementPlayerCrashCount()
		{
			int playerCrashCount = GetPlayerCrashCount() + 1;

			PlayerPrefs.SetInt("PlayerCrashCount", playerCrashCount);
		}

		public bool IsStageUnlocked(int stageNumber)
		{
			// Stage 1 is always open whatever its stored flag holds, so ResetProgress clearing
			// that flag has no effect here.
			if (stageNumber == 1)
				return true;
			else
				return PlayerPrefs.GetInt (GetStageUnlockedPrefName (stageNumber)) > 0;
		}

		public void LoadSettings()
		{
			MusicVolume = PlayerPrefs.GetFloat("MusicVolume", 1.0f);
			SoundVolume = PlayerPrefs.GetFloat("SoundVolume", 1.0f);
			Sensitivity = PlayerPrefs.GetFloat("Sensitivity", 1.0f);
			// When nothing is stored, this defaults to on only if the GamePlatform device check is
			// true.
			VideoReplayEnabled = PlayerPrefs.GetInt("VideoReplayEnabled", GetDefaultVideoReplayEnabledSetting ()) == 1;
			_numApplicationRuns = PlayerPrefs.GetInt("NumApplicationRuns", 0);
			try
			{
				Graphics = (GraphicsQuality)PlayerPrefs.GetInt("GraphicsQuality", (int)GraphicsQuality.High);
			}
			catch (Exception)
			{
				Graphics = GraphicsQuality.High;
			}
		}

		public void MarkNotificationsAsSeen(string notificationId)
		{
			PlayerPrefs.SetInt(GetNotificationIdPlayerPrefName(notificationId), 1);
		}

		public void ResetProgress()
		{
			const int stageCount = 5;
			const int levelCount = 10;
			// Walks stages 1 to 5 and levels 1 to 10, locking every stage and clearing best times
			// and scores. Keys are only rewritten when they differ from the cleared value. The
			// last level played and the notification flags are kept.
			for (var s = 1; s <= stageCount; s++)
			{
				SetStageUnlocked(s, false);
				for (var l = 1; l <= levelCount; l++)
				{
					var bestTime = GetBestLevelTime(s, l);
					if (bestTime != -1)
						SetBestLevelTime(s, l, -1);

					var score = GetLevelScore(s, l);
					if (score > 0)
						SetLevelScore(s, l, 0);
				}
			}

			PlayerPrefs.SetInt("PlayerCrashCount", 0);
			Game.Instance.GameService.ResetAchievements();
		}

		public void SaveSettings()
		{
			PlayerPrefs.SetFloat("MusicVolume", MusicVolume);
			PlayerPrefs.SetFloat("SoundVolume", SoundVolume);
			PlayerPrefs.SetFloat("Sensitivity", Sensitivity);
			PlayerPrefs.SetInt("GraphicsQuality", (int)Graphics);
			PlayerPrefs.SetInt ("VideoReplayEnabled", VideoReplayEnabled ? 1 : 0);
		}

		/// <summary>
		/// Stores the time as given. A value of -1 marks the level as having no best time, which
		/// ResetProgress relies on.
		/// </summary>
		public void SetBestLevelTime(int stageNumber, int levelNumber, int fixedPointTime)
		{
			PlayerPrefs.SetInt(GetBestTimePlayerPrefsKey(stageNumber, levelNumber), fixedPointTime);
		}

		public void SetLastLevelPlayed(
			int stageNumber,
			int levelNumber)
		{
			// Written as "stage,level", the form GetLastLevelPlayed parses.
			PlayerPrefs.SetString("LastLevel", string.Format("{0},{1}", stageNumber, levelNumber));
		}

		public void SetLevelScore(int stageNumber, int levelNumber, int score)
		{
			PlayerPrefs.SetInt(GetLevelPlayerPrefsKey(stageNumber, levelNumber), score);
		}

		public void SetStageUnlocked(int stageNumber, bool unlocked)
		{
			var unlockedInt = unlocked ? 1 : 0;
			PlayerPrefs.SetInt(GetStageUnlockedPrefName(stageNumber), unlockedInt);
		}

		private static string GetBestTimePlayerPrefsKey(int stageNumber, int levelNumber)
		{
			return string.Format("BestTime-{0}-{1}", stageNumber, levelNumber);
		}


		private static int GetDefaultVideoReplayEnabledSetting()
		{
			return GamePlatform.DeviceIsIPhone5SOrNewer ? 1 : 0;
		}

		private static string GetLevelPlayerPrefsKey(int stageNumber, int levelNumber)
		{
			return string.Format("Score-{0}-{1}", stageNumber, levelNumber);
		}

		private static string GetNotificationIdPlayerPrefName(string notificationId)
		{
			return "Notification-" + notificationId;
		}

		private static string GetStageUnlockedPrefName(int stageNumber)
		{
			return "Stage-Unlocked-" + stageNumber;
		}

		private void SetUnityQualityLevel(string qualityName)
		{
			var qualityLevel = -1;
			for (var i = 0; i < QualitySettings.names.Length; i++)
			{
				// Matches the project's quality level names without regard to case. With no match
				// the quality level is left unchanged, and a match that is already current is not
				// applied again.
				if (string.Compare(qualityName, QualitySettings.names[i], true) == 0)
				{
					qualityLevel = i;
					break;
				}
			}

			if (qualityLevel != -1)
			{
				var currentQualityLevel = QualitySettings.GetQualityLevel();
				if (currentQualityLevel != qualityLevel)
				{
					Debug.LogFormat("Setting Quality Level {0} (ID={1})", qualityName, qualityLevel);
					QualitySettings.SetQualityLevel(qualityLevel);
				}
			}
		}
	}
}
