using UnityEngine;

public class UIPlayBGM : MonoBehaviour
{
    public AudioClip Clip;

	// Use this for initialization
	void Start () {
        if (GameObject.Find("Main Camera").GetComponent<AudioManager>() == null)
        {
            GameObject.Find("Main Camera").AddComponent<AudioManager>();
        }

        AudioManager.Instance.PlayBackground(Clip, 0.33f);
    }
	
	// Update is called once per frame
	void Update () {
	
	}
}
