// The game modes: Endless, Survival and Boss Rush unlocked for coins and started; the best score of each mode.
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class GameModesTests
{
    /// <summary>The GamesScreen scene: Canvas/Modes with GamesModesHandler and its three mode slots.</summary>
    static GamesModesHandler BuildGamesScreen()
    {
        var canvas = MenuScene.Common();
        var modes = MenuScene.UI("Modes", canvas);
        var content = MenuScene.UI("Content", MenuScene.UI("Viewport", MenuScene.UI("Scroll View", modes)));
        for (int slot = 1; slot <= 3; slot++)
        {
            var button = MenuScene.UI("Button", MenuScene.UI("ModeSlot" + slot, content), typeof(Image), typeof(Button));
            MenuScene.UI("Lock", button, typeof(Image));
        }
        return modes.AddComponent<GamesModesHandler>();
    }

    static bool Locked(int slot)
    {
        return GameObject.Find("Canvas/Modes/Scroll View/Viewport/Content/ModeSlot" + slot + "/Button/Lock").activeSelf;
    }

    [Fact]
    public void EndlessIsBoughtForCoinsAfterAConfirmAndStartsInCharacterSelect()
    {
        FreshGame.Start("GamesScreen");
        SaveManager.Instance.AddCoins(6000);
        var modes = BuildGamesScreen();
        Engine.Step();
        Assert.True(Locked(1));
        Assert.False(Locked(2));
        Assert.True(Locked(3));

        modes.DoCheckEndlessUnlock();
        Engine.Step();
        var confirm = MenuScene.OpenPopup("PopupConfirm");
        Assert.Equal(870f, confirm.transform.Find("Image").GetComponent<RectTransform>().sizeDelta.x);
        Assert.Equal(6000, SaveManager.Instance.GetCoins());
        confirm.OnConfirm();
        Frames.RunUntil(() => SceneManager.GetActiveScene().name == "CharacterSelect", 120);

        Assert.Equal(1000, SaveManager.Instance.GetCoins());
        Assert.True(SaveManager.Instance.GetEndlessUnlocked());
        Assert.Equal(GameMode.ENDLESS, GameManager.Instance.Mode);
    }

    [Fact]
    public void BossRushWithoutEnoughCoinsOpensTheShopAndStaysLocked()
    {
        FreshGame.Start("GamesScreen");
        SaveManager.Instance.AddCoins(11999);
        var modes = BuildGamesScreen();
        Engine.Step();

        modes.DoCheckBossRushUnlock();
        Engine.Step();
        MenuScene.OpenPopup("PopupConfirm").OnConfirm();
        Frames.RunUntil(() => GameObject.Find("CanvasTransition/PopupShop(Clone)") != null, 60);

        Assert.Equal(11999, SaveManager.Instance.GetCoins());
        Assert.False(SaveManager.Instance.GetBossRushUnlocked());
        Assert.Equal("GamesScreen", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void SurvivalIsOpenAndGoesStraightToCharacterSelect()
    {
        FreshGame.Start("GamesScreen");
        var modes = BuildGamesScreen();
        Engine.Step();

        modes.DoCheckSurvivalUnlock();
        Assert.Null(MenuScene.OpenPopup("PopupConfirm"));
        Assert.Equal(GameMode.SURVIVAL, GameManager.Instance.Mode);
        Frames.RunUntil(() => SceneManager.GetActiveScene().name == "CharacterSelect", 120);
    }

    [Fact]
    public void GameOverKeepsAndShowsTheBestOfItsOwnMode()
    {
        FreshGame.Start("Survival");
        SaveManager.Instance.SetHighScoreBoss(9000, 2);
        MenuScene.Common();
        var popup = MenuScene.UI("Popup", GameObject.Find("CanvasTransition"));
        foreach (var part in new[] { "PowerUpPopup", "PausePopup", "PostStoryPopup", "PreAchievements" })
            MenuScene.UI(part, popup);
        var over = MenuScene.UI("GameOverPopup", popup);
        MenuScene.UI("Restart", over, typeof(Image), typeof(Button));
        foreach (var row in new[] { "Score", "Best" })
        {
            var parent = MenuScene.UI(row, over);
            MenuScene.UI("Level", parent, typeof(Text));
            MenuScene.UI("Coins", parent, typeof(Text));
        }
        MenuScene.UI("Text", MenuScene.UI("LoadingFade", GameObject.Find("CanvasTransition")), typeof(Text));
        MenuScene.UI("CanvasUI", null, typeof(Canvas), typeof(GamePauseHandler));
        var gameOver = new GameObject("GameOver").AddComponent<GameOverHandler>();
        Engine.Step();

        GameManager.Instance.Mode = GameMode.SURVIVAL;
        GameManager.Instance.CurrentLevel = 4;
        GameManager.Instance.SetCurrentScore(300);
        gameOver.OpenPopup(null);

        Assert.Equal(300, SaveManager.Instance.GetHighScoreSurvival());
        Assert.Equal(4, SaveManager.Instance.GetHighLvlSurvival());
        Assert.Equal(9000, SaveManager.Instance.GetHighScoreBoss());
        Assert.Equal("WAVE 4", MenuScene.Text("CanvasTransition/Popup/GameOverPopup/Best/Level"));
        Assert.Equal("000300", MenuScene.Text("CanvasTransition/Popup/GameOverPopup/Best/Coins"));
    }
}
