// Achievement progress and the achievements screen, through the game's own classes; then the
// rules they rest on.
using System.Collections.Generic;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static AchievementScene;

public class AchievementTests
{
    /// <summary>
    /// Goes through AchievementManager.Instance at every call instead of keeping a reference, so
    /// after the reset in the first test it reads whatever instance is current then.
    /// </summary>
    static AchievementManager.AchievementData Get(string id)
    {
        return AchievementManager.Instance.GetAchievements()[id];
    }

    [Fact]
    public void CountedProgressReachesItsTiersIsSavedAtTheGamesEndAndComesBackAfterAReload()
    {
        FreshGame.Start("Game");
        RegisterAnalytics();

        // A rescue, as the game counts it: the player reaches a civilian.
        var player = new GameObject("Alien");
        player.layer = LayerMask.NameToLayer("Players");
        player.AddComponent<CircleCollider2D>();
        new GameObject("Civilian").AddComponent<PickUpCivilian>();
        // The rescue is counted through the frame loop rather than at once, so frames run until
        // the civilians counter reaches 1, with 10 as the limit.
        Frames.RunUntil(() => Get(AchievementManager.ACHIEVEMENT_CIVILIANS).progress == 1, 10);

        // A crate shot to pieces (in the first sector of the campaign, where it drops no coin).
        new GameObject("Audio").AddComponent<AudioManager>();
        GameManager.Instance.Mode = GameMode.CAMPAIGN;
        var crate = new GameObject("Crate", typeof(SpriteRenderer), typeof(BoxCollider2D)).AddComponent<DoodadLife>();
        // With Health at 1, the single OnHit below is enough for the objects counter to move from
        // 0 to 1.
        crate.Health = 1;
        crate.OnHit();
        Assert.Equal(1, Get(AchievementManager.ACHIEVEMENT_OBJECTS).progress);

        // Kills, power-ups and stages, as Entity, PickupPowerup and GameEventManager count them.
        for (int i = 0; i < 100; i++)
            AchievementManager.Instance.AddAchievementCounter(AchievementManager.ACHIEVEMENT_ELIMINATE, 1);
        AchievementManager.Instance.AddAchievementCounter(AchievementManager.ACHIEVEMENT_MODS, 1);
        AchievementManager.Instance.AddAchievementCounter(AchievementManager.ACHIEVEMENT_STAGES, 1);
        Assert.Equal(100, Get(AchievementManager.ACHIEVEMENT_ELIMINATE).progress);
        // Worked numbers: a count of exactly 100 already points nearestTier at 500, so a tier that
        // has been reached gives way to the next one. The list test shows the same thing as
        // 120/500.
        Assert.Equal(500, Get(AchievementManager.ACHIEVEMENT_ELIMINATE).nearestTier());

        // The title names the end of the game as the point where progress is saved, so the game is
        // ended before the reset below.
        GameManager.Instance.OnGameOver();

        // After the scene reset and the forgotten singletons, AchievementManager is built afresh,
        // so the values checked below must come back from what was saved, not from memory.
        Engine.Reset("MainMenu");
        FreshGame.ForgetSingletons();
        // UPGRADES and BOSSES were never counted and must still read 0. The table covers seven
        // achievements, the same count the last test checks.
        var expected = new Dictionary<string, int>
        {
            { AchievementManager.ACHIEVEMENT_ELIMINATE, 100 }, { AchievementManager.ACHIEVEMENT_CIVILIANS, 1 },
            { AchievementManager.ACHIEVEMENT_OBJECTS, 1 }, { AchievementManager.ACHIEVEMENT_UPGRADES, 0 },
            { AchievementManager.ACHIEVEMENT_MODS, 1 }, { AchievementManager.ACHIEVEMENT_STAGES, 1 },
            { AchievementManager.ACHIEVEMENT_BOSSES, 0 },
        };
        foreach (var pair in expected)
            Assert.Equal(pair.Value, Get(pair.Key).progress);
    }

    /// <summary>
    /// Builds a screen with a Viewport/Content hierarchy for AchievementLoader to fill in the given
    /// sorting type (0 in order, 1 by nearness to tier and 2 shuffled, as the tests use them). It
    /// waits until the first slot appears, steps five more frames, and returns Content, whose
    /// children are the slots.
    /// </summary>
    static GameObject ListScreen(int sortingType)
    {
        var screen = new GameObject("Achievements", typeof(RectTransform), typeof(ScrollRect), typeof(CarouselFilmLayer));
        screen.GetComponent<CarouselFilmLayer>().DrawImmediately = false;
        var viewport = UI("Viewport", screen);
        UI("Content", viewport);
        screen.AddComponent<AchievementLoader>().SortingType = sortingType;
        Frames.RunUntil(() => screen.transform.Find("Viewport/Content").childCount > 0, 10);
        Steps(5);
        return screen.transform.Find("Viewport/Content").gameObject;
    }

    [Fact]
    public void TheListShowsTheVisibleAchievementsInOrderOrTheThreeNearestTheirTierWithProgressTowardsIt()
    {
        FreshGame.Start("MainMenu");
        RegisterSlot();
        // The counts sit between tiers: 120 of 500, 9 of 10 and 20 of 50. Bosses gets 4 yet has no
        // slot in the ordered list below, so it is not among the visible achievements.
        AchievementManager.Instance.AddAchievementCounter(AchievementManager.ACHIEVEMENT_ELIMINATE, 120);
        AchievementManager.Instance.AddAchievementCounter(AchievementManager.ACHIEVEMENT_UPGRADES, 9);
        AchievementManager.Instance.AddAchievementCounter(AchievementManager.ACHIEVEMENT_STAGES, 20);
        AchievementManager.Instance.AddAchievementCounter(AchievementManager.ACHIEVEMENT_BOSSES, 4);

        Transform ordered = ListScreen(0).transform;
        var texts = new List<string>();
        foreach (Transform slot in ordered) texts.Add(Texts(slot));
        Assert.Equal(new[]
        {
            "Eliminator | Eliminate enemies | 120/500",
            "Rescuer | Rescue civilians | 0/25",
            "Demolisher | Destroy objects | 0/100",
            "Upgrader | Upgrade your aliens | 9/10",
            "Powered Up | Pick up power-ups | 0/10",
            "Stage Clear | Clear stages | 20/50",
        }, texts);

        // Sorted by progress towards the tier: 9/10 = 0.9 comes first, then 20/50 = 0.4, then
        // 120/500 = 0.24. All three are ahead of the achievements still at 0, which are left out.
        Transform byProgress = ListScreen(1).transform;
        Assert.Equal(3, byProgress.childCount);
        Assert.Equal("Upgrader | Upgrade your aliens | 9/10", Texts(byProgress.GetChild(0)));
        Assert.Equal("Stage Clear | Clear stages | 20/50", Texts(byProgress.GetChild(1)));
        Assert.Equal("Eliminator | Eliminate enemies | 120/500", Texts(byProgress.GetChild(2)));
    }

    [Fact]
    public void PreAchievementsOpensOverTheOtherPopupsAndClosesWithThePopup()
    {
        FreshGame.Start("Game");
        // The handler is expected to find the popups by these names. PreAchievements and Popup
        // start inactive, so opening must switch both on.
        var transition = UI("CanvasTransition", null, typeof(Canvas));
        var popup = UI("Popup", transition);
        foreach (string name in new[] { "PowerUpPopup", "PausePopup", "GameOverPopup" })
            UI(name, popup);
        var pre = UI("PreAchievements", popup);
        pre.SetActive(false);
        popup.SetActive(false);
        var canvasUI = UI("CanvasUI", null, typeof(Canvas));
        // The pause handler is present but disabled, so only PreAchievementsHandler acts on the
        // popups here.
        canvasUI.AddComponent<GamePauseHandler>().enabled = false;
        var handler = canvasUI.AddComponent<PreAchievementsHandler>();
        Steps(2);

        handler.OpenPopup();
        Assert.True(popup.activeSelf && pre.activeSelf);
        // Opening PreAchievements has to hide the pause and game-over popups that share the same
        // parent.
        Assert.False(popup.transform.Find("PausePopup").gameObject.activeSelf);
        Assert.False(popup.transform.Find("GameOverPopup").gameObject.activeSelf);
        // The panel scales up over frames; the test waits up to 60 frames for it to reach full
        // size.
        Frames.RunUntil(() => pre.transform.localScale == Vector3.one, 60);

        handler.ClosePopup();
        // Closing runs in reverse. Popup goes inactive once the panel is back at scale zero, and
        // the panel itself ends inactive.
        Frames.RunUntil(() => !popup.activeSelf, 60);
        Assert.False(pre.activeSelf);
        Assert.Equal(Vector3.zero, pre.transform.localScale);
    }

    [Fact]
    public void ACounterPastTheLastTierStaysCompleteAtThatTierAndLeavesTheShuffledList()
    {
        FreshGame.Start("MainMenu");
        RegisterSlot();
        // 120 is past the last tier of 100. Progress keeps the raw count, while nearestTier and
        // the slot text stop at 100.
        AchievementManager.Instance.AddAchievementCounter(AchievementManager.ACHIEVEMENT_MODS, 120);

        Assert.Equal(120, Get(AchievementManager.ACHIEVEMENT_MODS).progress);
        Assert.Equal(100, Get(AchievementManager.ACHIEVEMENT_MODS).nearestTier());
        // A slot prefab loaded from Resources is filled by UpdatePrefab, so the text is checked as
        // the screen itself would show it.
        var slot = (GameObject)Object.Instantiate(Resources.Load("UI/AchievementSlot"));
        AchievementManager.Instance.UpdatePrefab(slot, AchievementManager.ACHIEVEMENT_MODS);
        Assert.Equal("Powered Up | Pick up power-ups | 100/100", Texts(slot.transform));

        // The shuffled list offers only what is still to reach.
        Transform shuffled = ListScreen(2).transform;
        // Sorting type 2 still gives three slots, and none of them is the completed Powered Up.
        Assert.Equal(3, shuffled.childCount);
        foreach (Transform offered in shuffled)
            Assert.DoesNotContain("Powered Up", Texts(offered));
    }

    [Fact]
    public void ACounterForNoKnownAchievementChangesAndSendsNothing()
    {
        FreshGame.Start("MainMenu");
        // Signs in to the games service first, so that an increment, had one been sent, would show
        // up on PlayGamesPlatform.
        GamesServicesManager.Instance.Initialize();
        GamesServicesManager.Instance.TryAuthenticate();
        Steps(3);

        AchievementManager.Instance.AddAchievementCounter("ACHIEVEMENT_UNKNOWN", 1);

        // The table keeps its seven known achievements, with no entry added for the unknown ID,
        // and every one of them stays at 0.
        Assert.Equal(7, AchievementManager.Instance.GetAchievements().Count);
        Assert.All(AchievementManager.Instance.GetAchievements().Values, a => Assert.Equal(0, a.progress));
        // CurrentSteps of 0 for the unknown ID shows that no increment reached the platform.
        Assert.Equal(0, PlayGamesPlatform.Instance.GetAchievement("ACHIEVEMENT_UNKNOWN").CurrentSteps);
    }
}
