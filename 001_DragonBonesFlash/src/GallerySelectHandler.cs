/*
 * Drives a gallery popup of nine movie buttons. PopUp shows each button's title or lock according
 * to isUnlocked, and ViewMovie plays the chosen entry. Button 1 plays a full-screen handheld
 * movie; the other buttons instantiate a loaded movie prefab under the Canvas. Button number i
 * maps to _movieNames[i-1], so the list order must match the Movie1 to Movie9 children.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Rewired;

public class GallerySelectHandler : MonoBehaviour
{
	private List<string> _movieNames = new List<string> ();

	void Start()
	{
		// Start rebuilds the list, replacing the one from the field initializer; its nine entries
		// give indices 0 to 8 for buttons 1 to 9.
		_movieNames = new List<string> ();
		_movieNames.Add ("splash_intro.mp4");
		_movieNames.Add ("UI/Popup/PopupMovie/0_Intro");
		_movieNames.Add ("UI/Popup/PopupMovie/1_Raffa");
		_movieNames.Add ("UI/Popup/PopupMovie/2_Queen");
		_movieNames.Add ("UI/Popup/PopupMovie/3_Lucy");
		_movieNames.Add ("UI/Popup/PopupMovie/4_Matta");
		_movieNames.Add ("UI/Popup/PopupMovie/5_Ballsy");
		_movieNames.Add ("UI/Popup/PopupMovie/6_End");
		_movieNames.Add ("UI/Popup/PopupMovie/7_EndCreds");
	}

	void Update()
	{
	}

	public void PopUp()
	{
		UISelector.Instance.SelectOnPopup (gameObject, gameObject.transform.Find ("Movies/Movie1").gameObject);

		gameObject.SetActive (true);

		// Buttons are looked up by name, so children Movies/Movie1 through Movie9 must exist, each
		// with Title and Lock children.
		for (int i = 1; i <= 9; i++) {
			GameObject movieBut = gameObject.transform.Find ("Movies/Movie" + i).gameObject;
			GameObject movieTitle = movieBut.transform.Find ("Title").gameObject;
			GameObject movieLock = movieBut.transform.Find ("Lock").gameObject;

			if (isUnlocked (i)) {
				movieTitle.SetActive (true);
				movieLock.SetActive (false);
			} else {
				movieTitle.SetActive (false);
				movieLock.SetActive (true);
			}
		}
	}

	public void PopDown()
	{
		UISelector.Instance.ReselectOnClose (gameObject);

		gameObject.SetActive (false);
	}

	public void ViewMovie(int i)
	{
		// Button 1 never reads the list; for example ViewMovie(3) loads _movieNames[2], the
		// 1_Raffa prefab, but only if isUnlocked(3) holds.
		if (i == 1) {
			StartCoroutine (playMP4 ());
		} else if (isUnlocked (i)) {
			GameObject movie = (GameObject)Instantiate (AssetManager.Instance.Load(_movieNames[i-1]));
			movie.transform.SetParent (GameObject.Find ("Canvas").transform);
			movie.SetScale (1f, 1f, 1f);
		}
	}

	IEnumerator playMP4()
	{
		Handheld.PlayFullScreenMovie("splash_intro.mp4", Color.black, 
			FullScreenMovieControlMode.CancelOnInput,
			FullScreenMovieScalingMode.AspectFill);
		// The coroutine waits four end-of-frame steps after the movie call returns before it ends.
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
	}

	bool isUnlocked(int i)
	{
		// Buttons 1 and 2 are always open. Buttons 3 to 7 need a star count above zero on
		// levels[10] of sectors 0 to 4, buttons 8 and 9 reuse the sector 4 check, and any other
		// number is locked.
		switch (i)
		{
		case 1:
			return true;
		case 2:
			return true;
		case 3:
			return (SagaMapManager.Instance.Sectors[0].levels[10].stars>0);
		case 4:
			return (SagaMapManager.Instance.Sectors[1].levels[10].stars>0);
		case 5:
			return (SagaMapManager.Instance.Sectors[2].levels[10].stars>0);
		case 6:
			return (SagaMapManager.Instance.Sectors[3].levels[10].stars>0);
		case 7:
			return (SagaMapManager.Instance.Sectors[4].levels[10].stars>0);
		case 8:
			return (SagaMapManager.Instance.Sectors[4].levels[10].stars>0);
		case 9:
			return (SagaMapManager.Instance.Sectors[4].levels[10].stars>0);
		default:
			return false;
		}
	}
}
