using UnityEngine;
using GAF.Core;
using GAFInternal.Core;

// DESC: Shows the current movie of the popup and plays it from its first frame; its end moves on to the next,
// or, where the movie has a dialog, the dialog's end does
public partial class PopupMovieHandler : MonoBehaviour {

    void addMovie() {
        if (_cancelled || _currentIndex >= _movieObjects.Count) return;
        GameObject movie = _movieObjects[_currentIndex];
        movie.SetActive(true);
        GAFBaseClip clip = movie.GetComponentInChildren<GAFBaseClip>(true);
        bool hasDialog = _currentIndex < MovieDialog.Length && MovieDialog[_currentIndex].Length > 0;
        if (clip != null) {
            if (!hasDialog) clip.on_finish_sequence += onMovieEnd;
            clip.gotoAndPlay(1);
        }
        if (hasDialog) {
            makeDialog();
        } else if (clip == null) {
            onMovieEnd(null);
        }
    }
}
