// Stand-in for Google Play Games (sign-in, leaderboards, achievements; not rebuilt): sign-in
// succeeds unless a test's own call sets SignInFails, and the screens it would open are printed.
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform, ILocalUser
    {
        public static bool DebugLogEnabled;
        /// <summary>Set only by a test's own call: sign-in then fails.</summary>
        public static bool SignInFails;

        public ILocalUser localUser { get { return this; } }
        public bool authenticated { get; private set; }

        public static PlayGamesPlatform Activate()
        {
            if (!(Social.Active is PlayGamesPlatform))
                Social.Active = new PlayGamesPlatform();
            return (PlayGamesPlatform)Social.Active;
        }

        public void Authenticate(Action<bool> callback)
        {
            authenticated = !SignInFails;
            callback(authenticated);
        }

        public void ShowLeaderboardUI(string leaderboardId) { Console.WriteLine("[leaderboard] " + leaderboardId); }

        public void ShowAchievementsUI() { Console.WriteLine("[achievements]"); }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Console.WriteLine("[achievement] " + achievementID);
            callback(true);
        }
    }
}

// Placeholders: Util.cs names these namespaces, and a namespace with no type is not seen.
namespace GooglePlayGames.BasicApi { public static class BasicApiPlaceholder { } }
namespace GooglePlayGames.BasicApi.Multiplayer { public static class MultiplayerPlaceholder { } }
