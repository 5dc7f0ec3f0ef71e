// Stand-in for GooglePlayGames.PlayGamesPlatform (Google Play Games SDK), for building and running off-engine.
using System;
using System.Collections.Generic;
using System.Linq;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    /// <summary>
    /// Google Play sign-in stand-in: signs in the account in SignInIdentity (fails without an id),
    /// reports its friends from there, and records the scores and achievement progress reported.
    /// Answers come back before the call returns.
    /// </summary>
    public class PlayGamesPlatform
    {
        private static PlayGamesPlatform instance;
        private static PlayGamesClientConfiguration configuration;

        private readonly PlayGamesLocalUser user = new PlayGamesLocalUser();

        /// <summary>
        /// Last score reported per leaderboard id.
        /// </summary>
        public readonly Dictionary<string, long> reportedScores = new Dictionary<string, long>();

        /// <summary>
        /// Last progress (percent) reported per achievement id.
        /// </summary>
        public readonly Dictionary<string, double> reportedProgress = new Dictionary<string, double>();

        private PlayGamesPlatform()
        {
        }

        public static PlayGamesPlatform Instance
        {
            get
            {
                if (instance == null)
                    instance = new PlayGamesPlatform();
                return instance;
            }
        }

        public static void InitializeInstance(PlayGamesClientConfiguration config)
        {
            // The configuration is stored but never read, so options given here change nothing in
            // this stub; the SDK uses them to set up its client.
            configuration = config;
        }

        public static PlayGamesPlatform Activate()
        {
            // Returns the instance without setting Social.Active, unlike the SDK, whose Activate
            // makes this platform Unity's active social platform.
            return Instance;
        }

        public ILocalUser localUser
        {
            get { return user; }
        }

        /// <summary>
        /// silent is ignored and no sign-in screen is ever shown, whereas the SDK shows one when
        /// silent is false.
        /// </summary>
        public void Authenticate(Action<bool> callback, bool silent)
        {
            if (!user.authenticated)
            {
                if (string.IsNullOrEmpty(SignInIdentity.id))
                {
                    Debug.Log("Google Play: sign-in failed, no account on this device.");
                    callback(false);
                    return;
                }
                user.id = SignInIdentity.id;
                user.userName = SignInIdentity.name;
                user.authenticated = true;
                Debug.Log("Google Play: signed in as '" + user.userName + "' (" + user.id + ").");
            }
            callback(true);
        }

        public void SignOut()
        {
            if (user.authenticated)
                Debug.Log("Google Play: signed out '" + user.userName + "'.");
            user.authenticated = false;
            user.id = null;
            user.userName = null;
            user.friends = new IUserProfile[0];
        }

        public string GetUserId()
        {
            return user.authenticated ? user.id : null;
        }

        public string GetUserDisplayName()
        {
            return user.authenticated ? user.userName : null;
        }

        public string GetUserEmail()
        {
            return user.authenticated ? SignInIdentity.email : null;
        }

        public void LoadFriends(ILocalUser localUser, Action<bool> callback)
        {
            if (!user.authenticated)
            {
                callback(false);
                return;
            }
            user.friends = SignInIdentity.friends
                .Select(f => (IUserProfile)new PlayGamesUserProfile(f.Key, f.Value))
                .ToArray();
            callback(true);
        }

        public void ShowAchievementsUI()
        {
            // Only logs; no screen opens, unlike the SDK, which shows the Google Play achievements
            // screen.
            Debug.Log("Google Play: achievements screen shown: " + Describe(reportedProgress.Select(p => p.Key + " " + p.Value + "%")));
        }

        public void ShowLeaderboardUI()
        {
            Debug.Log("Google Play: leaderboards screen shown: " + Describe(reportedScores.Select(s => s.Key + " " + s.Value)));
        }

        public void ShowLeaderboardUI(string leaderboardId, LeaderboardTimeSpan span, Action<UIStatus> callback)
        {
            if (!user.authenticated)
            {
                callback(UIStatus.NotAuthorized);
                return;
            }
            long score;
            Debug.Log("Google Play: leaderboard '" + leaderboardId + "' (" + span + ") shown: " + (reportedScores.TryGetValue(leaderboardId, out score) ? score.ToString() : "(none reported)"));
            callback(UIStatus.Valid);
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            ReportScore(score, board, null, callback);
        }

        public void ReportScore(long score, string board, string metadata, Action<bool> callback)
        {
            if (!user.authenticated)
            {
                callback(false);
                return;
            }
            reportedScores[board] = score;
            Debug.Log("Google Play: score " + score + " reported to leaderboard '" + board + "'" + (metadata == null ? "." : " (metadata " + metadata + ")."));
            callback(true);
        }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (!user.authenticated)
            {
                callback(false);
                return;
            }
            reportedProgress[achievementID] = progress;
            Debug.Log("Google Play: achievement '" + achievementID + "' progress " + progress + "% reported.");
            callback(true);
        }

        private static string Describe(IEnumerable<string> items)
        {
            string text = string.Join(", ", items);
            return text.Length == 0 ? "(none reported)" : text;
        }
    }
}
