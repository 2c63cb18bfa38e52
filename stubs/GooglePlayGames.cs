// Stand-in for Google Play Games (GooglePlayGames), not the real service. Sign-in succeeds unless the
// environment variable PLAY_GAMES_SIGNED_OUT is 1; it keeps each leaderboard's best score and each
// achievement's progress, and its "UIs" print what it keeps.
using System;
using System.Collections.Generic;
using System.Linq;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;

namespace GooglePlayGames.BasicApi.SavedGame
{
    public enum SelectUIStatus
    {
        UserClosedUI
    }

    public interface ISavedGameMetadata
    {
    }

    public interface ISavedGameClient
    {
        void ShowSelectSavedGameUI(string uiTitle, uint maxDisplayedSavedGames, bool showCreateSaveUI, bool showDeleteSaveUI, Action<SelectUIStatus, ISavedGameMetadata> callback);
    }
}

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISavedGameClient
    {
        public static bool DebugLogEnabled;

        private readonly Dictionary<string, long> _scores = new Dictionary<string, long>();
        private readonly Dictionary<string, double> _achievements = new Dictionary<string, double>();

        public static PlayGamesPlatform Instance { get; private set; }

        public static void Activate()
        {
            Instance = new PlayGamesPlatform();
            Social.Active = Instance;
        }

        public bool authenticated { get; private set; }

        public ISavedGameClient SavedGame
        {
            get { return this; }
        }

        /// <summary>
        /// The callback runs before Authenticate returns, and the variable is read again on every
        /// call, unlike the real sign-in, which answers later.
        /// </summary>
        public void Authenticate(Action<bool> callback)
        {
            authenticated = Environment.GetEnvironmentVariable("PLAY_GAMES_SIGNED_OUT") != "1";
            callback(authenticated);
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            long best;
            if (authenticated && (!_scores.TryGetValue(board, out best) || score > best))
            {
                _scores[board] = score;
            }
            callback(authenticated);
        }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (authenticated)
            {
                _achievements[achievementID] = progress;
            }
            callback(authenticated);
        }

        public void ShowLeaderboardUI()
        {
            Console.WriteLine("Google Play leaderboards:" + List(_scores));
        }

        public void ShowAchievementsUI()
        {
            Console.WriteLine("Google Play achievements:" + List(_achievements));
        }

        /// <summary>
        /// Shows no picker: the callback runs at once with UserClosedUI and null metadata, so no
        /// saved game is ever selected, unlike the real saved-game UI.
        /// </summary>
        public void ShowSelectSavedGameUI(string uiTitle, uint maxDisplayedSavedGames, bool showCreateSaveUI, bool showDeleteSaveUI, Action<SelectUIStatus, ISavedGameMetadata> callback)
        {
            Console.WriteLine(string.Format("Google Play saved games \"{0}\": up to {1}, create {2}, delete {3}", uiTitle, maxDisplayedSavedGames, showCreateSaveUI, showDeleteSaveUI));
            callback(SelectUIStatus.UserClosedUI, null);
        }

        private static string List<T>(Dictionary<string, T> values)
        {
            return string.Concat(values.Select(p => " " + p.Key + " " + p.Value));
        }
    }
}
