// The rules the campaign rests on: stars and scores keep their best; the purchase gate without enough
// coins and with the story bought; the last level of a sector opens the next one behind the gate.
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Every test here ends with CampaignScene.NoErrors, so an error or exception logged anywhere in
/// the run fails it even when all asserts pass.
/// </summary>
public class CampaignRulesTests
{
    [Fact]
    public void AWorseRunKeepsTheBestStarsAndScoreAndGivesNoBonus()
    {
        // Level 1-4 is played with a score of 900, below the 5000 best planted below, so this run
        // is the worse one.
        PostStoryHandler handler = ResultsTests.PlayLevel(1, 4, 900);
        // An object tagged Rescue is left in the scene, and with it the third star, collect, is
        // expected empty; the cleared run in ResultsTests has no such object and gets all three
        // stars.
        new GameObject("Civilian").tag = "Rescue";
        // The best of 3 stars and 5000 is planted by copying the level out, changing it, and
        // writing it back into the sector and the sector into Sectors, as MapTests.SetStars does.
        SagaMapManager.SectorData sector = SagaMapManager.Instance.Sectors[0];
        SagaMapManager.LevelData level = sector.levels[3];
        level.stars = 3;
        level.score = 5000;
        sector.levels[3] = level;
        SagaMapManager.Instance.Sectors[0] = sector;
        int coins = SaveManager.Instance.GetCoins();

        handler.OpenPopup(null, true);
        Frames.RunUntil(() => ResultsTests.Story().Find("Next").gameObject.activeSelf, 200);

        // The stars show this run's two, not the saved three, while Best keeps 5000 padded to six
        // digits as "005000" and the coins stay as they were.
        Assert.Equal(new[] { "icon_star_exit_full", "icon_star_noDeath_full", "icon_star_collect_empty" }, new[] { ResultsTests.Star("1"), ResultsTests.Star("2"), ResultsTests.Star("3") });
        Assert.Equal("005000", ResultsTests.Story().Find("Best/Coins").GetComponent<Text>().text);
        Assert.Equal(coins, SaveManager.Instance.GetCoins());
        // Read after ForgetSingletons, the saved level must still hold 3 stars and 5000, not this
        // run's result.
        FreshGame.ForgetSingletons();
        Assert.Equal(3, SagaMapManager.Instance.Sectors[0].levels[3].stars);
        Assert.Equal(5000, SagaMapManager.Instance.Sectors[0].levels[3].score);
        CampaignScene.NoErrors();
    }

    [Fact]
    public void TooFewCoinsLeaveTheSectorLockedAndOpenTheShopWhileABoughtStoryOpensEverySector()
    {
        // With 2999 coins the purchase of sector 2 must fail: afterwards the coins are unchanged
        // and the sector is not purchased.
        LevelSelectHandler select = StoryPurchaseTests.ReachSectorTwo(2999);
        Engine.Step(1f / 60f);
        select.PopUpLevels(2);
        // The purchase popup's DoUnlockNext is pressed without enough coins, and the test expects
        // a PopupShop under CanvasTransition where a purchase would have been.
        StoryPurchaseTests.Popup().DoUnlockNext();

        Assert.Equal(2999, SaveManager.Instance.GetCoins());
        Assert.False(SagaMapManager.Instance.Sectors[1].purchased);
        Assert.Contains(GameObject.Find("CanvasTransition").GetComponentsInChildren<Transform>(), t => t.name.StartsWith("PopupShop"));

        // Once the story is marked bought, sector 5's level list opens with no purchase of its
        // own, though only its first level is playable.
        SaveManager.Instance.SetStoryPurchased(true);
        select.PopUpLevels(5);
        Assert.True(select.gameObject.activeSelf);
        Assert.True(select.transform.Find("Levels/Level1").GetComponent<Button>().interactable);
        Assert.False(select.transform.Find("Levels/Level2").GetComponent<Button>().interactable);
        CampaignScene.NoErrors();
    }

    [Fact]
    public void TheLastLevelOfASectorOpensTheNextSectorWhosePlayWaitsForThePurchase()
    {
        CampaignScene.Start("RandomMission");
        CampaignScene.Prefab("UI/Popup/PopupMovie/1_Raffa");
        CampaignScene.PopupPrefab("UI/Popup/PopupPurchaseStory", typeof(PopupPurchaseStoryHandler));
        new GameObject("GameStage");
        GameObject backgrounds = new GameObject("Backgrounds");
        new GameObject("InnerArea").transform.SetParent(backgrounds.transform);
        new GameObject("OuterArea").transform.SetParent(backgrounds.transform);
        CampaignScene.UI("CanvasUI", null, typeof(Canvas));
        // Level 11 is the last of sector 1, since the level select holds eleven buttons, so
        // completing it is what opens sector 2.
        GameManager.Instance.CurrentSector = 1;
        GameManager.Instance.CurrentLevel = 11;

        // Besides opening sector 2 and its first level, the update raises LastSector to 2, unlocks
        // unit 1 and clones the 1_Raffa movie registered above under CanvasTransition.
        GameManager.Instance.UpdateCampaignLevels();
        SagaMapManager.SectorData next = SagaMapManager.Instance.Sectors[1];
        Assert.True(next.unlocked);
        Assert.True(next.levels[0].unlocked);
        Assert.Equal(2, SagaMapManager.Instance.LastSector);
        Assert.True(SaveManager.Instance.GetUnitUnlocked(1));
        Assert.NotNull(GameObject.Find("CanvasTransition").transform.Find("1_Raffa(Clone)"));

        bool played = false;
        // EndCampaignLevel for sector 2, which is unlocked but unpaid, keeps the callback from
        // running and shows the purchase popup instead.
        GameEventManager.Instance.EndCampaignLevel(2, () => played = true);
        Assert.False(played);
        Assert.NotNull(StoryPurchaseTests.Popup());
        CampaignScene.NoErrors();
    }

    [Fact]
    public void PastTheLastSectorTheStoryEndsAndTheMapPlaysTheEpilogue()
    {
        CampaignScene.Start("RandomMission");
        bool played = false;
        // For 6, the sector of the last map node, the callback is held back too, while the
        // post-credits flag and boss rush are set.
        GameEventManager.Instance.EndCampaignLevel(6, () => played = true);
        Assert.False(played);
        Assert.True(SagaMapManager.Instance.TriggerPostCredits);
        Assert.True(SaveManager.Instance.GetBossRushUnlocked());
        Engine.Step(1f / 60f);

        // Confirming the popup loads MapScreen, and the objects from the old scene are gone with
        // it, so Build runs again before the map is rebuilt.
        GameObject.Find("CanvasTransition").GetComponentInChildren<PopupConfirmHandler>().OnConfirm();
        Frames.RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "MapScreen", 120);
        CampaignScene.Build();
        CampaignScene.Prefab("UI/Popup/PopupMovie/6_End");
        GameManager.Instance.FirstTutorial = true;
        MapTests.BuildMap(out SagaMapHandler map);
        Frames.RunUntil(() => GameObject.Find("Canvas").transform.Find("6_End(Clone)") != null, 10);
        CampaignScene.NoErrors();
    }

    [Fact]
    public void TheMapsUnlockOpensEveryLevelButNoPaidSectorAndItsResetClosesThemAgain()
    {
        LevelSelectHandler select = StoryPurchaseTests.ReachSectorTwo(0);
        SagaMapHandler map = GameObject.Find("Map").GetComponent<SagaMapHandler>();
        Engine.Step(1f / 60f);

        // UnlockMap raises LastSector to 6 and opens levels such as level 11 of sector 4, yet
        // asking for sector 4's levels keeps the select hidden and shows the purchase popup.
        map.UnlockMap();
        Assert.Equal(6, SagaMapManager.Instance.LastSector);
        Assert.True(SagaMapManager.Instance.Sectors[3].levels[10].unlocked);
        select.PopUpLevels(4);
        Assert.False(select.gameObject.activeSelf);
        Assert.NotNull(StoryPurchaseTests.Popup());

        // The reset is checked on the saved state after ForgetSingletons: LastSector is back to 1,
        // and level 2 of sector 1 and sector 2 itself are locked again.
        map.ResetMap();
        FreshGame.ForgetSingletons();
        Assert.Equal(1, SagaMapManager.Instance.LastSector);
        Assert.False(SagaMapManager.Instance.Sectors[0].levels[1].unlocked);
        Assert.False(SagaMapManager.Instance.Sectors[1].unlocked);
        CampaignScene.NoErrors();
    }
}
