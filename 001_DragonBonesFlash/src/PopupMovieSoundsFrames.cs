using UnityEngine;
using System.Collections.Generic;
using GAF.Core;
using GAFInternal.Core;

// DESC: Fills the sounds per frame from SoundList and plays them as the movie's clip reaches each frame;
// hooked on waking, before the popup first plays the clip
public partial class PopupMovieSounds : MonoBehaviour {

    void Awake() {
        _soundsPerFrame = new Dictionary<int, List<AudioClip>>();
        foreach (MovieSounds s in SoundList) {
            if (!_soundsPerFrame.ContainsKey((int)s.Frame))
                _soundsPerFrame[(int)s.Frame] = new List<AudioClip>();
            _soundsPerFrame[(int)s.Frame].Add(s.Sound);
        }

        _clip = GetComponentInChildren<GAFMovieClip>(true);
        _bakedClip = GetComponentInChildren<GAFBakedMovieClip>(true);
        GAFBaseClip clip = _clip != null ? (GAFBaseClip)_clip : _bakedClip;
        if (clip == null) return;
        foreach (int frame in _soundsPerFrame.Keys)
            clip.addTrigger(playSound, (uint)frame);
    }
}
