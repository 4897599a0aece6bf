/*
 * Drives on-screen touch controls for the first living player character that is not a clone. The
 * Left and Right areas call DoLeft and DoRight, which pass direction flags to that character's
 * PlayerControl.ButtonsToKeys. Each call also moves a PointerEnter entry onto the opposite area,
 * so sliding a finger across switches direction. Init and the pad-toggle popup choose between the
 * button layout ("Controls") and the joystick ("Joy") from the saved gamepad setting, update the
 * pause-menu help image and scale the buttons. Update keeps the cached character current and
 * clears its TouchInput flag whenever it is set.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Rewired;

public class VirtualPadHandler : MonoBehaviour {
	/// <summary>
	/// The character being controlled; findAlien picks a new one when this is null, dead or a
	/// clone.
	/// </summary>
	private GameObject FirstAlien = null;
	private GameObject _controls;
	private GameObject _joy;
	private Image _controlImage;

	Rewired.Player _rePlayer;

	void Awake() {
		_rePlayer = ReInput.players.GetPlayer(0);
	}

    void Start() {
		// pad start off
		FirstAlien = null;

		// Only the images' colors change, to fully transparent; the objects stay active.
		if (ReInput.controllers.joystickCount > 0) {
			// hide the touch images when a joystick is connected
			gameObject.transform.Find ("Left/Image").GetComponent<Image>().color = new Color (0, 0, 0, 0);
			gameObject.transform.Find ("Right/Image").GetComponent<Image>().color = new Color (0, 0, 0, 0);
		}
    }

	public void Init() {
		// Walks a fixed hierarchy path, and a missing object anywhere on it throws. Init must run
		// before padToggled, which reuses _controlImage without looking it up again.
		_controlImage = GameObject.Find("CanvasTransition").transform.Find("Popup").Find("PausePopup").Find("Image").Find ("Controls").Find("Image").gameObject.GetComponent<Image>();
		_controls = GameObject.Find ("CanvasGamepad").transform.Find ("Controls").gameObject;
		_joy = GameObject.Find ("CanvasGamepad").transform.Find ("Joy").gameObject;

		// A saved gamepad flag of true shows the button layout and hides the joystick; false does
		// the opposite.
		_controls.SetActive(SaveManager.Instance.GetGamepad());
		_joy.SetActive(!SaveManager.Instance.GetGamepad());

		if (_controls.activeSelf) {
			_controlImage.sprite = AssetManager.Instance.LoadSprite ("UI/Version6/img_on_screen");
		} else {
			_controlImage.sprite = AssetManager.Instance.LoadSprite ("UI/Version6/img_touch_screen");
		}

		resetScale();

		// On non-mobile builds outside the editor, the buttons are hidden by zero scale while
		// staying active.
		if (!Application.isMobilePlatform && !Application.isEditor) {
			_controls.transform.localScale = Vector3.zero;
		}
	}

	private void resetScale() {
		// Linear mapping: a saved size of 0 gives scale 0.25, 1 gives 0.40, and 5 gives 1.0; Z
		// stays 1.
		float scale = 0.25f + SaveManager.Instance.GetGamepadSize() * 0.15f;
		GOMacros.SetScale (_controls, scale, scale, 1);
	}

    void Update() {
		// find 1st alien
		if (FirstAlien) {
			// TouchInput is reset to false on the frame after anything sets it, as long as this
			// character stays cached.
			if (FirstAlien.GetComponent<PlayerControl>().TouchInput) {
				FirstAlien.GetComponent<PlayerControl>().TouchInput = false;
			}
		} else {
			findAlien();
		}

		// The entries are created once, on the first Update. DoLeft, DoRight and StopMove add and
		// remove these same instances by reference, so they must not be recreated.
		if (_leftSwipe == null && _rightSwipe == null) {
			_leftSwipe = new EventTrigger.Entry();
			_leftSwipe.eventID = EventTriggerType.PointerEnter;
			// Firing on PointerEnter means a pointer sliding into an area triggers the move
			// without a new press.
			_leftSwipe.callback.AddListener((eventData) => { this.DoLeft(); });

			_rightSwipe = new EventTrigger.Entry();
			_rightSwipe.eventID = EventTriggerType.PointerEnter;
			_rightSwipe.callback.AddListener((eventData) => { this.DoRight(); });
		}
	}

	private void findAlien() {
		// only search when the first alien is missing, dead or a clone
		if (FirstAlien == null || FirstAlien.GetComponent<Entity>().IsDead() || FirstAlien.GetComponent<CharControl>().CloneNumber != -1) {
			GameObject[] aliens = GameObject.FindGameObjectsWithTag("Player");
			// find the living one that has a CharControl and is not a clone
			foreach (GameObject alien in aliens) {
				// The first qualifying object in the returned array is kept. If none qualifies,
				// FirstAlien keeps its previous value, which may be null or dead.
				if (alien.GetComponent<CharControl>() != null && !alien.GetComponent<Entity> ().IsDead() && alien.GetComponent<CharControl>().CloneNumber == -1) {
					FirstAlien = alien;
					break;
				}
			}
		}
	}

	public void TogglePad() {
		// Opens the controls popup with padToggled as its first callback and puts the three
		// canvases in camera space on the main camera; padToggled sets them back to overlay.
		GameObject canvasPopups = (GameObject)Instantiate (	AssetManager.Instance.Load ("UI/Popup/PopupControls"),	Vector3.zero, new Quaternion()); 
		canvasPopups.transform.SetParent (GameObject.Find("CanvasTransition").transform, false);
		canvasPopups.GetComponent<PopupConfirmHandler> ().SetCallBacks (padToggled, null);

		// update Canvas, sorting
		GameObject canvasTransition = GameObject.Find ("CanvasTransition");
		canvasTransition.GetComponent<Canvas> ().renderMode = RenderMode.ScreenSpaceCamera;
		canvasTransition.GetComponent<Canvas> ().worldCamera = Camera.main;

		GameObject canvasUI = GameObject.Find ("CanvasUI");	
		canvasUI.GetComponent<Canvas> ().renderMode = RenderMode.ScreenSpaceCamera;
		canvasUI.GetComponent<Canvas> ().worldCamera = Camera.main;

		GameObject canvasGamepad = GameObject.Find ("CanvasGamepad");
		canvasGamepad.GetComponent<Canvas> ().renderMode = RenderMode.ScreenSpaceCamera;
		canvasGamepad.GetComponent<Canvas> ().worldCamera = Camera.main;
	}

	/// <summary>
	/// Restores overlay rendering, finds the character and both control objects again, and
	/// reapplies the saved gamepad choice, including the character's TouchInput flag. It then
	/// updates the help image, releases input and rescales the buttons.
	/// </summary>
	private void padToggled() {
		// update Canvas, sorting
		GameObject canvasTransition = GameObject.Find ("CanvasTransition");
		canvasTransition.GetComponent<Canvas> ().renderMode = RenderMode.ScreenSpaceOverlay;

		GameObject canvasUI = GameObject.Find ("CanvasUI");	
		canvasUI.GetComponent<Canvas> ().renderMode = RenderMode.ScreenSpaceOverlay;

		GameObject canvasGamepad = GameObject.Find ("CanvasGamepad");
		canvasGamepad.GetComponent<Canvas> ().renderMode = RenderMode.ScreenSpaceOverlay;

		findAlien ();

		_controls = GameObject.Find ("CanvasGamepad").transform.Find ("Controls").gameObject;
		_joy = GameObject.Find ("CanvasGamepad").transform.Find ("Joy").gameObject;

		if (SaveManager.Instance.GetGamepad()) {
			_controls.SetActive(true);
			_joy.SetActive(false);

			// A living character must exist by now; with none, FirstAlien is null or dead and
			// these calls fail or act on a dead character.
			FirstAlien.GetComponent<PlayerControl>().TouchInput = false;
		} else {
			_controls.SetActive(false);
			_joy.SetActive(true);

			FirstAlien.GetComponent<PlayerControl>().TouchInput = true;
		}

		if (_controls.activeSelf) {
			_controlImage.sprite = AssetManager.Instance.LoadSprite ("UI/Version6/img_on_screen");
		} else {
			_controlImage.sprite = AssetManager.Instance.LoadSprite ("UI/Version6/img_touch_screen");
		}

		FirstAlien.GetComponent<PlayerControl> ().ReleaseInput ();
		resetScale();
	}

	/// <summary>
	/// Sends no direction and removes both entries, so sliding into either area does nothing until
	/// DoLeft or DoRight adds one back.
	/// </summary>
	public void StopMove() {
		findAlien();
		FirstAlien.GetComponent<PlayerControl>().ButtonsToKeys(false, false);
		gameObject.transform.Find ("Left").gameObject.GetComponent<EventTrigger>().triggers.Remove (_leftSwipe);
		gameObject.transform.Find ("Right").gameObject.GetComponent<EventTrigger>().triggers.Remove (_rightSwipe);
	}

	/// <summary>
	/// DoLeft passes (true, false) and DoRight (false, true), so the first flag is left and the
	/// second is right.
	/// </summary>
	public void DoLeft()
	{
		findAlien();
		FirstAlien.GetComponent<PlayerControl>().ButtonsToKeys(true, false);
		gameObject.transform.Find ("Left").gameObject.GetComponent<EventTrigger>().triggers.Remove (_leftSwipe);
		// After moving left, only entering the Right area fires a move, which is DoRight.
		gameObject.transform.Find ("Right").gameObject.GetComponent<EventTrigger>().triggers.Add (_rightSwipe);
	}

	public void DoRight()
	{
		findAlien();
		FirstAlien.GetComponent<PlayerControl>().ButtonsToKeys(false, true);
		// After moving right, only entering the Left area fires a move, which is DoLeft.
		gameObject.transform.Find ("Left").gameObject.GetComponent<EventTrigger>().triggers.Add (_leftSwipe);
		gameObject.transform.Find ("Right").gameObject.GetComponent<EventTrigger>().triggers.Remove (_rightSwipe);
	}

	public void DoJump()
	{
		findAlien();
	}

	public void DoSwitchUp()
	{
		findAlien();
		findAlien();
	}

	public void DoSwitchDown()
	{
		findAlien();
		findAlien();
	}

	/// <summary>
	/// Created in Update and moved between the Left and Right EventTriggers by DoLeft, DoRight and
	/// StopMove.
	/// </summary>
	private EventTrigger.Entry _leftSwipe;
	private EventTrigger.Entry _rightSwipe;
}
