// The campaign map job: sectors shown locked, open or done with their stars and dots; a sector's levels
// listed and the chosen one started; the progress dots; the first visit's intro and tutorial.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class MapTests
{
    /// <summary>The map scene: Map with SagaMapHandler and its six nodes, and the level select popup.</summary>
    internal static LevelSelectHandler BuildMap(out SagaMapHandler map)
    {
        var canvas = GameObject.Find("Canvas");
        var mapObject = CampaignScene.UI("Map", canvas);
        map = mapObject.AddComponent<SagaMapHandler>();
        for (int i = 1; i <= 6; i++)
        {
            var node = CampaignScene.UI("Node" + i, mapObject, typeof(Image), typeof(Button), typeof(EventTrigger), typeof(GenericButton));
            CampaignScene.UI("Image", node, typeof(Image));
            var stars = CampaignScene.UI("Stars", node);
            foreach (string s in new[] { "1", "2", "3" }) CampaignScene.UI(s, stars, typeof(Image));
            CampaignScene.UI("Ring", node, typeof(Image));
            CampaignScene.UI("Glow", node, typeof(Image));
            // Each node gets its own pair of Dots, placed under Map rather than under the node,
            // and handed to MapNodeHandler as NextDots.
            var dots = CampaignScene.UI("Dots", mapObject);
            CampaignScene.UI("Dot1", dots, typeof(Image));
            CampaignScene.UI("Dot2", dots, typeof(Image));
            node.AddComponent<MapNodeHandler>().NextDots = dots;
            map.MapNodes.Add(node);
        }

        var select = CampaignScene.UI("LevelSelect", canvas);
        var levels = CampaignScene.UI("Levels", select);
        // Eleven level buttons, numbered 1 to 11 through LevelButtonHandler.Level, each with star
        // images 1 to 3 and a Lock.
        for (int l = 1; l <= 11; l++)
        {
            var level = CampaignScene.UI("Level" + l, levels, typeof(Image), typeof(Button));
            foreach (string s in new[] { "1", "2", "3", "Lock" }) CampaignScene.UI(s, level, typeof(Image));
            level.AddComponent<LevelButtonHandler>().Level = l;
        }
        // The popup starts hidden; PopUpLevels is what shows it.
        select.SetActive(false);
        return select.AddComponent<LevelSelectHandler>();
    }

    /// <summary>Gives the level its stars, as the level results do.</summary>
    internal static void SetStars(int sector, int level, int stars)
    {
        SagaMapManager.SectorData data = SagaMapManager.Instance.Sectors[sector - 1];
        SagaMapManager.LevelData levelData = data.levels[level - 1];
        levelData.stars = stars;
        data.levels[level - 1] = levelData;
        SagaMapManager.Instance.Sectors[sector - 1] = data;
    }

    static string Sprite(GameObject node, string star)
    {
        return node.transform.Find("Stars/" + star).GetComponent<Image>().sprite.name;
    }

    [Fact]
    public void MapShowsSectorsByProgressAndALevelOfAnOpenSectorStarts()
    {
        CampaignScene.Start("MapScreen");
        CampaignScene.PlayerPrefab();

        // Sector 1 played through with two stars on average, sector 2 reached and bought level by level
        SagaMapManager saga = SagaMapManager.Instance;
        // Levels 1 to 10 get 3 stars and are completed through UpdateCampaignLevels; level 11
        // keeps 0 stars and is not completed, so sector 2 is opened by hand below. With 30 stars
        // over 11 levels, the node is expected to show two full stars.
        for (int l = 1; l <= 11; l++)
        {
            GameManager.Instance.CurrentSector = 1;
            GameManager.Instance.CurrentLevel = l;
            SetStars(1, l, l < 11 ? 3 : 0);
            if (l < 11) GameManager.Instance.UpdateCampaignLevels();
        }
        // Sector 2 is bought, unlocked and played up to level 2, and its level 1 is given 2 stars.
        SagaMapManager.SectorData sector2 = saga.Sectors[1];
        sector2.purchased = true;
        sector2.unlocked = true;
        sector2.lastLevel = 2;
        saga.Sectors[1] = sector2;
        saga.LastSector = 2;
        SetStars(2, 1, 2);
        // Sector 1 is marked as having had its dialog.
        SagaMapManager.SectorData sector1 = saga.Sectors[0];
        sector1.didDialog = true;
        saga.Sectors[0] = sector1;
        saga.SaveSectors();

        LevelSelectHandler select = BuildMap(out SagaMapHandler map);
        // The test waits up to 10 frames for the locked third node to hide its stars, then checks
        // that building the map logged no error.
        Frames.RunUntil(() => !map.MapNodes[2].transform.Find("Stars").gameObject.activeSelf, 10);
        CampaignScene.NoErrors();

        // Nodes by index: 0 is sector 1 (done), 1 is sector 2 (open), 2 is sector 3 (locked), and
        // 5 is sector 6.
        GameObject done = map.MapNodes[0], open = map.MapNodes[1], locked = map.MapNodes[2], demo = map.MapNodes[5];
        Assert.True(done.GetComponent<Button>().interactable);
        Assert.Equal(new[] { "icon_star_sml_full", "icon_star_sml_full", "icon_star_sml_empty" }, new[] { Sprite(done, "1"), Sprite(done, "2"), Sprite(done, "3") });
        Assert.True(open.GetComponent<Button>().interactable);
        // Only the open sector shows its Ring.
        Assert.True(open.transform.Find("Ring").gameObject.activeSelf);
        Assert.False(done.transform.Find("Ring").gameObject.activeSelf);
        Assert.False(locked.GetComponent<Button>().interactable);
        Assert.False(locked.transform.Find("Stars").gameObject.activeSelf);
        // The images of the last two nodes carry fixed tints, and the test pins their red channel.
        Assert.Equal(0.05f, demo.transform.Find("Image").GetComponent<Image>().color.r, 3);
        Assert.Equal(0.33f, map.MapNodes[4].transform.Find("Image").GetComponent<Image>().color.r, 3);

        Transform doneDots = done.GetComponent<MapNodeHandler>().NextDots.transform, openDots = open.GetComponent<MapNodeHandler>().NextDots.transform;
        // The dots after the done sector light in turn: Dot1 turns on within 90 frames while Dot2
        // is still off, and the dots after the open sector stay off.
        Frames.RunUntil(() => doneDots.Find("Dot1").GetComponent<Image>().sprite.name == "asset_tube_glow_on", 90);
        Assert.Equal("asset_tube_glow_off", doneDots.Find("Dot2").GetComponent<Image>().sprite.name);
        Assert.Equal("asset_tube_glow_off", openDots.Find("Dot1").GetComponent<Image>().sprite.name);

        select.PopUpLevels(2);
        Transform levels = select.transform.Find("Levels");
        // In sector 2's list, level 1 shows its 2 stars, level 2 is playable with no lock because
        // lastLevel is 2, and level 3 is locked.
        Assert.Equal("asset_star_full", levels.Find("Level1/2").GetComponent<Image>().sprite.name);
        Assert.Equal("asset_star_empty", levels.Find("Level1/3").GetComponent<Image>().sprite.name);
        Assert.True(levels.Find("Level2").GetComponent<Button>().interactable);
        Assert.False(levels.Find("Level2/Lock").gameObject.activeSelf);
        Assert.False(levels.Find("Level3").GetComponent<Button>().interactable);
        Assert.True(levels.Find("Level3/Lock").gameObject.activeSelf);

        // LoadLevel(2) loads scene S2L2 and makes sector 2, level 2 current.
        select.LoadLevel(2);
        Frames.RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "S2L2", 120);
        Assert.Equal(2, GameManager.Instance.CurrentSector);
        Assert.Equal(2, GameManager.Instance.CurrentLevel);
        CampaignScene.NoErrors();
    }

    [Fact]
    public void TheProgressDotsLightTheAliensInTurn()
    {
        CampaignScene.Start("MapScreen");
        GameObject dots = CampaignScene.UI("Progress", GameObject.Find("Canvas"));
        // Six images, one per alien, named in the order the test expects them to light: Ehdi first
        // and Raffa last.
        foreach (string alien in new[] { "Ehdi", "Matta", "Queen", "Lucy", "Ballsy", "Raffa" }) CampaignScene.UI(alien, dots, typeof(Image));
        dots.AddComponent<ProgressDotsHandler>();
        Image first = dots.transform.Find("Ehdi").GetComponent<Image>(), last = dots.transform.Find("Raffa").GetComponent<Image>();
        // Each image starts transparent. Ehdi reaches full alpha, then Raffa does, by which time
        // Ehdi is fading, and then Ehdi lights again, so the cycle repeats.
        Assert.Equal(0f, first.color.a);

        Frames.RunUntil(() => first.color.a == 1f, 60);
        Assert.Equal(0f, last.color.a);
        Frames.RunUntil(() => last.color.a == 1f, 60);
        Assert.True(first.color.a < 1f);
        Frames.RunUntil(() => first.color.a == 1f, 60);
        CampaignScene.NoErrors();
    }

    [Fact]
    public void AFirstVisitPlaysTheIntroThenOffersTheControlsAndStartsTheTutorial()
    {
        CampaignScene.Start("MapScreen");
        // The intro popup plays the one baked movie with an empty dialog list, and PopupControls
        // follows it.
        CampaignScene.Prefab("Movies/intro/intro_baked", typeof(GAF.Core.GAFBakedMovieClip));
        GameObject intro = CampaignScene.Prefab("UI/Popup/PopupMovie/0_Intro");
        CampaignScene.UI("Skip", CampaignScene.UI("Image", intro, typeof(Image)), typeof(Image), typeof(Button));
        CampaignScene.UI("Dim", intro, typeof(Image), typeof(Button));
        PopupMovieHandler movie = intro.AddComponent<PopupMovieHandler>();
        movie.MoviePaths = new[] { "Movies/intro/intro_baked" };
        movie.MovieDialog = new string[0];
        CampaignScene.PopupPrefab("UI/Popup/PopupControls");
        BuildMap(out SagaMapHandler map);

        // Within 200 frames the intro is gone and PopupControls is shown; one frame lets the
        // controls popup start before it is confirmed.
        Frames.RunUntil(() => GameObject.Find("PopupControls") != null, 200);
        Assert.Null(GameObject.Find("Canvas").GetComponentInChildren<PopupMovieHandler>());
        Engine.Step(1f / 60f);
        GameObject.Find("PopupControls").GetComponent<PopupConfirmHandler>().OnConfirm();
        // Confirming loads Tutorial with FirstTutorial set and the mode switched to ENDLESS.
        Frames.RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Tutorial", 120);
        Assert.True(GameManager.Instance.FirstTutorial);
        Assert.Equal(GameMode.ENDLESS, GameManager.Instance.Mode);
        CampaignScene.NoErrors();
    }
}
