// The level results job: the story popup awards the stars, the bonus coins and the best score, saves them, and Next goes on.
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ResultsTests
{
    /// <summary>A campaign level's scene as the game starts it: stage, entrance, CanvasUI with the pause
    /// and results handlers, the results popup under CanvasTransition; the level's score set.</summary>
    internal static PostStoryHandler PlayLevel(int sector, int level, int score)
    {
        // The scene name is built from the numbers: PlayLevel(1, 4, ...) starts "S1L4".
        CampaignScene.Start("S" + sector + "L" + level);
        CampaignScene.Prefab("Particles/GalakZ/StarPop");
        CampaignScene.UI("Image", CampaignScene.Prefab("LevelDesign/Backgrounds/OuterArea", typeof(Canvas)), typeof(Image));
        CampaignScene.UI("Image", CampaignScene.Prefab("LevelDesign/Backgrounds/InnerArea"), typeof(MeshRenderer));
        new GameObject("GameStage");
        new GameObject("Entrance");

        GameObject transition = GameObject.Find("CanvasTransition");
        CampaignScene.UI("Text", CampaignScene.UI("LoadingFade", transition, typeof(Image)), typeof(Text));
        GameObject popup = CampaignScene.UI("Popup", transition);
        foreach (string part in new[] { "PowerUpPopup", "PausePopup", "GameOverPopup", "PreAchievements" }) CampaignScene.UI(part, popup);
        GameObject story = CampaignScene.UI("PostStoryPopup", popup);
        // Star images 1 to 3 and Bonus each hold a Text, and the Score and Best lines each hold
        // Level and Coins texts.
        foreach (string part in new[] { "1", "2", "3", "Bonus" }) CampaignScene.UI("Text", CampaignScene.UI(part, story, typeof(Image)), typeof(Text));
        foreach (string part in new[] { "Score", "Best" })
        {
            GameObject line = CampaignScene.UI(part, story);
            CampaignScene.UI("Level", line, typeof(Text));
            CampaignScene.UI("Coins", line, typeof(Text));
        }
        foreach (string part in new[] { "Quit", "Restart", "Next", "Share", "Replay" }) CampaignScene.UI(part, story, typeof(Image), typeof(Button));
        // The whole popup group starts hidden, and OpenPopup shows the story part.
        popup.SetActive(false);

        GameObject ui = CampaignScene.UI("CanvasUI", null, typeof(Canvas));
        CampaignScene.UI("LVL", ui, typeof(Text));
        CampaignScene.UI("Coins", ui, typeof(Text));
        ui.AddComponent<GamePauseHandler>().enabled = false;
        PostStoryHandler handler = ui.AddComponent<PostStoryHandler>();

        // Mode, sector and level are set before OnSceneStart and the score after it; one frame
        // then lets the components start.
        GameManager game = GameManager.Instance;
        game.Mode = GameMode.CAMPAIGN;
        game.CurrentSector = sector;
        game.CurrentLevel = level;
        game.OnSceneStart();
        game.SetCurrentScore(score);
        Engine.Step(1f / 60f);
        return handler;
    }

    internal static Transform Story()
    {
        // The results popup sits inside the hidden Popup group, so it is found by path, because
        // GameObject.Find skips inactive objects.
        return GameObject.Find("CanvasTransition").transform.Find("Popup/PostStoryPopup");
    }

    internal static string Star(string star)
    {
        return Story().Find(star).GetComponent<Image>().sprite.name;
    }

    [Fact]
    public void AClearedLevelAwardsItsStarsBonusAndBestScoreSavesThemAndNextStartsTheNextLevel()
    {
        PostStoryHandler handler = PlayLevel(1, 4, 1234);
        int coins = SaveManager.Instance.GetCoins();

        // Right after opening, the label reads "1 - 4" and Best already shows 1234 padded to
        // "001234"; the stars and bonus are awarded by the time Next appears.
        handler.OpenPopup(null, true);
        Assert.Equal("1 - 4", Story().Find("Score/Level").GetComponent<Text>().text);
        Assert.Equal("001234", Story().Find("Best/Coins").GetComponent<Text>().text);
        Frames.RunUntil(() => Story().Find("Next").gameObject.activeSelf, 200);

        // With no Rescue object left, all three stars are full, and the bonus of 100 is both shown
        // and added to the coins.
        Assert.Equal(new[] { "icon_star_exit_full", "icon_star_noDeath_full", "icon_star_collect_full" }, new[] { Star("1"), Star("2"), Star("3") });
        Assert.Equal("+100", Story().Find("Bonus/Text").GetComponent<Text>().text);
        Assert.Equal(coins + 100, SaveManager.Instance.GetCoins());

        // Next loads S1L5 and makes level 5 current.
        handler.OnNextLevel();
        Frames.RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "S1L5", 120);
        Assert.Equal(5, GameManager.Instance.CurrentLevel);

        // Reloaded after a reset to MapScreen, the save holds level 1-4 (index 3) with 3 stars and
        // 1234, with level 5 open and lastLevel 5.
        Engine.Reset("MapScreen");
        FreshGame.ForgetSingletons();
        SagaMapManager.LevelData saved = SagaMapManager.Instance.Sectors[0].levels[3];
        Assert.Equal(3, saved.stars);
        Assert.Equal(1234, saved.score);
        Assert.True(SagaMapManager.Instance.Sectors[0].levels[4].unlocked);
        Assert.Equal(5, SagaMapManager.Instance.Sectors[0].lastLevel);
        CampaignScene.NoErrors();
    }

    [Fact]
    public void AFailedLevelShowsItsScoreAndRestartPlaysItAgain()
    {
        PostStoryHandler handler = PlayLevel(1, 4, 700);
        CampaignScene.PlayerPrefab();
        // Without the second argument the popup shows a failed run: the score reads "000700" and
        // no stars are saved for level 1-4.
        handler.OpenPopup(null);
        Assert.True(Story().gameObject.activeSelf);
        Assert.Equal("000700", Story().Find("Score/Coins").GetComponent<Text>().text);
        Assert.Equal(0, SagaMapManager.Instance.Sectors[0].levels[3].stars);

        // After the restart the coins read 700, the run's score.
        handler.OnRestart();
        Assert.Equal(700, SaveManager.Instance.GetCoins());
        // UIStart is held for one frame on Rewired player 0 and then released, and exactly one
        // "Start With Alien" analytics hit must follow.
        var start = Rewired.ReInput.players.GetPlayer(0);
        start.SetButton("UIStart", true);
        Engine.Step(1f / 60f);
        start.SetButton("UIStart", false);
        Assert.Single(Object.FindObjectOfType<GoogleAnalyticsV4>().Hits, hit => hit.StartsWith("event Start With Alien > "));
        // The wait ends once S1L4 is active again and the CanvasUI built by PlayLevel is gone with
        // the old scene.
        Frames.RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "S1L4" && GameObject.Find("CanvasUI") == null, 120);
        Assert.Equal(4, GameManager.Instance.CurrentLevel);
        // Failing the level leaves level 5 locked.
        Assert.False(SagaMapManager.Instance.Sectors[0].levels[4].unlocked);
        CampaignScene.NoErrors();
    }
}
