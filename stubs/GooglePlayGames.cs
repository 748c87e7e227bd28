// Stands in for the Google Play Games plugin, a sign-in and achievements service that can't be had here: the player
// signs in as a local player, and achievements and leaderboards are kept in memory; its screens are printed.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames.BasicApi;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform, ILocalUser
    {
        public static bool DebugLogEnabled;
        public static PlayGamesPlatform Instance { get; private set; }

        // Set by a test to have the player refuse the sign-in.
        public bool refuseSignIn;
        bool signedIn;
        readonly Dictionary<string, Achievement> achievements = new Dictionary<string, Achievement>();
        readonly Dictionary<string, long> leaderboards = new Dictionary<string, long>();

        public static PlayGamesPlatform Activate()
        {
            // One platform for the whole run, as the service keeps a player's progress from one launch to the next.
            Instance ??= new PlayGamesPlatform();
            Social.Active = Instance;
            return Instance;
        }

        public ILocalUser localUser => this;

        public void Authenticate(Action<bool> callback)
        {
            signedIn = !refuseSignIn;
            Log(signedIn ? "signed in as the local player" : "sign-in refused");
            callback(signedIn);
        }

        public void LoadAchievements(Action<IAchievement[]> callback) => callback(achievements.Values.ToArray<IAchievement>());

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            if(signedIn){
                achievements[achievementID] = new Achievement(achievementID, progress);
            }
            callback(signedIn);
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            if(signedIn){
                leaderboards[board] = Math.Max(score, leaderboards.GetValueOrDefault(board));
            }
            callback(signedIn);
        }

        public void ShowAchievementsUI() => Debug.Log("Achievements: " + string.Join(", ", achievements.Values.Select(a => a.id + " " + a.percentCompleted + "%")));

        public void ShowLeaderboardUI() => Debug.Log("Leaderboards: " + string.Join(", ", leaderboards.Select(b => b.Key + " " + b.Value)));

        static void Log(string message)
        {
            if(DebugLogEnabled){
                Debug.Log("[Play Games] " + message);
            }
        }
    }
}

namespace GooglePlayGames.BasicApi
{
    public class Achievement : IAchievement
    {
        public Achievement(string id, double percentCompleted)
        {
            this.id = id;
            this.percentCompleted = percentCompleted;
        }

        public string id { get; }
        public double percentCompleted { get; }
    }
}
