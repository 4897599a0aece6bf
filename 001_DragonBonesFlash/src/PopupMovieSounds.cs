/*
 * Plays, through AudioManager at volume 1, every sound listed for a movie clip's current frame.
 */
using UnityEngine;
using System.Collections.Generic;
using GAF.Core;
using GAFInternal.Core;

public partial class PopupMovieSounds : MonoBehaviour { 

    public MovieSounds[] SoundList;

    private GAFMovieClip _clip;
    private GAFBakedMovieClip _bakedClip;

    /// <summary>
    /// Keyed by frame number; playSound reads the entry directly, so a frame with no key throws
    /// KeyNotFoundException.
    /// </summary>
    private Dictionary<int, List<AudioClip>> _soundsPerFrame;

    private void playSound(GAFBaseClip clip) {

        List<AudioClip> sounds = _soundsPerFrame[(int)clip.currentFrameNumber];

        foreach(AudioClip sound in sounds) {
            AudioManager.Instance.PlayOneShot(sound, 1f);
        }

    }

}
