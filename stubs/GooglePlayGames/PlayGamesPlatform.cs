// Stand-in for the Google Play Games sign-in service (GooglePlayGames.PlayGamesPlatform): signs a
// local player in, keeps reported scores and achievement progress in memory, and logs what its
// leaderboard and achievements views would show.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        private readonly Dictionary<string, long> _bestScores = new Dictionary<string, long>();
        private readonly Dictionary<string, double> _progress = new Dictionary<string, double>();
        private bool _authenticated;

        public static PlayGamesPlatform Instance { get; private set; }

        public static PlayGamesPlatform Activate()
        {
            if (Instance == null) Instance = new PlayGamesPlatform();
            return Instance;
        }

        public void Authenticate(Action<bool> callback)
        {
            _authenticated = true;
            Debug.Log("PlayGames: signed in as local player");
            callback(true);
        }

        /// <summary>Keeps the lowest score a board gets (the game's boards rank times).</summary>
        public void ReportScore(long score, string board, Action<bool> callback)
        {
            long best;
            if (!_bestScores.TryGetValue(board, out best) || score < best) _bestScores[board] = score;
            callback(_authenticated);
        }

        public void ReportProgress(string achievementId, double progress, Action<bool> callback)
        {
            _progress[achievementId] = progress;
            callback(_authenticated);
        }

        public void ShowLeaderboardUI(string board)
        {
            long best;
            Debug.Log("PlayGames leaderboard " + board + ": " + (_bestScores.TryGetValue(board, out best) ? "local player " + best : "no scores"));
        }

        public void ShowAchievementsUI()
        {
            Debug.Log("PlayGames achievements: " + string.Join(", ", _progress.OrderBy(p => p.Key).Select(p => p.Key + " " + p.Value + "%")));
        }
    }
}
