/*
 * Button handler that stops recording and starts a replay preview; the object hides itself in
 * Awake and again on any frame it is active.
 */
using UnityEngine;

public class ReplayPreview : MonoBehaviour {

	public void DoPreview() {
        ReplayManager.Instance.StopRecording();
		ReplayManager.Instance.Preview ();
	}

    void Awake() {
        gameObject.SetActive (false);
    }

    void Update() {

        gameObject.SetActive (false);
    }

}
