// Stand-in for the games service (GooglePlayGames): achievements are kept in memory, with their
// steps and completion; a request changes them and is answered true only while the user is signed
// in (Social.localUser).
using System;
using System.Collections.Generic;
using GooglePlayGames.BasicApi;
using UnityEngine;

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        private readonly Dictionary<string, Achievement> achievements = new Dictionary<string, Achievement>();

        public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();

        internal void Clear() => achievements.Clear();

        public Achievement GetAchievement(string achievementId)
        {
            if (!achievements.TryGetValue(achievementId, out var a))
                achievements[achievementId] = a = new Achievement();
            return a;
        }

        public void IncrementAchievement(string achievementId, int steps, Action<bool> callback)
        {
            bool ok = Social.localUser.authenticated;
            if (ok) GetAchievement(achievementId).CurrentSteps += steps;
            callback?.Invoke(ok);
        }

        public void ReportProgress(string achievementId, double progress, Action<bool> callback)
        {
            bool ok = Social.localUser.authenticated;
            if (ok && progress >= 100) GetAchievement(achievementId).IsUnlocked = true;
            callback?.Invoke(ok);
        }
    }

    public class PlayGamesUserProfile
    {
        public PlayGamesUserProfile(string displayName, string playerId, string avatarUrl) { }
    }
}

namespace GooglePlayGames.BasicApi
{
    public class Achievement
    {
        public int CurrentSteps { get; set; }
        public bool IsUnlocked { get; set; }
    }

    /// <summary>Success and partial success are above zero; failures are at zero or below.</summary>
    public enum ResponseStatus
    {
        Success = 1,
        PartialSuccess = 2,
        Failure = 0,
        InternalError = -1,
    }
}
