/*
 * Wraps the Play Games platform for the game. The constructor activates and authenticates it, and
 * the sign-in result stored in Enabled gates every later report and UI call. Stage and level
 * numbers become string ids by formatting, so stage 2, level 7 maps to the board
 * "leaderboard_level_2_7".
 */
using GooglePlayGames;
using UnityEngine;

namespace Assets.Scripts
{
	/// <summary>
	/// Google Play Games: one leaderboard per level and one achievement per stage, earned at level
	/// 10. Signs in when created; nothing is reported before sign-in succeeds.
	/// </summary>
	public class GameService
	{
		private const int StageCount = 5;

		public GameService()
		{
			// Enabled is false until this callback runs. A failed sign-in leaves it false, so
			// every method below does nothing.
			PlayGamesPlatform.Activate().Authenticate(success =>
			{
				Enabled = success;
				Debug.LogFormat("Game service signed in: {0}", success);
			});
		}

		public bool Enabled
		{
			get;
			private set;
		}

		public void ProcessEndLevel(int stageNumber, int levelNumber, PlayerScore score)
		{
			if (!Enabled)
				return;

			// The result callbacks are empty, so a failed report is neither retried nor logged.
			PlayGamesPlatform.Instance.ReportScore(score.FixedPointScore, GetLeaderboardId(stageNumber, levelNumber), success => { });
			if (levelNumber == 10)
			{
				PlayGamesPlatform.Instance.ReportProgress(GetStageAchievementId(stageNumber), 100.0, success => { });
			}
		}

		public void ResetAchievements()
		{
			if (!Enabled)
				return;

			// Stages are numbered from 1 to StageCount, and each one's achievement is reported
			// back to 0.0 progress.
			for (var s = 1; s <= StageCount; s++)
			{
				PlayGamesPlatform.Instance.ReportProgress(GetStageAchievementId(s), 0.0, success => { });
			}
		}

		public void ShowAchievementsUi()
		{
			if (Enabled)
				PlayGamesPlatform.Instance.ShowAchievementsUI();
		}

		public void ShowLeaderboard(int stageNumber, int levelNumber)
		{
			if (Enabled)
				PlayGamesPlatform.Instance.ShowLeaderboardUI(GetLeaderboardId(stageNumber, levelNumber));
		}

		private static string GetLeaderboardId(int stageNumber, int levelNumber)
		{
			return string.Format("leaderboard_level_{0}_{1}", stageNumber, levelNumber);
		}

		private static string GetStageAchievementId(int stageNumber)
		{
			// Stage 3 gives "achievement_stage_3".
			return "achievement_stage_" + stageNumber;
		}
	}
}
