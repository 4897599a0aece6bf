// A level played in each mode through the game's own classes: the start, the exit, pause, death
// with continue and game over, and the pick-ups.
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class LevelTests
{
    /// <summary>
    /// Returns whatever object the main camera's CameraTarget is tracking, so after a continue it
    /// gives the new alien rather than the dead one.
    /// </summary>
    static GameObject Player()
    {
        return Camera.main.GetComponent<CameraTarget>().TargetObject;
    }

    /// <summary>A fresh game in the menu with its services started as the splash starts them, and the level's prefabs.</summary>
    internal static void Menu()
    {
        // The level's prefabs are registered and the menu is built before the services start, so
        // any game manager started afterwards finds them in place.
        FreshGame.Start("MainMenu");
        LevelScene.RegisterPrefabs();
        MenuScene.Build();
        Camera.main.GetComponent<UISceneHandler>().InitializeServices();
    }

    /// <summary>
    /// Each row gives the mode, the prefix of the scene that mode loads and the number of
    /// RoomBehaviour objects expected under GameStage. Survival and campaign rows expect 0, since
    /// their scenes hold no generated rooms.
    /// </summary>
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
        // Campaign has no menu starter called here: the mode is set first, then sector 1, level 2
        // is started, and that loads S1L2.
        if (mode == GameMode.CAMPAIGN)
        {
            GameManager.Instance.Mode = GameMode.CAMPAIGN;
            GameManager.Instance.StartNewCampaignGame(1, 2); // as LevelSelectHandler.LoadLevel(2) does in sector 1's popup
        }
        // The scene is matched by prefix because the survival row only knows it starts with "AL".
        // Up to 600 frames are allowed for the load, and the name actually loaded is then passed
        // to Enter.
        Frames.RunUntil(() => SceneManager.GetActiveScene().name.StartsWith(scene), 600);
        LevelScene.Enter(SceneManager.GetActiveScene().name);

        Assert.Equal(mode, GameManager.Instance.Mode);
        Assert.Equal(rooms, Find("GameStage").GetComponentsInChildren<RoomBehaviour>().Length);
        var player = Player();
        // The player stands on the Entrance and that spot is also the last checkpoint, so a
        // respawn after a continue lands there too.
        Assert.Equal(Find("Entrance").transform.position, player.transform.position);
        Assert.Equal(GameManager.Instance.LastCheckpoint, player.transform.position);
        Assert.Single(GameObject.FindGameObjectsWithTag("Player"));
        Assert.True(player.activeInHierarchy);
        // Errors collects what went wrong while entering the level; it must stay empty for every
        // mode.
        Assert.Empty(LevelScene.Errors);
    }

    /// <summary>Stands the player on the exit and jumps, as the player leaves a stage.</summary>
    static void Leave(GameObject player)
    {
        // The player is put on the level's one PickUpExit, found by type.
        player.transform.position = Object.FindObjectOfType<PickUpExit>().transform.position;
        // Jump is pressed only once the player is grounded and has no jumps used, waiting up to
        // 120 frames, so the press counts as a fresh jump from the exit.
        Frames.RunUntil(() => player.GetComponent<CollisionControl2D>().FrameCollisions.below && player.GetComponent<CharControl>().CurrentJumps == 0, 120);
        // Jump stays held until the Clear transition becomes active, which must happen within 10
        // frames, and is then released.
        Rewired.ReInput.players.GetPlayer(0).SetButton("Jump", true);
        Frames.RunUntil(() => Find("CanvasTransition/Clear") != null, 10);
        Rewired.ReInput.players.GetPlayer(0).SetButton("Jump", false);
    }

    /// <summary>
    /// Starts an endless game from the menu, enters its generated stage and waits up to 600 frames
    /// until play begins. Several tests use it as their starting point.
    /// </summary>
    internal static GameObject PlayEndless()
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
        // A coin pick-up is spawned on the player and collected when it touches them. RunUntil
        // waits for Unity to report it destroyed.
        var coin = Object.Instantiate(Resources.Load<GameObject>("LevelDesign/GameStage/Objects/Coins"));
        coin.transform.position = player.transform.position;
        Frames.RunUntil(() => coin == null, 60);
        Assert.Equal(1, GameManager.Instance.GetCurrentScore());
        // The coin counter pads the score to six digits, so 1 shows as "000001".
        Assert.Equal("000001", Find("CanvasUI/Coins").GetComponent<UnityEngine.UI.Text>().text);

        Leave(player);
        Assert.Equal(0.5f, Time.timeScale);
        // GameStage going away means the cleared stage has been torn down before the next level is
        // counted.
        Frames.RunUntil(() => Find("GameStage") == null, 600);

        Assert.Equal(2, GameManager.Instance.CurrentLevel);
        Assert.Equal(1f, Time.timeScale);
        // Clearing one endless stage is recorded on the daily service's endless counter.
        Assert.Equal(1, DailyService.Manager.DidDailyEndless);
        LevelScene.Enter("RandomMission");
        Assert.Equal(1, GameManager.Instance.GetCurrentScore());
        // The same player object carries over into the next stage, keeping its score, and is
        // placed at the new Entrance.
        Assert.Same(player, Player());
        Assert.Equal(Find("Entrance").transform.position, player.transform.position);
    }

    /// <summary>Presses and releases a button of the first player, a frame each.</summary>
    static void Press(string action)
    {
        // The button is held for one 60 fps frame and released in the next, so the down and up
        // edges fall in separate frames.
        Rewired.ReInput.players.GetPlayer(0).SetButton(action, true);
        Engine.Step(1f / 60f);
        Rewired.ReInput.players.GetPlayer(0).SetButton(action, false);
        Engine.Step(1f / 60f);
    }

    // The active object at that path (the engine's Find also reaches an inactive one under an active root)
    static GameObject Find(string path)
    {
        var go = GameObject.Find(path);
        // Callers rely on null to mean a popup or object is closed or gone.
        return go != null && go.activeInHierarchy ? go : null;
    }

    static GameObject Popup(string name)
    {
        // Popups are children of CanvasTransition/Popup, so they are looked up by name under it.
        return Find("CanvasTransition/Popup/" + name);
    }

    static void Confirm()
    {
        // The clone is found before a frame is stepped and is confirmed after it, the order this
        // game's confirm popup is driven in.
        var confirm = Find("CanvasTransition/PopupConfirm(Clone)");
        Engine.Step(1f / 60f);
        confirm.GetComponent<PopupConfirmHandler>().OnConfirm();
    }

    [Fact]
    public void PauseStopsTheStageAndResumesItTogglesSoundAndQuitsToTheMenuWithTheScoreBanked()
    {
        var player = PlayEndless();
        // The 7 points are later checked as banked into coins and as the endless high score.
        GameManager.Instance.AddScore(7);
        Press("UIStart");
        Assert.True(Popup("PausePopup").activeInHierarchy);
        Assert.False(player.GetComponent<CharControl>().enabled);
        Vector3 at = player.transform.position;
        // Thirty frames, half a second of game time, pass while paused, and the position must not
        // move at all.
        for (int i = 0; i < 30; i++) Engine.Step(1f / 60f);
        Assert.Equal(at, player.transform.position);

        Press("UIStart");
        Frames.RunUntil(() => Popup("PausePopup") == null, 60);
        Assert.True(player.GetComponent<CharControl>().enabled);

        // ToggleSound flips the saved audio flag whatever its starting value.
        bool sound = SaveManager.Instance.GetAudioOn();
        GamePauseHandler.Instance.ToggleSound();
        Assert.Equal(!sound, SaveManager.Instance.GetAudioOn());

        int coins = SaveManager.Instance.GetCoins();
        // Pause is reopened before QuitConfirm, then the confirm popup is accepted to go back to
        // the menu.
        Press("UIStart");
        GamePauseHandler.Instance.QuitConfirm();
        Confirm();
        Frames.RunUntil(() => SceneManager.GetActiveScene().name == "MainMenu", 600);
        // Quitting adds the run's 7 points to the saved coins, records 7 as the endless high score
        // on this fresh save, and resets the current score to 0.
        Assert.Equal(coins + 7, SaveManager.Instance.GetCoins());
        Assert.Equal(7, SaveManager.Instance.GetHighScoreEndless());
        Assert.Equal(0, GameManager.Instance.GetCurrentScore());
    }

    internal static void Kill(GameObject alien)
    {
        // Damage of 10000 is dealt with a new object named "Soldier" as its source. The method
        // then waits for the continue popup and one more frame before returning.
        alien.GetComponent<Entity>().TakeDamage(10000, null, new GameObject("Soldier"));
        Frames.RunUntil(() => Find("CanvasTransition/PopupContinue(Clone)") != null, 600);
        Engine.Step(1f / 60f);
    }

    [Fact]
    public void TheLastAlienDyingOffersAContinueForCoinsThenGameOverShowsTheScoreAndRestarts()
    {
        var player = PlayEndless();
        GameManager.Instance.AddScore(12);
        // Adds the difference, which may be negative, so the coins are exactly 150 whatever the
        // fresh save held.
        SaveManager.Instance.AddCoins(150 - SaveManager.Instance.GetCoins());
        player.transform.position += new Vector3(3, 0, 0);
        Kill(player);
        var offer = Find("CanvasTransition/PopupContinue(Clone)").GetComponent<PopupContinueHandler>();
        // With no alien tickets the ticket image stays hidden and the offer is paid in coins.
        Assert.False(offer.transform.Find("Image/Ticket").gameObject.activeSelf);
        offer.OnPay();
        Frames.RunUntil(() => offer == null, 60);
        // Paying took 100 of the 150 coins, which leaves too few for a second continue.
        Assert.Equal(50, SaveManager.Instance.GetCoins());
        var again = Player();
        // A continue spawns a new player object at the checkpoint instead of reviving the dead
        // one.
        Assert.NotSame(player, again);
        Assert.Equal(GameManager.Instance.LastCheckpoint, again.transform.position);
        Assert.False(again.GetComponent<Entity>().IsDead());

        // Without coins or tickets the coin button opens the shop; saying no leads to game over.
        for (int i = 0; i < 10; i++) Engine.Step(1f / 60f);
        // Ten frames pass after the respawn before the new player is killed.
        Kill(again);
        offer = Find("CanvasTransition/PopupContinue(Clone)").GetComponent<PopupContinueHandler>();
        offer.OnPay();
        // With 50 coins the coin button opens the shop and charges nothing.
        Assert.NotNull(Find("CanvasTransition/PopupShop(Clone)"));
        Assert.Equal(50, SaveManager.Instance.GetCoins());
        offer.OnCancel();
        Frames.RunUntil(() => Popup("GameOverPopup") != null, 60);
        // Both the run score and the best show 12, the only endless score on this save.
        Assert.Equal("000012", Popup("GameOverPopup/Score/Coins").GetComponent<UnityEngine.UI.Text>().text);
        Assert.Equal("000012", Popup("GameOverPopup/Best/Coins").GetComponent<UnityEngine.UI.Text>().text);
        Assert.Equal(12, SaveManager.Instance.GetHighScoreEndless());

        // Share saves the screen as a PNG at the end of the frame and starts Android's ACTION_SEND with it.
        string png = Application.persistentDataPath + "/share.png";
        Find("CanvasUI").GetComponent<GameOverHandler>().OnShare();
        Engine.Step(1f / 60f);
        // Only the first four bytes are compared, the PNG signature of 0x89 followed by "PNG".
        Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, System.IO.File.ReadAllBytes(png).Take(4));
        // Calls holds the recorded text of each call made on the activity, so the exact
        // startActivity call with its intent is looked for there.
        var activity = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");
        Assert.Contains("startActivity(android.content.Intent{setAction(android.intent.action.SEND); setType(image/png); "
            + "putExtra(android.intent.extra.STREAM, android.net.Uri.parse(file://" + png + "))})", activity.Calls);

        Find("CanvasUI").GetComponent<GameOverHandler>().OnRestart();
        Frames.RunUntil(() => Find("GameStage") == null, 600);
        // Restart banks the run's 12 points onto the 50 coins left, giving 62, and goes back to
        // level 1 with a score of 0.
        Assert.Equal(62, SaveManager.Instance.GetCoins());
        Assert.Equal(1, GameManager.Instance.CurrentLevel);
        Assert.Equal(0, GameManager.Instance.GetCurrentScore());
        Assert.Empty(LevelScene.Errors);
    }

    static int ShownPowers()
    {
        // Counts the icon clones under Power List, one per active buff shown.
        return Find("CanvasUI/Power List").GetComponentsInChildren<RectTransform>().Count(t => t.name == "PowerIcon(Clone)");
    }

    [Fact]
    public void APowerUpIsCollectedAndListedUntilItEndsAndTheRescueScreenAppliesAChoice()
    {
        var player = PlayEndless();
        var buffs = player.GetComponent<BuffList>();
        var powerup = Object.Instantiate(Resources.Load<GameObject>("PowerUp"));
        powerup.transform.position = player.transform.position;
        // The pick-up destroys itself on touch. The extra frame afterwards lets the list update
        // before one buff and one icon are expected.
        Frames.RunUntil(() => powerup == null, 120);
        Engine.Step(1f / 60f);
        Assert.Single(buffs._list);
        Assert.Equal(1, ShownPowers());
        // Waits up to 700 frames for the buff to run out. After that no RapidFireBuff component
        // may remain, and one more frame removes the icon.
        Frames.RunUntil(() => buffs._list.Count == 0, 700);
        Assert.Null(player.GetComponent<RapidFireBuff>());
        Engine.Step(1f / 60f);
        Assert.Equal(0, ShownPowers());

        Find("CanvasUI").GetComponent<PowerUpScreenHandler>().ShowPopUp(player);
        Engine.Step(1f / 60f);
        // Reads the labels of the three choices on the rescue screen, which must all differ.
        var texts = new[] { 1, 2, 3 }.Select(i => Popup("PowerUpPopup/Selection" + i + "/Text").GetComponent<UnityEngine.UI.Text>().text).ToArray();
        Assert.Equal(3, texts.Distinct().Count());
        Popup("PowerUpPopup/Selection1").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        Frames.RunUntil(() => Popup("PowerUpPopup") == null, 60);
        var control = player.GetComponent<CharControl>();
        // The first choice either added a clone whose name ends in its label or raised the buff of
        // that generic name to a GenericBonus of 1. Either way control comes back to the player.
        if (control.CloneList.Count == 1)
            Assert.EndsWith(control.CloneList[0].name, texts[0]);
        else
            Assert.Equal(1, buffs.GetBuffWithGenericName(texts[0]).GenericBonus);
        Assert.True(control.enabled);
    }

    [Fact]
    public void OverlappingInterceptorsKeepInterceptionOnUntilTheLastEnds()
    {
        var player = PlayEndless();
        var weapon = player.GetComponent<ShootBase>();
        // The weapon's own interception setting before any buff, which must come back once every
        // buff has ended.
        bool own = weapon.BulletIntercept;
        player.AddComponent<InterceptorBuff>(); // as PickupPowerup gives each
        float start = Time.time;
        // The second buff is added 5 seconds of game time after the first, so the two overlap and
        // the first one ends before the second.
        Frames.RunUntil(() => Time.time > start + 5f, 400);
        var second = player.AddComponent<InterceptorBuff>();
        // Once only one InterceptorBuff remains, the first has ended while the second still runs,
        // and interception must still be on.
        Frames.RunUntil(() => player.GetComponents<InterceptorBuff>().Length == 1, 400);
        Assert.True(weapon.BulletIntercept);
        Frames.RunUntil(() => second == null, 400);
        Assert.Equal(own, weapon.BulletIntercept);
    }

    static int EnemiesIn(RoomBehaviour room)
    {
        // Only entities tagged Enemy are counted, so other Entity objects in the room do not
        // change the count.
        return room.GetComponentsInChildren<Entity>().Count(e => e.tag == "Enemy");
    }

    [Fact]
    public void EnemiesSpawnAsTheirSpawnersSayAndACrateBreaksIntoCoinsAndABarricadeBreaks()
    {
        var player = PlayEndless();
        var rooms = Find("GameStage").GetComponentsInChildren<RoomBehaviour>();
        // A room whose enemies are gone teleports new ones in when the player enters.
        foreach (var enemy in rooms[2].GetComponentsInChildren<Entity>()) Object.DestroyImmediate(enemy.gameObject);
        player.transform.position = rooms[2].transform.position;
        // One enemy must be teleported into the room within 300 frames, and it gets one
        // EnemyLocator on the UI.
        Frames.RunUntil(() => EnemiesIn(rooms[2]) == 1, 300);
        Assert.Single(Find("CanvasUI/Locators").GetComponentsInChildren<EnemyLocator>());

        // A scout calls more of the room's enemies; a spawner keeps its total up.
        var scout = Object.Instantiate(Resources.Load<GameObject>(LevelScene.ENEMY), rooms[3].transform);
        scout.transform.localPosition = Vector3.zero;
        // The scout sits at the origin of room 3. One frame is stepped so its components start
        // before the count is taken.
        scout.AddComponent<EnemyScoutSpawn>().Summoned = 2;
        Engine.Step(1f / 60f);
        int before = EnemiesIn(rooms[3]);
        scout.GetComponent<EnemyScoutSpawn>().Summon(player);
        // Summon adds exactly the two summoned enemies to that room and sets the room's Player to
        // the summoner's target.
        Assert.Equal(before + 2, EnemiesIn(rooms[3]));
        Assert.Same(player, rooms[3].Player);

        // A late enemy waits unseen until the player comes near.
        var late = Object.Instantiate(Resources.Load<GameObject>(LevelScene.ENEMY), rooms[4].transform);
        late.transform.localPosition = Vector3.zero;
        // The enemy also gets an AnimatorBase alongside its EnemyLateSpawn.
        late.AddComponent<AnimatorBase>();
        late.AddComponent<EnemyLateSpawn>();
        for (int i = 0; i < 5; i++) Engine.Step(1f / 60f);
        // After five frames the late enemy's Entity is still disabled. Placing the player 2 units
        // away enables it within 120 frames.
        Assert.False(late.GetComponent<Entity>().enabled);
        player.transform.position = late.transform.position + new Vector3(2, 0, 0);
        Frames.RunUntil(() => late.GetComponent<Entity>().enabled, 120);

        // A standalone spawner with one enemy path and a total of 2 must keep two spawns, each
        // placed under an object named "Enemies".
        var spawner = new GameObject("Spawner").AddComponent<EnemySpawner>();
        spawner.Pool.Add(LevelScene.ENEMY);
        spawner.Total = 2;
        Frames.RunUntil(() => spawner.CurrentSpawns.Count == 2, 600);
        Assert.All(spawner.CurrentSpawns, e => Assert.Equal("Enemies", e.transform.parent.name));

        var crate = Object.FindObjectsOfType<DoodadLife>()[0];
        int coins = Object.FindObjectsOfType<PickUpCoin>().Length;
        crate.Respawn = true;
        // Respawn is set before the first hit. One hit shows the cracked sprite.
        crate.OnHit();
        Assert.Equal("Cracked", crate.GetComponent<SpriteRenderer>().sprite?.name);
        for (int hit = 1; hit < 4; hit++) crate.OnHit();
        // Four hits in all break the crate, adding half of CoinSpawnRate at its position as coins.
        // The division is integer, so a rate of 5 gives 2.
        Assert.Equal(coins + GameManager.Instance.CoinSpawnRate(crate.transform.position) / 2, Object.FindObjectsOfType<PickUpCoin>().Length);
        var wall = new GameObject("Barricade", typeof(SpriteRenderer)).AddComponent<DestructibleLife>();
        for (int hit = 0; hit < 5; hit++) wall.OnHit();
        // The broken crate is only deactivated while the five-hit barricade is destroyed outright.
        Frames.RunUntil(() => !crate.gameObject.activeSelf && wall == null, 60);
        // The sprite is cleared so the check after reactivation shows the respawn sets the cracked
        // sprite again.
        crate.GetComponent<SpriteRenderer>().sprite = null;
        Frames.RunUntil(() => crate.gameObject.activeSelf, 60, 0.25f);
        Assert.Equal("Cracked", crate.GetComponent<SpriteRenderer>().sprite?.name);
    }

    [Fact]
    public void ASurvivalWaveEndsWhenItsSpawnersAreEmptyAndGameOverShowsSurvivalsBest()
    {
        Menu();
        // Survival's best is set to 50 at wave 3 and boss rush's to 99. Game over must show the
        // survival values.
        SaveManager.Instance.SetHighScoreSurvival(50, 3);
        SaveManager.Instance.SetHighScoreBoss(99, 1);
        Camera.main.GetComponent<UISceneHandler>().StartSurvivalGameManager();
        Frames.RunUntil(() => SceneManager.GetActiveScene().name.StartsWith("AL"), 600);
        LevelScene.Enter(SceneManager.GetActiveScene().name);
        var waves = new GameObject("Waves").AddComponent<EnemyWaveManager>();
        var spawner = new GameObject("Spawner").AddComponent<EnemySpawner>();
        spawner.Pool.Add(LevelScene.ENEMY);
        // A single wave of one enemy with no sub-waves, so the spawner runs empty as soon as that
        // enemy is counted.
        spawner.SubWaves = 0;
        spawner.Total = 1;
        waves.Spawners = new[] { spawner };
        // When the spawners run empty the wave ends. CurrentLevel becomes 2, and both the HUD and
        // the clear screen read "WAVE 2".
        Frames.RunUntil(() => GameManager.Instance.CurrentLevel == 2, 200);
        Assert.Equal("WAVE 2", Find("CanvasUI/LVL").GetComponent<UnityEngine.UI.Text>().text);
        Assert.Equal("WAVE 2", Find("CanvasTransition/Clear/Image/Text/Text").GetComponent<UnityEngine.UI.Text>().text);
        // The next wave's spawner starts spawning again.
        Frames.RunUntil(() => spawner.CurrentSpawns.Count > 0, 600);

        Frames.RunUntil(() => GamePauseHandler.Instance.DidGameStart, 600);
        Kill(Player());
        Find("CanvasTransition/PopupContinue(Clone)").GetComponent<PopupContinueHandler>().OnCancel();
        Frames.RunUntil(() => Popup("GameOverPopup") != null, 60);
        Assert.Equal("000050", Popup("GameOverPopup/Best/Coins").GetComponent<UnityEngine.UI.Text>().text);
        // The best level is shown with a prefix, so only the trailing " 3" is checked.
        Assert.EndsWith(" 3", Popup("GameOverPopup/Best/Level").GetComponent<UnityEngine.UI.Text>().text);
    }

    [Fact]
    public void ACampaignStageClearGivesItsStarsAndNextGoesToTheFollowingLevel()
    {
        Menu();
        GameManager.Instance.Mode = GameMode.CAMPAIGN;
        GameManager.Instance.StartNewCampaignGame(1, 2);
        LevelScene.Enter("S1L2");
        // An exit is placed at (8, 1) on a 40-wide floor on the Walls layer, so Leave's wait for a
        // grounded player can succeed there.
        var exit = Object.Instantiate(Resources.Load<GameObject>(RoomManager.EXIT));
        exit.transform.position = new Vector3(8, 1, 0);
        var floor = new GameObject("Floor", typeof(BoxCollider2D));
        floor.layer = LayerMask.NameToLayer("Walls");
        floor.GetComponent<BoxCollider2D>().size = new Vector2(40, 1);
        Frames.RunUntil(() => GamePauseHandler.Instance.DidGameStart, 600);
        GameManager.Instance.AddScore(20);

        Leave(Player());
        Frames.RunUntil(() => Popup("PostStoryPopup") != null, 600);
        // Level index 2 of sector 1 unlocking marks the clear as saved. Index 1, the level just
        // played, records 3 stars and the 20 points.
        Frames.RunUntil(() => SagaMapManager.Instance.Sectors[0].levels[2].unlocked, 300);
        var level = SagaMapManager.Instance.Sectors[0].levels[1];
        Assert.Equal(3, level.stars);
        Assert.Equal(20, level.score);
        Assert.Equal("000020", Popup("PostStoryPopup/Best/Coins").GetComponent<UnityEngine.UI.Text>().text);

        // Next level loads S1L3, and CurrentLevel becomes 3.
        Find("CanvasUI").GetComponent<PostStoryHandler>().OnNextLevel();
        Frames.RunUntil(() => SceneManager.GetActiveScene().name == "S1L3", 600);
        Assert.Equal(3, GameManager.Instance.CurrentLevel);
    }

    /// <summary>The one boss of a boss level, which stands in its last room.</summary>
    static string LastRoomBoss()
    {
        var rooms = Find("GameStage").GetComponentsInChildren<RoomBehaviour>();
        // Exactly one entity under GameStage has a name starting with "Boss", and its parent must
        // be the last room's transform.
        var boss = Assert.Single(Find("GameStage").GetComponentsInChildren<Entity>(), e => e.name.StartsWith("Boss"));
        Assert.Same(rooms[rooms.Length - 1].transform, boss.transform.parent);
        return boss.name;
    }

    [Fact]
    public void ABossRushStageClearLeadsToTheNextBossLevelWithAnotherBoss()
    {
        Menu();
        Camera.main.GetComponent<UISceneHandler>().StartBossGameManager();
        LevelScene.Enter("RandomMission");
        string boss = LastRoomBoss();
        Frames.RunUntil(() => GamePauseHandler.Instance.DidGameStart, 600);
        Leave(Player());
        Frames.RunUntil(() => Find("GameStage") == null, 600);
        Assert.Equal(2, GameManager.Instance.CurrentLevel);
        LevelScene.Enter("RandomMission");
        Assert.Equal(8, Find("GameStage").GetComponentsInChildren<RoomBehaviour>().Length);
        Assert.EndsWith(" 2", Find("CanvasUI/LVL").GetComponent<UnityEngine.UI.Text>().text);
        // The second boss-rush stage again has 8 rooms, shows level 2 and holds a differently
        // named boss.
        Assert.NotEqual(boss, LastRoomBoss());
    }

    [Fact]
    public void TheCampaignsBossLevelHoldsABossInItsLastRoom()
    {
        Menu();
        GameManager.Instance.Mode = GameMode.CAMPAIGN;
        // Level 11 of sector 1 is built as a generated RandomMission of 8 rooms with a boss.
        GameManager.Instance.StartNewCampaignGame(1, 11);
        LevelScene.Enter("RandomMission");
        Assert.Equal(8, Find("GameStage").GetComponentsInChildren<RoomBehaviour>().Length);
        LastRoomBoss();
        Assert.Empty(LevelScene.Errors);

        // The next sector's boss level, after that game, gets that sector's enemies.
        GameManager.Instance.StartNewCampaignGame(2, 11);
        Assert.Contains(GameManager.Instance.EnemyList, e => e.path == "Enemies/Tank");
    }
}
