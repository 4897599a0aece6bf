/*
 * Rating prompt that shows only when the saved play count and pending state allow it. State 0
 * needs at least 15 plays, state 1 at least 7, and web demo mode never shows it. Rate and Never
 * set the state to 2, which blocks later prompts. Later sets 1 and resets the play count, so the
 * 7-play threshold applies next time.
 */
using UnityEngine;

public class PopupRateHandler : MonoBehaviour {

    private GameObject _image;
    private GameObject _title;
    private GameObject _message;
    private GameObject _dim;

    void Awake() {
        _image = gameObject.transform.Find("Image").gameObject;
        _dim = gameObject.transform.Find("Dim").gameObject;

        _title = _image.transform.Find("Title").gameObject;
        _message = _image.transform.Find("Text").gameObject;

       // With 10 plays, pending 1 shows the prompt and pending 0 does not.
       bool rateFirst = SaveManager.Instance.GetRatingPlays() >= 15 && SaveManager.Instance.GetRatingPending() == 0;
        bool rateDelayed = SaveManager.Instance.GetRatingPlays() >= 7 && SaveManager.Instance.GetRatingPending() == 1;

        if ((!rateFirst && !rateDelayed) || SaveManager.WebDemoMode) {
            // Deactivated in Awake, so Start does not run and the popup does not open.
            gameObject.SetActive(false);
        }

    }

    // Use this for initialization
    void Start() {

        OpenPopup();

		UISelector.Instance.SelectOnPopup(gameObject,gameObject.transform.Find("Image/Rate")?.gameObject);
    }

    // Update is called once per frame
    void Update() {

    }

    public void OpenPopup() {

        GOMacros.SetScale(_image, 0f, 0f, 0f);

        LeanTween.scale(_image, new Vector3(1f, 1f, 1f), 0.15f);
    }

    public void ClosePopup() {
        // Destroyed after the shrink, while selection is handed back immediately.
        LeanTween.scale(_image, new Vector3(0f, 0f, 0f), 0.15f).setOnComplete(()=>{
			Destroy(gameObject);
		});

		UISelector.Instance.ReselectOnClose (gameObject);
    }

    public void OnRate(){
        // The store opens and state 2 is saved only after the 0.15 s shrink completes.
        LeanTween.scale(_image, new Vector3(0f, 0f, 0f), 0.15f).setOnComplete(()=>{
            openNativeStore();
            SaveManager.Instance.SetRatingPending(2);
            Destroy(gameObject);
        });

		UISelector.Instance.ReselectOnClose (gameObject);
    }

    public void OnLater() {
        // Resetting plays to 0 restarts the count toward the 7-play threshold.
        SaveManager.Instance.SetRatingPending(1);
        SaveManager.Instance.SetRatingPlays(0);
        ClosePopup();
    }

    public void OnNever() {
        SaveManager.Instance.SetRatingPending(2);
        ClosePopup();
    }

    private void openNativeStore() {
        Application.OpenURL ("http://play.google.com/store/apps/details?id=com.vallalor.agentaliens");
    }

}
