// Stand-in for the Unity engine's Social API: the local user always signs in; scores and
// achievement progress are reported only once signed in, and are recorded (ReportedScores keeps
// each board's best, ReportedProgress each achievement's last value) along with the last screen
// opened (LastShownUI).
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Social
    {
        public static readonly Dictionary<string, long> ReportedScores = new Dictionary<string, long>();
        public static readonly Dictionary<string, double> ReportedProgress = new Dictionary<string, double>();
        // "Leaderboard" or "Achievements", or null when none was opened.
        public static string LastShownUI { get; private set; }

        public static void Reset()
        {
            localUser = new LocalUser();
            ReportedScores.Clear();
            ReportedProgress.Clear();
            LastShownUI = null;
        }

        public static ILocalUser localUser { get; private set; } = new LocalUser();

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            bool ok = localUser.authenticated;
            if (ok)
            {
                long best;
                if (!ReportedScores.TryGetValue(board, out best) || score > best)
                {
                    ReportedScores[board] = score;
                }
            }
            callback?.Invoke(ok);
        }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            bool ok = localUser.authenticated;
            if (ok)
            {
                ReportedProgress[achievementID] = progress;
            }
            callback?.Invoke(ok);
        }

        public static void ShowLeaderboardUI()
        {
            LastShownUI = "Leaderboard";
        }

        public static void ShowAchievementsUI()
        {
            LastShownUI = "Achievements";
        }

        private class LocalUser : ILocalUser
        {
            public bool authenticated { get; private set; }

            public void Authenticate(Action<bool> callback)
            {
                authenticated = true;
                callback?.Invoke(true);
            }
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }
}
