// The dialogs job: a sector's dialog on its first visit and a level's dialog, queued, each with its
// speaker's portrait; the tutorial's animation walks and jumps Ehdi with the pad.
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class DialogTests
{
    /// <summary>
    /// Reads the text shown in a dialog's Box/Text, following the layout of CampaignScene's dialog
    /// prefab.
    /// </summary>
    static string Text(DialogBoxHandler dialog)
    {
        return dialog.transform.Find("Box/Text").GetComponent<Text>().text;
    }

    [Fact]
    public void ASectorsFirstVisitAndALevelShowTheirDialogsOneAfterTheOther()
    {
        CampaignScene.Start("MapScreen");
        GameManager.Instance.FirstTutorial = true;
        LevelSelectHandler select = MapTests.BuildMap(out SagaMapHandler map);
        Engine.Step(1f / 60f);

        // On sector 1's first visit its dialog is queued, then level 1-2's; both sit under
        // CanvasDialog in that order, and the second stays inactive until its turn.
        select.PopUpLevels(1);
        GameEventManager.Instance.AddCampaignDialog(1, 2);
        Frames.RunUntil(() => CampaignScene.Dialogs().Count == 2, 10);
        DialogBoxHandler sector = CampaignScene.Dialogs()[0], level = CampaignScene.Dialogs()[1];
        Assert.StartsWith("Sector 1. Rescue the aliens and\nfight your way out!", Text(sector));
        Assert.Equal("alienguy_ex1", sector.transform.Find("Box/Avatar").GetComponent<Image>().sprite.name);
        Assert.False(level.gameObject.activeSelf);
        Assert.True(SagaMapManager.Instance.Sectors[0].didDialog);

        // Reopening sector 1 adds no third dialog, since its didDialog is now set.
        select.PopDown();
        select.PopUpLevels(1);
        Assert.Equal(2, CampaignScene.Dialogs().Count);

        // Advancing the sector's dialog hands the turn to the level's dialog, which has the same
        // portrait; the test then waits up to 420 frames for both to be gone without further
        // input.
        sector.AdvanceText();
        Frames.RunUntil(() => level.gameObject.activeSelf && Text(level).StartsWith("Level 1-2. Rescue the aliens and\nreach the exit."), 30);
        Assert.Equal("alienguy_ex1", level.transform.Find("Box/Avatar").GetComponent<Image>().sprite.name);
        Frames.RunUntil(() => CampaignScene.Dialogs().Count == 0, 420);
        CampaignScene.NoErrors();
    }

    [Fact]
    public void TheTutorialAnimationWalksEhdiBothWaysAndJumpsWithThePad()
    {
        CampaignScene.Start("Tutorial");
        GameObject tutorial = CampaignScene.UI("Tutorial", GameObject.Find("Canvas"));
        GameObject ehdi = CampaignScene.UI("Ehdi", tutorial);
        GameObject sprite = CampaignScene.UI("PlayerSprite", CampaignScene.UI("HeadRotation", ehdi), typeof(SpriteRenderer), typeof(Animator));
        sprite.AddComponent<DragonBonesSprite>().enabled = false;
        ehdi.AddComponent<AnimatorAliens>();
        GameObject jump = CampaignScene.UI("Jump", tutorial, typeof(Image));
        CampaignScene.UI("Con", CampaignScene.UI("Joy", tutorial));
        GameObject pad = CampaignScene.UI("Pad", tutorial);
        GameObject left = CampaignScene.UI("Left", pad), right = CampaignScene.UI("Right", pad);
        // The animation component is added after every child it looks up exists.
        tutorial.AddComponent<EhdiTutorialAnimation>();
        Transform position = ehdi.transform;

        // First Ehdi walks right to x 150: the joystick is hidden, the sprite is unflipped, and
        // the pad's Right is scaled to 1.5 while Left stays at 1.
        Frames.RunUntil(() => Mathf.Abs(position.localPosition.x - 150f) < 0.01f, 120);
        Assert.False(tutorial.transform.Find("Joy").gameObject.activeSelf);
        Assert.False(sprite.GetComponent<SpriteRenderer>().flipX);
        Assert.Equal(1.5f, right.transform.localScale.x, 3);
        Assert.Equal(1f, left.transform.localScale.x, 3);

        // Then Ehdi walks back to x -150 with the sprite flipped and Left scaled to 1.5.
        Frames.RunUntil(() => Mathf.Abs(position.localPosition.x + 150f) < 0.01f, 120);
        Assert.True(sprite.GetComponent<SpriteRenderer>().flipX);
        Assert.Equal(1.5f, left.transform.localScale.x, 3);

        // Last comes a jump from x 0 to above y 79.99, with the Jump button grown past scale 1.
        Frames.RunUntil(() => position.localPosition.y > 79.99f, 180);
        Assert.Equal(0f, position.localPosition.x, 3);
        Assert.True(jump.transform.localScale.x > 1f);
        CampaignScene.NoErrors();
    }
}
