/*
 * A character-select scroller UI. Awake loads the portrait button sprites and one full-size
 * display sprite per character index, then marks each button as shown, shown with a ticket count,
 * or hidden behind a "?" icon. Start caches the info panels, parks the upgrade panel off-screen,
 * restores the last selection from the static fields and may raise first-time tutorial popups.
 * ButtonSelect is the selection entry point: it highlights one button and hands off to selectItem,
 * which records the index and pushes it to GameManager, the info panels and the display. DoUpgrade
 * and DoCharSelect swap the two panels, and OnDestroy writes the selection back to the statics for
 * the next instance.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Rewired;

public class CharacterScrollerHandler : MonoBehaviour
{
	/// <summary>
	/// Array position is the character index used everywhere else: for the locked list, ticket
	/// counts and the matching entry in _displays.
	/// </summary>
	public GameObject[] CharButtons;

	/// <summary>
	/// Toggled together by DoUpgrade and DoCharSelect, so exactly one is true after either call.
	/// </summary>
	public bool IsInfo = true;
	public bool IsUpgrades = false;

	/// <summary>
	/// Static so the selection outlives this component: OnDestroy writes both, and Start reads
	/// LastSelectedChar to restore the highlight.
	/// </summary>
	public static int LastSelectedChar = 0;
	public static int LastListedChar = 1;

	private GameObject _charInfo;
	private GameObject _upgradeInfo;
	private GameObject _charDisplay;
	private GameObject _content;

	private Vector3 _charStartPos;
	private Vector3 _upgradeStartPos;

	/// <summary>
	/// Set by selectItem; _lastListed is reset to 0 on every selection.
	/// </summary>
	private int _lastSelected;
	private int _lastListed;

	/// <summary>
	/// White in the character-info view and grey in the upgrade view; updateDisplay and
	/// updateDisplayGlow apply it.
	/// </summary>
	private Color _displayColor = Color.white;

	private Sprite _selectSprite;
	private Sprite _deselectSprite;
	/// <summary>
	/// Indexed by _lastSelected in updateDisplay, so its order must match CharButtons; with 13
	/// entries, any index of 13 or more would be out of range.
	/// </summary>
	private List<Sprite> _displays;

	private Player _rePlayer;

	#region MonoBehaviour Methods

	void Awake()
	{
		_selectSprite = Resources.Load<Sprite>("UI/Version6/btn_portrait_select");
		_deselectSprite = Resources.Load<Sprite>("UI/Version6/btn_portrait_unselected");

		_displays = new List<Sprite>();
		_displays.Add(Resources.Load<Sprite>("Sprites/Aliens/Eddie/Character"));
		_displays.Add(Resources.Load<Sprite>("Sprites/Aliens/Rifle/Character"));
		_displays.Add(Resources.Load<Sprite>("Sprites/Aliens/Missile/Character"));
		_displays.Add(Resources.Load<Sprite>("Sprites/Aliens/Tank/Character"));
		_displays.Add(Resources.Load<Sprite>("Sprites/Aliens/Sniper/Character"));
		_displays.Add(Resources.Load<Sprite>("Sprites/Aliens/Energy/Character"));
		_displays.Add(Resources.Load<Sprite>("Sprites/Aliens/Geist/Character"));
		_displays.Add(Resources.Load<Sprite>("Sprites/Aliens/Cov/Character"));
		_displays.Add(Resources.Load<Sprite>("Sprites/Aliens/Fire/Character"));
		_displays.Add(Resources.Load<Sprite>("Sprites/Aliens/Bomb/Character"));
		_displays.Add(Resources.Load<Sprite>("Sprites/Aliens/Buzz/Character"));
		_displays.Add(Resources.Load<Sprite>("Sprites/Aliens/Razor/Character"));
		_displays.Add(Resources.Load<Sprite>("Sprites/Aliens/Tron/Character"));

		initIcons();
		demoButtons();

		// Cached here so Update, which runs only after Awake, can poll the UIStart button.
		_rePlayer = ReInput.players.GetPlayer(0);
	}

	/// <summary>
	/// For each button, a character is shown when it is not in the locked list or has at least one
	/// ticket. A shown character gets scale 1, loses any "?" placeholder and old ticket label, and,
	/// if still locked, gains a new "x{count}" label; for example, locked index 3 with 2 tickets
	/// shows its image and "x2". A hidden character gets scale 0 plus a fresh "?" image beside it.
	/// Removing old labels and placeholders first keeps one of each when UpdateLocked runs this
	/// again.
	/// </summary>
	void initIcons()
	{
		GameObject scroll = gameObject.transform.Find("Viewport/Content").gameObject;

		for (int i = 0; i < CharButtons.Length; i++)
		{
			GameObject character = CharButtons[i].transform.Find("Image").gameObject;

			if(!GameManager.Instance.LockedAlienIndices().Contains(i) || SaveManager.Instance.GetTicketsAlien(i) > 0)
			{
				GOMacros.SetScale(character, 1, 1, 1);

				if (character.transform.parent.Find("?"))
				{
					Destroy(character.transform.parent.Find("?").gameObject);
				}

				if (character.transform.Find("AlienTicket(Clone)"))
				{
					Destroy(character.transform.Find("AlienTicket(Clone)").gameObject);
				}

				if(GameManager.Instance.LockedAlienIndices().Contains(i))
				{
					GameObject _txtTicket = (GameObject)Instantiate(AssetManager.Instance.Load("UI/AlienTicket"), Vector3.zero, new Quaternion(), character.transform);
					_txtTicket.GetComponent<Text>().text = "x" + SaveManager.Instance.GetTicketsAlien(i);
					_txtTicket.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
				}
			}
			else
			{
				GOMacros.SetScale(character, 0, 0, 0);

				if (character.transform.parent.Find("?"))
				{
					Destroy(character.transform.parent.Find("?").gameObject);
				}

				GameObject _icon = new GameObject();
				_icon.transform.SetParent(character.transform.parent);
				_icon.AddComponent<Image>();
				_icon.name = "?";
				_icon.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
				GOMacros.SetScale(_icon, 1, 1, 1);
				_icon.GetComponent<Image>().sprite = Resources.Load<Sprite>("UI/Version6/img_help");
				_icon.GetComponent<Image>().SetNativeSize();
			}
		}
	}

	void demoButtons()
	{
		// In web demo mode the back button is hidden, the tutorial button is shown, and the coin
		// panel loses its buy button and moves to x = -152.
		if (SaveManager.WebDemoMode)
		{
			if (SceneManager.GetActiveScene().name == "CharacterSelect")
			{
				GameObject.Find("Canvas/UIBackButton").gameObject.SetActive(false);
				GameObject.Find("Canvas/UITutorial").gameObject.SetActive(true);
			}

			GameObject _coins = GameObject.Find("UICoins");
			_coins.transform.Find("BuyCoins").gameObject.SetActive(false);

			Vector2 _newPos = _coins.GetComponent<RectTransform>().anchoredPosition;
			_newPos.x = -152;
			_coins.GetComponent<RectTransform>().anchoredPosition = _newPos;
		}
	}

	void Start()
	{
		_content = gameObject.transform.Find("Viewport/Content").gameObject;
		_charInfo = GameObject.Find("Character Info");
		_upgradeInfo = GameObject.Find("Upgrade Info");
		_charStartPos = _charInfo.GetComponent<RectTransform>().anchoredPosition3D;
		_upgradeStartPos = _upgradeInfo.GetComponent<RectTransform>().anchoredPosition3D;
		// The upgrade panel starts 960 units to the right of its resting spot; DoUpgrade and
		// DoCharSelect slide both panels between the start position and the start plus 960.
		_upgradeInfo.GetComponent<RectTransform>().anchoredPosition3D = _upgradeStartPos + new Vector3(960, 0, 0);

		// The bobbing animation starts after a 0.1 s delay rather than immediately.
		LeanTween.delayedCall(0.1f, () =>
		{
			initCharDisplay();
		});

		// Snaps a carousel, if one is attached, to the saved index.
		if (gameObject.GetComponent<CarouselFilmLayer>() != null)
		{
			gameObject.GetComponent<CarouselFilmLayer>().SnapToIndex(LastSelectedChar);
		}

		if (gameObject.GetComponent<CarouselFilmLayer>() != null)
		{
			gameObject.GetComponent<CarouselFilmLayer>().SnapToIndex(LastSelectedChar);
		}

		// With a ListPositionCtrl list, the saved button is re-highlighted and selected; after
		// 0.288 s the list moves by 3 when the saved index is below 6.
		if (_content.GetComponent<ListPositionCtrl>())
		{
			ButtonSelect(LastSelectedChar);
			UISelector.Instance.Select(CharButtons[LastSelectedChar]);

			LeanTween.delayedCall(0.288f, () =>
			{
				if (LastSelectedChar < 6)
				{
					_content.GetComponent<ListPositionCtrl>().moveContentBy(3);
				}
			});
		}

		if (SceneManager.GetActiveScene().name == "CharacterSelect" && !SaveManager.WebDemoMode)
		{
			GameObject _popupRate = (GameObject)Instantiate(AssetManager.Instance.Load("UI/Popup/PopupRate"), Vector3.zero, new Quaternion());
			_popupRate.transform.SetParent(GameObject.Find("CanvasTransition").transform, false);
			FeedbackManager.Instance.NotifSuccess();
		}

		// checkFirstUpgrade returns the flag as it was before it ran, so the character tutorial
		// can only appear on a visit after the one that showed the upgrade tutorial, never both on
		// the same visit.
		if(checkFirstUpgrade())
		{
			checkFirstCharacter();
		}

		if (SceneManager.GetActiveScene().name == "CharacterSelect" && GameManager.Instance.Mode != GameMode.CAMPAIGN)
		{
			Button _backButton = GameObject.Find("Canvas/UIBackButton/Button").GetComponent<Button>();
			// Clearing the listeners first makes the GamesScreen load the back button's only click
			// action outside campaign mode.
			_backButton.onClick.RemoveAllListeners();
            _backButton.onClick.AddListener(() =>
				Camera.main.GetComponent<UISceneHandler>().LoadNewSceneWithTransition("GamesScreen"));
		}
	}

	/// <summary>
	/// Bobs the display between y 270 and 290, 2 s each way, forever. Both actions are declared
	/// before they are assigned so each lambda can hand the other to setOnComplete; the variable is
	/// read when the tween starts, by which time it holds the real lambda.
	/// </summary>
	void initCharDisplay()
	{
		_charDisplay = GameObject.Find("Character Display");

		if (_charDisplay != null)
		{
			System.Action moveUp = () => { };
			System.Action moveDown = () => { };

			moveUp = () =>
			{
				LeanTween.move(_charDisplay.GetComponent<RectTransform>(), new Vector3(0, 290, 0), 2.0f).setEase(LeanTweenType.easeOutSine)
					.setOnComplete(moveDown);
			};

			moveDown = () =>
			{
				LeanTween.move(_charDisplay.GetComponent<RectTransform>(), new Vector3(0, 270, 0), 2.0f).setEase(LeanTweenType.easeOutSine)
					.setOnComplete(moveUp);
			};

			moveUp();
		}
	}

	// Update is called once per frame
	void Update()
	{
		// Pressing UIStart opens the popup through SkipStageHandler only while it is inactive, so
		// a repeated press does not reopen it.
		GameObject _popup = GameObject.Find("Canvas").transform.Find("Popup").gameObject;
		bool _isPopupOpen = _popup.activeSelf;

		if (_rePlayer.GetButtonDown("UIStart") && !_isPopupOpen)
		{
			_popup.GetComponent<SkipStageHandler>().OnPopUp();
		}
	}

	#endregion

	#region Scroller Methods

	/// <summary>
	/// Records the index and broadcasts it. Each panel reference is looked up again when null, so a
	/// call made before Start has cached them still reaches them. SendMessage with
	/// DontRequireReceiver raises no error when no script handles SetInfo or SetUpgrades.
	/// </summary>
	private void selectItem(GameObject item, int index)
	{
		_lastSelected = index;
		_lastListed = 0;

		GameManager.Instance.SetStarter(index);

		if (_charInfo == null)
		{
			_charInfo = GameObject.Find("Character Info");
		}

		if (_charInfo != null)
		{
			_charInfo.SendMessage("SetInfo", index, SendMessageOptions.DontRequireReceiver);
		}

		if (_upgradeInfo == null)
		{
			_upgradeInfo = GameObject.Find("Upgrade Info");
		}

		if (_upgradeInfo != null)
		{
			_upgradeInfo.SendMessage("SetUpgrades", index, SendMessageOptions.DontRequireReceiver);
		}

		if (_charDisplay == null)
		{
			_charDisplay = GameObject.Find("Character Display");
		}

		if (_charDisplay != null)
		{
			updateDisplay();
		}

		GameObject _playButton = GameObject.Find("Canvas/Character Scroller/PlayButton").gameObject;
		// Sets the play button's left navigation to this item, then moves UI focus to it.
		UISelector.Instance.SetNavLeft(_playButton, item, false);
		UISelector.Instance.Select(item);
	}

	/// <summary>
	/// index must lie within CharButtons. The chosen button gets the select sprite and a full-white
	/// portrait; every other button gets the deselect sprite and a dark grey (64, 64, 64) portrait.
	/// selectItem then does the rest.
	/// </summary>
	public void ButtonSelect(int index)
	{
		List<GameObject> buttons = new List<GameObject>();
		buttons.AddRange(CharButtons);

		GameObject item = buttons[index];

		int itemCounter = 0;
		int selectedChild = 0;
		foreach (GameObject button in buttons)
		{
			if (button == item)
			{
				button.GetComponent<Image>().sprite = _selectSprite;
				GOMacros.SetColor(button.transform.Find("Image").gameObject, 255, 255, 255, 255);
				selectedChild = itemCounter;
			}
			else
			{
				button.GetComponent<Image>().sprite = _deselectSprite;
				GOMacros.SetColor(button.transform.Find("Image").gameObject, 64, 64, 64, 255);
			}

			itemCounter++;
		}

		selectItem(item, index);
	}

	#endregion

	#region Public Methods

	/// <summary>
	/// Sets the sprite for _lastSelected and chooses its tint. A character that is unavailable,
	/// locked or ticketed is tinted with _displayColor only when its unit is unlocked or it has
	/// tickets; otherwise it is a black silhouette. For example, a locked index with 0 tickets and
	/// no unlocked unit shows black. Every other character gets _displayColor.
	/// </summary>
	void updateDisplay()
	{
		if (_charDisplay == null)
		{
			return;
		}

		_charDisplay.GetComponent<Image>().sprite = _displays[_lastSelected];
		_charDisplay.GetComponent<Image>().SetNativeSize();

		if (!SaveManager.CharacterAvailable(_lastSelected) || GameManager.Instance.LockedAlienIndices().Contains(_lastSelected) || SaveManager.Instance.GetTicketsAlien(_lastSelected) > 0)
		{
			if(SaveManager.Instance.GetUnitUnlocked(_lastSelected) || SaveManager.Instance.GetTicketsAlien(_lastSelected) > 0)
			{
				_charDisplay.GetComponent<Image>().color = _displayColor;
			}
			else
			{
				_charDisplay.GetComponent<Image>().color = Color.black;
			}
		}
		else
		{
			_charDisplay.GetComponent<Image>().color = _displayColor;
		}
	}

	/// <summary>
	/// Slides character info 960 units right while upgrade info returns to its start, both over 0.2
	/// s, then greys the display and moves focus to the upgrade panel's InfoButton. DoCharSelect
	/// reverses each step.
	/// </summary>
	public void DoUpgrade()
	{
		IsUpgrades = true;
		IsInfo = false;

		_upgradeInfo.SendMessage("SetUpgrades", _lastSelected, SendMessageOptions.DontRequireReceiver);

		LeanTween.move(_charInfo.GetComponent<RectTransform>(), _charStartPos + new Vector3(960, 0, 0), 0.2f);
		LeanTween.move(_upgradeInfo.GetComponent<RectTransform>(), _upgradeStartPos, 0.2f);

		_displayColor = Color.grey;
		updateDisplayGlow();
		UISelector.Instance.SetNavRight(GameObject.Find("Canvas/Character Scroller/PlayButton"), GameObject.Find("Canvas/Upgrade Info/InfoButton"), true);
		UISelector.Instance.Select(GameObject.Find("Canvas/Upgrade Info/InfoButton"));
	}

	public void DoCharSelect()
	{
		IsUpgrades = false;
		IsInfo = true;

		_charInfo.SendMessage("SetInfo", _lastSelected, SendMessageOptions.DontRequireReceiver);

		LeanTween.move(_charInfo.GetComponent<RectTransform>(), _charStartPos, 0.2f);
		LeanTween.move(_upgradeInfo.GetComponent<RectTransform>(), _upgradeStartPos + new Vector3(960, 0, 0), 0.2f);

		_displayColor = Color.white;
		updateDisplayGlow();
		UISelector.Instance.SetNavRight(GameObject.Find("Canvas/Character Scroller/PlayButton"), GameObject.Find("Canvas/Character Info/Image/UpgradesButton"), true);
		UISelector.Instance.Select(GameObject.Find("Canvas/Character Info/Image/UpgradesButton"));
	}

	/// <summary>
	/// Returns early for any character that is unavailable, locked or ticketed, so only fully
	/// available characters get the pod, glow and display tinted to _displayColor over 0.2 s.
	/// </summary>
	void updateDisplayGlow()
	{
		if (!SaveManager.CharacterAvailable(_lastSelected) || GameManager.Instance.LockedAlienIndices().Contains(_lastSelected) || SaveManager.Instance.GetTicketsAlien(_lastSelected) > 0)
		{
			return;
		}

		LeanTween.color(gameObject.transform.parent.Find("Pod").GetComponent<RectTransform>(), _displayColor, 0.2f);
		LeanTween.color(gameObject.transform.parent.Find("Glow").GetComponent<RectTransform>(), _displayColor, 0.2f);
		LeanTween.color(gameObject.transform.parent.Find("Character Display").GetComponent<RectTransform>(), _displayColor, 0.2f);
	}

	#endregion

	#region MonoBehaviour Methods

	/// <summary>
	/// Saves the selection to the statics so the next instance of this screen restores it in Start.
	/// </summary>
	void OnDestroy()
	{
		LastSelectedChar = _lastSelected;
		LastListedChar = _lastListed;
	}

	#endregion

	/// <summary>
	/// Call after lock or ticket state changes so the display tint and button icons are rebuilt.
	/// </summary>
	public void UpdateLocked()
	{
		updateDisplay();
		initIcons();
	}

	/// <summary>
	/// Shows the upgrade tutorial once, at 100 or more coins, adds a notification icon to
	/// UpgradesButton and sets the save flag.
	/// </summary>
	bool checkFirstUpgrade()
	{
		bool _firstUpgrade = SaveManager.Instance.FirstUpgrade;

		if(!_firstUpgrade && SaveManager.Instance.GetCoins() >= 100)
		{
			GameObject _upgradePopup = (GameObject)Instantiate(AssetManager.Instance.Load("UI/Popup/PopupNotif"), Vector3.zero, new Quaternion());
			_upgradePopup.transform.SetParent(GameObject.Find("CanvasTransition").transform, false);
			_upgradePopup.GetComponent<PopupConfirmHandler>().SetText(LocalizableText.getLocalTextAt("tutorial_upgrade"), LocalizableText.getLocalTextAt("tutorial_upgrade_mes"));
			_upgradePopup.GetComponent<PopupConfirmHandler>().SetCallBacks(null, null);
            GameObject.Find("UpgradesButton").GetComponent<NotifIconHandler>().AddIcon();

			SaveManager.Instance.FirstUpgrade = true;
			FeedbackManager.Instance.NotifWarning();
		}

		return _firstUpgrade;
	}

	bool checkFirstCharacter()
	{
		bool _firstCharacter = SaveManager.Instance.FirstCharacter;

		// Strictly more than 500 coins is needed here, unlike the 100-or-more test for the upgrade
		// tutorial.
		if (!_firstCharacter && SaveManager.Instance.GetCoins() > 500)
		{
			GameObject _newCharacter = (GameObject)Instantiate(AssetManager.Instance.Load("UI/Popup/PopupNotif"), Vector3.zero, new Quaternion());
			_newCharacter.transform.SetParent(GameObject.Find("CanvasTransition").transform, false);
			_newCharacter.GetComponent<PopupConfirmHandler>().SetText(LocalizableText.getLocalTextAt("tutorial_unlock"), LocalizableText.getLocalTextAt("tutorial_unlock_mes"));
			_newCharacter.GetComponent<PopupConfirmHandler>().SetCallBacks(null, null);

			SaveManager.Instance.FirstCharacter = true;
			FeedbackManager.Instance.NotifWarning();
		}

		return _firstCharacter;
	}
}
