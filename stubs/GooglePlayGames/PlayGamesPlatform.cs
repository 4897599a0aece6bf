/*
 * Stand-in for the Google Play Games plugin; the sign-in service is not rebuilt. The platform is
 * the local social platform (a signed-in local player, see Social.cs) that also keeps each
 * achievement's steps in memory: a signed-in player's increments add up and GetAchievement reads
 * them back; signed out, an increment is refused. Activate makes it the active social platform.
 */
using System;
using System.Collections.Generic;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : Local
    {
        static PlayGamesPlatform s_Instance;

        readonly Dictionary<string, int> m_Steps = new Dictionary<string, int>();

        public static bool DebugLogEnabled { get; set; }

        public static PlayGamesPlatform Instance
        {
            get { return s_Instance ?? (s_Instance = new PlayGamesPlatform()); }
        }

        internal static void Forget() { s_Instance = null; }

        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            s_Instance = new PlayGamesPlatform();
        }

        public static void Activate()
        {
            Social.Active = Instance;
            Debug.Log("[GooglePlayGames] activated");
        }

        public void SignOut() { m_LocalUser.authenticated = false; }

        public Achievement GetAchievement(string achId)
        {
            int steps;
            m_Steps.TryGetValue(achId, out steps);
            return new Achievement(steps);
        }

        public void IncrementAchievement(string achievementID, int steps, Action<bool> callback)
        {
            bool signedIn = m_LocalUser.authenticated;
            if (signedIn)
            {
                int current;
                m_Steps.TryGetValue(achievementID, out current);
                m_Steps[achievementID] = current + steps;
            }
            if (callback != null) Engine.Post(() => callback(signedIn));
        }
    }
}

namespace GooglePlayGames.BasicApi
{
    public class PlayGamesClientConfiguration
    {
        public class Builder
        {
            public PlayGamesClientConfiguration Build() { return new PlayGamesClientConfiguration(); }
        }
    }

    public class Achievement
    {
        public Achievement(int currentSteps) { CurrentSteps = currentSteps; }

        public int CurrentSteps { get; private set; }
    }
}
