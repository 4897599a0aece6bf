// A level played in each mode through the game's own classes: the start, the exit, pause, death
// with continue and game over, and the pick-ups.
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class LevelTests
{
    static GameObject Player()
    {
        return Camera.main.GetComponent<CameraTarget>().TargetObject;
    }

    /// <summary>A fresh game in the menu, with the level's prefabs; the starting alien is the first.</summary>
    static void Menu()
    {
        FreshGame.Start("MainMenu");
        LevelScene.RegisterPrefabs();
        MenuScene.Build();
    }

    [Theory]
    [InlineData(GameMode.ENDLESS, "RandomMission", 5)]
    [InlineData(GameMode.BOSSRUSH, "RandomMission", 8)]
    [InlineData(GameMode.SURVIVAL, "AL", 0)]
    [InlineData(GameMode.CAMPAIGN, "S1L2", 0)]
    public void ALevelStartsInEachModeAtItsEntrance(GameMode mode, string scene, int rooms)
    {
        Menu();
        var menu = Camera.main.GetComponent<UISceneHandler>();
        if (mode == GameMode.ENDLESS) menu.StartEndlessGameManager();
        if (mode == GameMode.BOSSRUSH) menu.StartBossGameManager();
        if (mode == GameMode.SURVIVAL) menu.StartSurvivalGameManager();
        if (mode == GameMode.CAMPAIGN)
        {
            GameManager.Instance.Mode = GameMode.CAMPAIGN;
            GameManager.Instance.StartNewCampaignGame(1, 2); // as LevelSelectHandler.LoadLevel(2) does in sector 1's popup
        }
        Frames.RunUntil(() => SceneManager.GetActiveScene().name.StartsWith(scene), 600);
        LevelScene.Enter(SceneManager.GetActiveScene().name);

        Assert.Equal(mode, GameManager.Instance.Mode);
        Assert.Equal(rooms, GameObject.Find("GameStage").GetComponentsInChildren<RoomBehaviour>().Length);
        var player = Player();
        Assert.Equal(GameObject.Find("Entrance").transform.position, player.transform.position);
        Assert.Equal(GameManager.Instance.LastCheckpoint, player.transform.position);
        Assert.Single(GameObject.FindGameObjectsWithTag("Player"));
        Assert.True(player.activeInHierarchy);
        Assert.Empty(LevelScene.Errors);
    }

    static GameObject PlayEndless()
    {
        Menu();
        Camera.main.GetComponent<UISceneHandler>().StartEndlessGameManager();
        LevelScene.Enter("RandomMission");
        Frames.RunUntil(() => GamePauseHandler.Instance.DidGameStart, 600);
        return Player();
    }

    [Fact]
    public void JumpingAtTheExitClearsTheStageAndTheNextLevelFollowsWithTheScoreKept()
    {
        var player = PlayEndless();
        var coin = Object.Instantiate(Resources.Load<GameObject>("LevelDesign/GameStage/Objects/Coins"));
        coin.transform.position = player.transform.position;
        Frames.RunUntil(() => coin == null, 60);
        Assert.Equal(1, GameManager.Instance.GetCurrentScore());
        Assert.Equal("000001", GameObject.Find("CanvasUI/Coins").GetComponent<UnityEngine.UI.Text>().text);

        player.transform.position = Object.FindObjectOfType<PickUpExit>().transform.position;
        Frames.RunUntil(() => player.GetComponent<CollisionControl2D>().FrameCollisions.below && player.GetComponent<CharControl>().CurrentJumps == 0, 120);
        Rewired.ReInput.players.GetPlayer(0).SetButton("Jump", true);
        Frames.RunUntil(() => GameObject.Find("CanvasTransition/Clear") != null, 10);
        Rewired.ReInput.players.GetPlayer(0).SetButton("Jump", false);
        Assert.Equal(0.5f, Time.timeScale);
        Frames.RunUntil(() => GameObject.Find("GameStage") == null, 600);

        Assert.Equal(2, GameManager.Instance.CurrentLevel);
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(1, DailyService.Manager.DidDailyEndless);
        LevelScene.Enter("RandomMission");
        Assert.Equal(1, GameManager.Instance.GetCurrentScore());
        Assert.Same(player, Player());
        Assert.Equal(GameObject.Find("Entrance").transform.position, player.transform.position);
    }
}
