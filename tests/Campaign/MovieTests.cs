// The story movies job: the gallery replays a movie already seen; the popup plays its movie list with
// each frame's sounds, shows a movie's dialog, and calls back when closed.
using System.Collections.Generic;
using GAF.Core;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MovieTests
{
    [Fact]
    public void TheGalleryReplaysASeenMovieWithItsFrameSoundsAndDialogThenCallsBack()
    {
        CampaignScene.Start("MainMenu");
        // The two clips are loaded by path so that the list of played sounds can be compared with
        // them.
        AudioClip start = Resources.Load<AudioClip>("Audio/movie/start"), hit = Resources.Load<AudioClip>("Audio/movie/hit");
        // A baked clip of 12 frames at 24 frames per second, half a second long, with a sound on
        // frame 1 and another on frame 6.
        GameObject clip = CampaignScene.Prefab("Movies/raffa/raffa_baked");
        GAFBakedMovieClip baked = clip.AddComponent<GAFBakedMovieClip>();
        baked.framesCount = 12;
        baked.frameRate = 24f;
        clip.AddComponent<PopupMovieSounds>().SoundList = new[] { new MovieSounds { Frame = 1, Sound = start }, new MovieSounds { Frame = 6, Sound = hit } };

        GameObject popup = CampaignScene.Prefab("UI/Popup/PopupMovie/1_Raffa");
        CampaignScene.UI("Skip", CampaignScene.UI("Image", popup, typeof(Image)), typeof(Image), typeof(Button));
        CampaignScene.UI("Dim", popup, typeof(Image), typeof(Button));
        PopupMovieHandler handler = popup.AddComponent<PopupMovieHandler>();
        // The same clip plays twice: the first entry has no dialog and the second has s1l1_dialog.
        handler.MoviePaths = new[] { "Movies/raffa/raffa_baked", "Movies/raffa/raffa_baked" };
        handler.MovieDialog = new[] { "", "s1l1_dialog" };

        GameObject gallery = CampaignScene.UI("Gallery", GameObject.Find("Canvas"));
        GameObject movies = CampaignScene.UI("Movies", gallery);
        // Nine gallery buttons, each with a Title and a Lock.
        for (int i = 1; i <= 9; i++)
        {
            GameObject button = CampaignScene.UI("Movie" + i, movies, typeof(Image), typeof(Button));
            CampaignScene.UI("Title", button, typeof(Text));
            CampaignScene.UI("Lock", button, typeof(Image));
        }
        GallerySelectHandler galleryHandler = gallery.AddComponent<GallerySelectHandler>();
        // One star on level 11 of sector 1 leaves movie 3 showing its title and movie 4 locked, so
        // ViewMovie(4) opens nothing and ViewMovie(3) opens the popup.
        MapTests.SetStars(1, 11, 1);
        Engine.Step(1f / 60f);

        galleryHandler.PopUp();
        Assert.True(gallery.transform.Find("Movies/Movie3/Title").gameObject.activeSelf);
        Assert.True(gallery.transform.Find("Movies/Movie4/Lock").gameObject.activeSelf);
        galleryHandler.ViewMovie(4);
        Assert.Null(GameObject.Find("Canvas").GetComponentInChildren<PopupMovieHandler>());
        galleryHandler.ViewMovie(3);
        PopupMovieHandler movie = GameObject.Find("Canvas").GetComponentInChildren<PopupMovieHandler>();
        bool closed = false;
        movie.SetCloseCallback(() => closed = true);

        // By the time the dialog appears, the camera's sources are expected to have played start,
        // hit, start: both sounds of the first run, then the start of the second.
        Frames.RunUntil(() => CampaignScene.Dialogs().Count == 1, 200);
        var played = new List<AudioClip>();
        foreach (AudioSource source in Camera.main.GetComponents<AudioSource>()) played.AddRange(source.oneShots);
        Assert.Equal(new[] { start, hit, start }, played);
        DialogBoxHandler dialog = CampaignScene.Dialogs()[0];
        Frames.RunUntil(() => dialog.transform.Find("Box/Text").GetComponent<Text>().text.StartsWith("Level 1-1. Rescue the aliens and\nreach the exit."), 10);
        Assert.Equal("alienguy_ex1", dialog.transform.Find("Box/Avatar").GetComponent<Image>().sprite.name);
        // The callback waits while the dialog is open; advancing the dialog lets the popup close,
        // call back and leave the canvas within 200 frames.
        Assert.False(closed);

        dialog.AdvanceText();
        Frames.RunUntil(() => closed, 200);
        Assert.Null(GameObject.Find("Canvas").GetComponentInChildren<PopupMovieHandler>());
        CampaignScene.NoErrors();
    }
}
