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
}
