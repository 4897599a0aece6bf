/*
 * Stand-in for the Fuse ad SDK; the ad service is not rebuilt. StartSession opens a session and
 * raises SessionStartReceived and GameConfigurationReceived at the next frame (a session always
 * opens, so SessionLoginError is never raised). Within a session every zone is filled and
 * rewarded: a preload answers AdAvailabilityResponse at the next frame, and a shown ad is watched
 * to the end (RewardedAdCompletedWithObject, then AdWillClose, at the next frame). Outside a
 * session no zone is filled and a shown ad only closes. Nothing is drawn.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class FuseSDK
{
    public static event Action SessionStartReceived;
    public static event Action<FuseMisc.FuseError> SessionLoginError;
    public static event Action GameConfigurationReceived;
    public static event Action<bool, FuseMisc.FuseError> AdAvailabilityResponse;
    public static event Action<FuseMisc.RewardedInfo> RewardedAdCompletedWithObject;
    public static event Action AdWillClose;

    static bool s_SessionStarted;

    /// <summary>Zones shown, in order.</summary>
    public static readonly List<string> Shown = new List<string>();

    /// <summary>Zones asked to preload, in order.</summary>
    public static readonly List<string> Preloaded = new List<string>();

    /// <summary>Forgets the session, the ads shown and the listeners (Engine.Reset).</summary>
    internal static void Forget()
    {
        s_SessionStarted = false;
        Shown.Clear();
        Preloaded.Clear();
        SessionStartReceived = null;
        SessionLoginError = null;
        GameConfigurationReceived = null;
        AdAvailabilityResponse = null;
        RewardedAdCompletedWithObject = null;
        AdWillClose = null;
    }

    public static void StartSession()
    {
        s_SessionStarted = true;
        Debug.Log("[Fuse] session started");
        Engine.Post(() =>
        {
            if (SessionStartReceived != null) SessionStartReceived();
            if (GameConfigurationReceived != null) GameConfigurationReceived();
        });
    }

    public static bool IsAdAvailableForZoneID(string zoneId) { return s_SessionStarted; }

    public static bool ZoneHasRewarded(string zoneId) { return s_SessionStarted; }

    public static void PreloadAdForZoneID(string zoneId)
    {
        bool available = s_SessionStarted;
        Preloaded.Add(zoneId);
        Engine.Post(() =>
        {
            if (AdAvailabilityResponse != null)
                AdAvailabilityResponse(available, available ? FuseMisc.FuseError.NONE : FuseMisc.FuseError.NOT_CONNECTED);
        });
    }

    public static void ShowAdForZoneID(string zoneId, Dictionary<string, string> options)
    {
        bool watched = s_SessionStarted;
        if (watched)
        {
            Shown.Add(zoneId);
            Debug.Log("[Fuse] ad shown for zone " + zoneId);
        }
        Engine.Post(() =>
        {
            if (watched && RewardedAdCompletedWithObject != null) RewardedAdCompletedWithObject(new FuseMisc.RewardedInfo());
            if (AdWillClose != null) AdWillClose();
        });
    }
}
