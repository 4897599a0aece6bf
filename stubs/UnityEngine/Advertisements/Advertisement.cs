/*
 * Stand-in for Unity Ads; the ad service is not rebuilt. Once initialized every placement is
 * ready, and a shown ad is watched to the end: the result callback gets Finished at the next
 * frame (Failed when not initialized). Nothing is shown.
 */
using System;
using System.Collections.Generic;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        /// <summary>Placements shown, in order.</summary>
        public static readonly List<string> Shown = new List<string>();

        public static bool isSupported { get { return true; } }

        public static bool isInitialized { get; private set; }

        internal static void Forget()
        {
            isInitialized = false;
            Shown.Clear();
        }

        public static void Initialize(string gameId, bool testMode)
        {
            isInitialized = true;
            Debug.Log("[UnityAds] initialized for game " + gameId);
        }

        public static bool IsReady(string placementId) { return isInitialized; }

        public static void Show(string placementId, ShowOptions showOptions)
        {
            ShowResult result = IsReady(placementId) ? ShowResult.Finished : ShowResult.Failed;
            if (result == ShowResult.Finished) Shown.Add(placementId);
            Engine.Post(() =>
            {
                if (showOptions != null && showOptions.resultCallback != null) showOptions.resultCallback(result);
            });
        }
    }
}
