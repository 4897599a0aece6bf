/*
 * Adds two AudioSources to its own object in Awake: a looping one for music and one for effects.
 * The sound setting in SaveManager mutes both sources and also stops new effects from starting.
 */
using UnityEngine;

// DESC: Plays the background music and the sound effects on the Main Camera, muted while the sound
// setting (kept in SaveManager) is off
public class AudioManager : MonoBehaviour
{
	public static AudioManager Instance;

	private AudioSource _background;
	private AudioSource _effects;

	void Awake()
	{
		Instance = this;
		_background = gameObject.AddComponent<AudioSource>();
		_background.loop = true;
		_effects = gameObject.AddComponent<AudioSource>();
		refreshMute();
	}

	void OnDestroy()
	{
		if (Instance == this) Instance = null;
	}

	private void refreshMute()
	{
		bool mute = !SaveManager.Instance.GetAudioOn();
		_background.mute = mute;
		_effects.mute = mute;
	}

	public void PlayOneShot(AudioClip clip, float volume)
	{
		if (clip == null || !SaveManager.Instance.GetAudioOn()) return;
		_effects.PlayOneShot(clip, volume);
	}

	public void PlayBackground(AudioClip clip, float volume)
	{
		// If the same clip is already playing, the call returns early, so the track is not
		// restarted and the new volume is not applied.
		if (_background.clip == clip && _background.isPlaying) return;
		_background.clip = clip;
		_background.volume = volume;
		refreshMute();
		_background.Play();
	}

	public void PauseBackground(bool pause)
	{
		if (pause)
			_background.Pause();
		else
			_background.UnPause();
	}

	public void ToggleSound()
	{
		SaveManager.Instance.SetAudioOn(!SaveManager.Instance.GetAudioOn());
		// Muting instead of stopping lets the music keep its position while the sound is off.
		refreshMute();
	}
}
