/*
 * Sound toggle in settings: flips sound through AudioManager, then reads the saved audio setting
 * back to pick the on or off icon.
 */
using UnityEngine;

public class SettingsAudio : MonoBehaviour {

	// Use this for initialization
	UnityEngine.UI.Image _audioImage;
	
	void Start () {
		_audioImage = gameObject.transform.Find ("Image").GetComponent<UnityEngine.UI.Image> ();
		updateAudioIcon ();
	}

    public void DoToggleSound() {
        AudioManager.Instance.ToggleSound();
        updateAudioIcon();
    }

    private void updateAudioIcon() {
        if (SaveManager.Instance.GetAudioOn()) {
            _audioImage.sprite = AssetManager.Instance.LoadSprite("UI/Version6/img_audio_on");
        } else {
            _audioImage.sprite = AssetManager.Instance.LoadSprite("UI/Version6/img_audio_off");
        }
    }
}
