/*
 * Stand-in for Unity's social API; the sign-in service is not rebuilt. Social hands every call on
 * to the active platform, which is Local until another platform (Google Play Games) activates
 * itself. Local answers as a signed-in local player: Authenticate succeeds at the next frame,
 * reported progress is kept in memory and loaded back, and the native achievements screen is only
 * counted as shown.
 */
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.Impl;

namespace UnityEngine
{
    public static class Social
    {
        static ISocialPlatform s_Active;

        public static ISocialPlatform Active
        {
            get { return s_Active ?? (s_Active = new Local()); }
            set { s_Active = value; }
        }

        internal static void Forget() { s_Active = null; }

        public static ILocalUser localUser { get { return Active.localUser; } }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Active.ReportProgress(achievementID, progress, callback);
        }

        public static void LoadAchievements(Action<IAchievement[]> callback) { Active.LoadAchievements(callback); }

        public static void ShowAchievementsUI() { Active.ShowAchievementsUI(); }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportProgress(string achievementID, double progress, Action<bool> callback);
        void LoadAchievements(Action<IAchievement[]> callback);
        void ShowAchievementsUI();
    }

    public interface ILocalUser
    {
        void Authenticate(Action<bool> callback);
    }

    public interface IAchievement
    {
        string id { get; }
        double percentCompleted { get; }
    }

    /// <summary>The platform of a local player, signed in on this machine.</summary>
    public class Local : ISocialPlatform
    {
        internal readonly LocalUser m_LocalUser = new LocalUser();
        readonly Dictionary<string, Achievement> m_Achievements = new Dictionary<string, Achievement>();

        public ILocalUser localUser { get { return m_LocalUser; } }

        /// <summary>How many times the native achievements screen was asked for.</summary>
        public int AchievementsUIShown { get; private set; }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            bool signedIn = m_LocalUser.authenticated;
            if (signedIn)
            {
                Achievement a;
                if (!m_Achievements.TryGetValue(achievementID, out a)) m_Achievements[achievementID] = a = new Achievement(achievementID);
                a.percentCompleted = Math.Max(a.percentCompleted, progress);
            }
            if (callback != null) Engine.Post(() => callback(signedIn));
        }

        public void LoadAchievements(Action<IAchievement[]> callback)
        {
            var loaded = new List<IAchievement>(m_Achievements.Values).ToArray();
            Engine.Post(() => callback(loaded));
        }

        public void ShowAchievementsUI()
        {
            AchievementsUIShown++;
            Debug.Log("[Social] achievements screen shown");
        }
    }
}

namespace UnityEngine.SocialPlatforms.Impl
{
    public class LocalUser : ILocalUser
    {
        public bool authenticated { get; internal set; }

        public void Authenticate(Action<bool> callback)
        {
            authenticated = true;
            Debug.Log("[Social] local player signed in");
            if (callback != null) Engine.Post(() => callback(true));
        }
    }

    public class Achievement : IAchievement
    {
        public Achievement(string id) { this.id = id; }

        public string id { get; private set; }
        public double percentCompleted { get; set; }
    }
}
