/*
 * Plays a sequence of prefabs loaded from MoviePaths inside a child "Image" that pops open by
 * scaling. It can also show a localized dialog before it closes. Start loads and instantiates
 * every movie hidden under Image, and after 0.33 s OpenPopup selects the Skip button and scales
 * Image up, with addMovie running when that scale finishes. Each movie end (onMovieEnd, or
 * onDialogEnd passing null) advances _currentIndex, destroys the previous movie and shows the
 * next. After the last one, the popup either closes or, with HoldLast, shows the MovieDialog entry
 * at that index. ClosePopup is guarded by _cancelled, so the shrink, destroy and close callback
 * happen once.
 */
using UnityEngine;
using System.Collections.Generic;
using GAF.Core;
using GAFInternal.Core;

public partial class PopupMovieHandler : MonoBehaviour {

    private GameObject _image;
    private GameObject _dim;
    /// <summary>
    /// Target scale for Image: 0.9 times the ratio of camera aspect to 1.77. For example, aspect
    /// 1.33 gives 1.33 / 1.77 ≈ 0.75, times 0.9 ≈ 0.68 on x and y, with z kept at 1.
    /// </summary>
    private Vector3 _screenScale;

    public bool HoldLast =true;
    public string[] MoviePaths = new string[] {"Movies/roughs_small/roughs_small_baked", "Movies/roughs_small/roughs_small_baked", "Movies/roughs_small/roughs_small_baked"};
    /// <summary>
    /// Entries are read at the index equal to the movie count once all movies finish. With three
    /// movies and three entries as here, index 3 is past the end, so onMovieEnd closes after 1 s
    /// instead of showing a dialog.
    /// </summary>
    public string[] MovieDialog = new string[] { "", "This is your secret mission: Rescue your fellow aliens And fight your way out!", "" };

    private List<UnityEngine.Object> _moviePrefabs;
    private List<GameObject> _movieObjects;
    private int _currentIndex;
    /// <summary>
    /// Set by the first ClosePopup; makes later close calls return at once and stops onMovieEnd
    /// from scheduling another close or dialog.
    /// </summary>
    private bool _cancelled = false;

    /// <summary>
    /// Invoked after the closing shrink finishes and the popup object has been destroyed.
    /// </summary>
    private System.Action _closeCallback = null;

    // Use this for initialization
    void Awake()
    {
        // Find returns null for a missing child, so a popup without Image or Dim throws here.
        _image = gameObject.transform.Find("Image").gameObject;
        _dim = gameObject.transform.Find("Dim").gameObject;
        //Set screen scale for aspect ratio
        float ratio = (Camera.main.aspect / 1.77f);
        _screenScale = new Vector3(0.9f * ratio, 0.9f * ratio, 1f);
    }

    void Start() {

        // Image starts at zero scale so OpenPopup can grow it into view.
        GOMacros.SetScale(_image, 0f, 0f, 0f);
        

        _moviePrefabs = new List<UnityEngine.Object>();
        _movieObjects = new List<GameObject>();
        foreach (string path in MoviePaths) {

            UnityEngine.Object prefab = AssetManager.Instance.Load(path);
            _moviePrefabs.Add(prefab);
            // Instantiated in path order, so _movieObjects[i] belongs to MoviePaths[i]; a path
            // listed twice gives two separate instances.
            GameObject movie = (GameObject)Instantiate(prefab);
            _movieObjects.Add(movie);


            // worldPositionStays false keeps the prefab's local transform relative to Image; each
            // movie stays inactive until it is shown.
            movie.transform.SetParent(_image.transform, false);
            movie.SetActive(false);

        }
        _currentIndex = 0;


        LeanTween.delayedCall(0.33f, OpenPopup);

    }

    // Update is called once per frame
    void Update() {

    }

    public void OpenPopup() {

		// Clear current selection
		UnityEngine.UI.Navigation navigation = new UnityEngine.UI.Navigation();
		// A new explicit Navigation has no neighbour targets, so the Skip button has nowhere to
		// move selection to.
		navigation.mode = UnityEngine.UI.Navigation.Mode.Explicit;
		_image.transform.Find("Skip").GetComponent<UnityEngine.UI.Button> ().navigation = navigation;
		// Set position of skip 
		UISelectorProp prop = _image.transform.Find("Skip").gameObject.AddComponent<UISelectorProp> ();
		prop.Position = new Vector3 (0, -350, 0);
		UISelector.Instance.SelectOnPopup (gameObject, _image.transform.Find("Skip").gameObject);

		// Movie playback starts only after the 0.15 s grow tween completes.
		LeanTween.scale(_image, _screenScale, 0.15f).setOnComplete(addMovie);

        // Analytics are logged only for the object named "0_Intro"; ClosePopup logs the matching
        // end event.
        if(gameObject.name=="0_Intro"){
            AnalyticsManager.Instance.LogFTUEGeneric("Start Ehdi Animation");
        }
    }
   
    void onDialogEnd() {

        // A dismissed dialog counts as one more movie ending, which pushes the index past the
        // dialog entry.
        onMovieEnd(null);
    }

    /// <summary>
    /// With three movies, ends at index 0 and 1 destroy the previous movie and show the next. The
    /// third end makes _currentIndex 3, equal to Count, so the else branch chooses between closing
    /// after 0.16 s, a dialog, or closing after 1 s. A dialog's end returns here with index 4,
    /// which is checked against MovieDialog again.
    /// </summary>
    void onMovieEnd(GAFBaseClip clip) {
        _currentIndex++;
        if (_currentIndex < _movieObjects.Count) {
            // Only the previous movie is destroyed here; the last one stays under Image until the
            // popup itself is destroyed.
            Destroy(_movieObjects[_currentIndex-1]);
            addMovie();
        } else {
            // Once the popup is closing, movies that end during the shrink tween do nothing.
            if (!_cancelled) {
                if (!HoldLast) {
                    LeanTween.delayedCall(0.16f, ClosePopup);
                } else {
                    if (_currentIndex < MovieDialog.Length && MovieDialog[_currentIndex].Length>0) {
                        makeDialog();
                    } else {
                        LeanTween.delayedCall(1f, ClosePopup);
                    }
                }
            }
        }
    }

    void makeDialog() {


        // The dialog canvas is created once and later found by its name, so every dialog attaches
        // to the same canvas.
        if (GameObject.Find("CanvasDialog") == null) {
            GameObject dialogCanvas = (GameObject)Instantiate(AssetManager.Instance.Load("UI/Dialog/CanvasDialog"));
            dialogCanvas.name = "CanvasDialog";
            dialogCanvas.GetComponent<Canvas>().worldCamera = Camera.main;
        }

        string text = LocalizableText.getLocalTextAt(MovieDialog[_currentIndex]);

        DialogBoxHandler dialog = DialogManager.Instance.CreateDialog(GameObject.Find("CanvasDialog"), "UI/Dialog/alienguy_ex1", text);
        dialog.AddCallback(onDialogEnd);

        // The dialog's own dim overlay is made fully transparent and its root stops taking clicks.
        // That leaves the Box child, with an interactable Button and a new GenericButton, as the
        // only part that responds.
        GOMacros.SetColor(dialog.gameObject.transform.Find("Dim").gameObject, 0, 0, 0, 0);
        dialog.gameObject.GetComponent<GenericButton>().enabled = false;
        dialog.gameObject.GetComponent<UnityEngine.UI.Button>().interactable = false;
        dialog.gameObject.GetComponent<UnityEngine.UI.Image>().raycastTarget = false;

        dialog.gameObject.transform.Find("Box").gameObject.GetComponent<UnityEngine.UI.Button>().interactable = true;
        dialog.gameObject.transform.Find("Box").gameObject.AddComponent<GenericButton>();
    }

    /// <summary>
    /// Shrinks Image over 0.15 s, then destroys the whole popup and calls the close callback; the
    /// analytics log runs at once, not after the tween.
    /// </summary>
    public void ClosePopup() {
        if (_cancelled) return;
        _cancelled = true;
        LeanTween.scale(_image, new Vector3(0f, 0f, 0f), 0.15f).setOnComplete(()=>{
            Destroy(gameObject);
            if(_closeCallback != null) {
                _closeCallback();
            }
        });
        if (gameObject.name == "0_Intro") {
            AnalyticsManager.Instance.LogFTUEGeneric("End Ehdi Animation");
        }
    }




    public void OnCancel() {

        ClosePopup();

    }

    /// <summary>
    /// When false, the Dim background's Button is disabled, so clicks on it do nothing.
    /// </summary>
    public void SetCancelOut(bool enabled) {

        _dim.GetComponent<UnityEngine.UI.Button>().enabled = enabled;

    }

    /// <summary>
    /// Replaces any earlier callback; only one is kept.
    /// </summary>
    public void SetCloseCallback(System.Action callback) {
        _closeCallback = callback;
    }

}
