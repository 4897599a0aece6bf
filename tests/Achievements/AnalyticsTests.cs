// Analytics hits, through AnalyticsService as the game calls it, kept by the GoogleAnalyticsV4 stand-in.
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static AchievementScene;

public class AnalyticsTests
{
    /// <summary>
    /// The hits of the running test. The field is static because Keep is a static log handler, and
    /// each Logged call replaces the list.
    /// </summary>
    static List<string> hits;

    static void Keep(string condition, string stackTrace, LogType type)
    {
        // Only log lines that start with "[GAv4] " count as hits, and each is kept with that
        // seven-character prefix cut off.
        if (condition.StartsWith("[GAv4] ")) hits.Add(condition.Substring(7));
    }

    /// <summary>
    /// Keep is subscribed only while the run lasts and is removed in finally. A run that throws
    /// therefore leaves no handler behind to feed hits into a later test.
    /// </summary>
    static void Logged(Action run)
    {
        hits = new List<string>();
        Application.logMessageReceived += Keep;
        try { run(); }
        finally { Application.logMessageReceived -= Keep; }
    }

    [Fact]
    public void ScreensShopIAPCoinsPowerupsAndTheFirstSessionAreLoggedWithTheDaysActivity()
    {
        FreshGame.Start("MainMenu");
        RegisterAnalytics();
        var scenes = new GameObject("Main Camera").AddComponent<UISceneHandler>();
        // The daily-activity event logged before each coin or IAP detail event. It appears twice
        // in the expected list, once before each.
        const string day = "event Weekly Activity > Daily Activity 1 >  > 0";

        Logged(() =>
        {
            // The time steps give the timings. MainMenu is left after 1.5 s, which logs as 1500.
            // The shop stays open 1.5 s, giving 1500, after 1 s on CharacterSelect.
            // CharacterSelect is left only after the shop closes, so its total is 1 + 1.5 = 2.5 s,
            // or 2500.
            Engine.Step(1.5f);
            scenes.LoadNewSceneWithTransition("CharacterSelect");
            Engine.Step(1f);
            AnalyticsService.Manager.LogShopUp();
            Engine.Step(1.5f);
            AnalyticsService.Manager.LogShopDown();
            scenes = new GameObject("Main Camera").AddComponent<UISceneHandler>();
            scenes.LoadNewSceneWithTransition("MainMenu");
            AnalyticsService.Manager.LogIAPBuy(AnalyticsManager.IAPCoinPack1, "MainMenu", 3000);
            // Campaign level 7 is labelled "Story 7", while endless level 6 on the next line falls
            // into the band "Endless 5 - 8".
            AnalyticsService.Manager.LogSessionCoins(250, (int)GameMode.CAMPAIGN, 7);
            AnalyticsService.Manager.LogPowerup("Rapid Fire", (int)GameMode.ENDLESS, 6);
            AnalyticsService.Manager.LogFTUEGeneric("First Open");
        });

        Assert.Equal(new[]
        {
            "timing ScreenDuration > MainMenu > 1500",
            "screen CharacterSelect",
            "screen ShopPopup",
            "timing ScreenDuration > ShopPopup > 1500",
            "timing ScreenDuration > CharacterSelect > 2500",
            "screen MainMenu",
            "event Buy IAP > Pack: 3000 Coins > MainMenu > 3000",
            day,
            "event Daily Activity 1 > Buy IAP > Pack: 3000 Coins > 0",
            "event Coins From Game Mode > Campaign > Story 7 > 250",
            day,
            "event Daily Activity 1 > Coins From Game Mode > Campaign > 250",
            "event Powerups > Rapid Fire > Endless 5 - 8 > 0",
            "event First Time User Experience > First Open >  > 0",
        }, hits);
    }

    [Fact]
    public void CoinsFromAdsAreLoggedUnderAdsForTheGameAndTheDay()
    {
        FreshGame.Start("MainMenu");
        RegisterAnalytics();

        // Mode 4, passed as a plain int, is logged under Ads with a label of 0. The day events
        // follow as they do for campaign coins.
        Logged(() => AnalyticsService.Manager.LogSessionCoins(300, 4, 1));

        Assert.Equal(new[]
        {
            "event Coins From Game Mode > Ads > 0 > 300",
            "event Weekly Activity > Daily Activity 1 >  > 0",
            "event Daily Activity 1 > Coins From Game Mode > Ads > 300",
        }, hits);
    }
}
