/*
 * Runs the level-up card popup. Each time ShowPopUp is called it pauses the game, rolls three
 * distinct offers from a pool of rescuable characters and stat upgrades, and wires each card's
 * button to apply its offer and then close. rollChoices fills two parallel lists, and the list
 * index decides everything after that: indices 0–12 are character rescues and 13–30 are upgrades,
 * and displayOptions and selectPower both branch on those same ranges. The _didTake and _didClose
 * flags are reset by ShowPopUp, so a pick and a close each happen at most once per opening.
 * ClosePopUp restores the camera zoom, resumes time after its shrink tween, and can end the scene.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class PowerUpScreenHandler : MonoBehaviour 
{
	/// <summary>
	/// Pause control found in Start. ShowPopUp pauses time and the tween callback in ClosePopUp
	/// resumes it.
	/// </summary>
	GamePauseHandler _pauseHandler;
	/// <summary>
	/// Root "Popup" object under CanvasTransition that also holds the pause, game-over, story and
	/// achievement panels. initPowers leaves only the power-up panel active.
	/// </summary>
	GameObject _selectScreen;
	/// <summary>
	/// Character that receives the chosen offer. ShowPopUp sets it, and it is read when a card is
	/// clicked and when the popup closes.
	/// </summary>
	GameObject _owner;
	/// <summary>
	/// When true, closing the popup calls GameManager.OnSceneEnd after the shrink tween.
	/// </summary>
	bool _isEnding = false;
	/// <summary>
	/// Parallel to _icons: the same index gives a card's label and its sprite path, so both lists
	/// must be filled in the same order.
	/// </summary>
	List<string> _upgradeNames;
	List<string> _icons;
	/// <summary>
	/// Orthographic camera size saved on open so ClosePopUp can zoom back to it.
	/// </summary>
	float _prevZoom;
	/// <summary>
	/// Together with _didClose, this stops a second click or listener call from acting again until
	/// the next ShowPopUp resets both flags.
	/// </summary>
	bool _didTake = false;
	bool _didClose = false;

	void Awake ()
	{
	}

	/// <summary>
	/// Looks up scene objects by name, so the named canvases must already exist. The lists must
	/// also be created here before any ShowPopUp call.
	/// </summary>
	void Start () 
	{
		_pauseHandler = GameObject.Find("CanvasUI").GetComponent<GamePauseHandler>();

		Transform canvas = GameObject.Find("CanvasTransition").transform;
		_selectScreen = canvas.transform.Find("Popup").gameObject;

		_upgradeNames = new List<string>();
		_icons = new List<string>();
	}

	void Update ()
	{
	}

	void updateList()
	{
	}

	/// <summary>
	/// Makes the power-up panel the only visible child of the shared popup root, then rolls fresh
	/// offers.
	/// </summary>
	void initPowers()
	{
		_selectScreen.transform.Find("PowerUpPopup").gameObject.SetActive(true);
		_selectScreen.transform.Find("PausePopup").gameObject.SetActive(false);
		_selectScreen.transform.Find("GameOverPopup").gameObject.SetActive(false);
		_selectScreen.transform.Find("PostStoryPopup").gameObject.SetActive(false);
		_selectScreen.transform.Find("PreAchievements").gameObject.SetActive(false);
		rollChoices();
	}

	/// <summary>
	/// Rebuilds both lists from scratch on every call, draws three offers by redrawing until each
	/// passes its checks, and then rebinds the three card buttons.
	/// </summary>
	void rollChoices()
	{
		_upgradeNames.Clear();
		_icons.Clear();
		GameObject containers = _selectScreen.transform.Find("PowerUpPopup").gameObject;

		// Slots 0–12 are character rescues. Their labels here are only placeholders, because
		// displayOptions builds a rescue card's text from SaveManager character data.
		_upgradeNames.Add("1");
		_upgradeNames.Add("2");
		_upgradeNames.Add("3");
		_upgradeNames.Add("4");
		_upgradeNames.Add("5");
		_upgradeNames.Add("6");
		_upgradeNames.Add("7");
		_upgradeNames.Add("8");
		_upgradeNames.Add("9");
		_upgradeNames.Add("10");
		_upgradeNames.Add("11");
		_upgradeNames.Add("12");
		_upgradeNames.Add("13");

		_icons.Add("Sprites/Powerups/powerup_eddy");
		_icons.Add("Sprites/Powerups/powerup_rifle");
		_icons.Add("Sprites/Powerups/powerup_missile");
		_icons.Add("Sprites/Powerups/powerup_tank");
		_icons.Add("Sprites/Powerups/powerup_sniper");
		_icons.Add("Sprites/Powerups/powerup_energy");
		_icons.Add("Sprites/Powerups/powerup_geist");
		_icons.Add("Sprites/Powerups/powerup_cov");
		_icons.Add("Sprites/Powerups/powerup_fire");
		_icons.Add("Sprites/Powerups/powerup_bomber");
		_icons.Add("Sprites/Powerups/powerup_buzz");
		_icons.Add("Sprites/Powerups/powerup_razor");
		_icons.Add("Sprites/Powerups/powerup_tron");

		// Each upgrade is added twice, so upgrades fill indices 13–30 in pairs: 13–14 health,
		// 15–16 shield, 17–18 damage, 19–20 coins, 21–22 jump, 23–24 range, 25–26 attack speed,
		// 27–28 projectiles, 29–30 bullet speed. The pairing doubles each upgrade's draw chance
		// and must match the ranges tested in selectPower.
		_upgradeNames.Add(LocalizableText.getLocalTextAt("power_health"));
		_upgradeNames.Add(LocalizableText.getLocalTextAt("power_health"));
		_icons.Add("Sprites/Powerups/asset_up_health");
		_icons.Add("Sprites/Powerups/asset_up_health");
		_upgradeNames.Add(LocalizableText.getLocalTextAt("power_shield"));
		_upgradeNames.Add(LocalizableText.getLocalTextAt("power_shield"));
		_icons.Add("Sprites/Powerups/asset_up_shield");
		_icons.Add("Sprites/Powerups/asset_up_shield");
		_upgradeNames.Add(LocalizableText.getLocalTextAt("power_damage"));
		_upgradeNames.Add(LocalizableText.getLocalTextAt("power_damage"));
		_icons.Add("Sprites/Powerups/asset_up_damage");
		_icons.Add("Sprites/Powerups/asset_up_damage");
		_upgradeNames.Add(LocalizableText.getLocalTextAt("power_coins"));
		_upgradeNames.Add(LocalizableText.getLocalTextAt("power_coins"));
		_icons.Add("Sprites/Powerups/asset_magnet");
		_icons.Add("Sprites/Powerups/asset_magnet");
		_upgradeNames.Add(LocalizableText.getLocalTextAt("power_jump"));
		_upgradeNames.Add(LocalizableText.getLocalTextAt("power_jump"));
		_icons.Add("Sprites/Powerups/asset_up_jump");
		_icons.Add("Sprites/Powerups/asset_up_jump");
		_upgradeNames.Add(LocalizableText.getLocalTextAt("power_range"));
		_upgradeNames.Add(LocalizableText.getLocalTextAt("power_range"));
		_icons.Add("Sprites/Powerups/asset_up_range");
		_icons.Add("Sprites/Powerups/asset_up_range");
		_upgradeNames.Add(LocalizableText.getLocalTextAt("power_aspeed"));
		_upgradeNames.Add(LocalizableText.getLocalTextAt("power_aspeed"));
		_icons.Add("Sprites/Powerups/asset_cooldown");
		_icons.Add("Sprites/Powerups/asset_cooldown");
		_upgradeNames.Add(LocalizableText.getLocalTextAt("power_projectiles"));
		_upgradeNames.Add(LocalizableText.getLocalTextAt("power_projectiles"));
		_icons.Add("Sprites/Powerups/asset_up_bullet");
		_icons.Add("Sprites/Powerups/asset_up_bullet");
		_upgradeNames.Add(LocalizableText.getLocalTextAt("power_bspeed"));
		_upgradeNames.Add(LocalizableText.getLocalTextAt("power_bspeed"));
		_icons.Add("Sprites/Powerups/asset_up_speed");
		_icons.Add("Sprites/Powerups/asset_up_speed");

		// A draw is kept only if it is an available character or any upgrade slot, is not in
		// AlienIndices, and is not in LockedAlienIndices; otherwise it is redrawn. For example, a
		// raw draw of 14 (health) passes the first check at once, while 5 passes only if
		// SaveManager reports character 5 available.
		int rand1 = UnityEngine.Random.Range(0, _upgradeNames.Count);
		// Get random earned character (max 13 aliens should be earned)
		while (!((SaveManager.CharacterAvailable(rand1) || (rand1 > 12)) && !GameManager.Instance.AlienIndices().Contains(rand1)) || GameManager.Instance.LockedAlienIndices().Contains(rand1))
		{
			rand1 = UnityEngine.Random.Range(0, _upgradeNames.Count);
		}

		// Comparing labels rather than indices also rejects the twin slot of an upgrade, so 13 and
		// 14 can never be offered together.
		int rand2 = UnityEngine.Random.Range(0, _upgradeNames.Count);
		// Make sure the rand2 isn't the same as rand1
		while (!((_upgradeNames[rand1] != _upgradeNames[rand2]) && (SaveManager.CharacterAvailable(rand2) || (rand2 > 12)) && !GameManager.Instance.AlienIndices().Contains(rand2)) || GameManager.Instance.LockedAlienIndices().Contains(rand2))
		{
			rand2 = UnityEngine.Random.Range(0, _upgradeNames.Count);
		}
		
		// Applies the same rule against both earlier picks, so the three cards always show
		// different offers.
		int rand3 = UnityEngine.Random.Range(0, _upgradeNames.Count);
		// Make sure the rand3 isn't the same as rand1/rand2
		while (!((_upgradeNames[rand1] != _upgradeNames[rand3]) && (_upgradeNames[rand2] != _upgradeNames[rand3]) && (SaveManager.CharacterAvailable(rand3) || (rand3 > 12)) && !GameManager.Instance.AlienIndices().Contains(rand3)) || GameManager.Instance.LockedAlienIndices().Contains(rand3))
		{
			rand3 = UnityEngine.Random.Range(0, _upgradeNames.Count);
		}

		// The tutorial always offers slots 1, 3 and 2 in place of the random draws. The listeners
		// below read these final values.
		if (GameManager.Instance.IsTutorial())
		{
			rand1 = 1;
			rand2 = 3;
			rand3 = 2;
		}

		// Each SelectionN child must contain children named Image and Text.
		displayOptions(rand1, containers.transform.Find("Selection1").Find("Image").gameObject.GetComponent<Image>(), containers.transform.Find("Selection1").Find("Text").gameObject.GetComponent<Text>());
		displayOptions(rand2, containers.transform.Find("Selection2").Find("Image").gameObject.GetComponent<Image>(), containers.transform.Find("Selection2").Find("Text").gameObject.GetComponent<Text>());
		displayOptions(rand3, containers.transform.Find("Selection3").Find("Image").gameObject.GetComponent<Image>(), containers.transform.Find("Selection3").Find("Text").gameObject.GetComponent<Text>());

		// The card objects persist between openings, so earlier listeners are cleared before new
		// ones are added. selectPower is added first, so the offer is applied before ClosePopUp
		// runs.
		containers.transform.Find("Selection1").gameObject.GetComponent<Button>().onClick.RemoveAllListeners();
		containers.transform.Find("Selection1").gameObject.GetComponent<Button>().onClick.AddListener(() => { selectPower(rand1); });
		containers.transform.Find("Selection1").gameObject.GetComponent<Button>().onClick.AddListener(() => {  ClosePopUp(); });

		containers.transform.Find("Selection2").gameObject.GetComponent<Button>().onClick.RemoveAllListeners();
		containers.transform.Find("Selection2").gameObject.GetComponent<Button>().onClick.AddListener(() => { selectPower(rand2); });
		containers.transform.Find("Selection2").gameObject.GetComponent<Button>().onClick.AddListener(() => { ClosePopUp(); });

		containers.transform.Find("Selection3").gameObject.GetComponent<Button>().onClick.RemoveAllListeners();
		containers.transform.Find("Selection3").gameObject.GetComponent<Button>().onClick.AddListener(() => { selectPower(rand3); });
		containers.transform.Find("Selection3").gameObject.GetComponent<Button>().onClick.AddListener(() => { ClosePopUp(); });
	}

	/// <summary>
	/// Fills one card. Rescue slots show the character sprite at 0.68 scale with the "power_rescue"
	/// text plus the character's name. Upgrade slots show a container sprite at full scale, with
	/// the upgrade icon on a generated child named Icon.
	/// </summary>
	void displayOptions(int i, Image img, Text text)
	{
		Debug.Log("DISPLAY OPTION " + i);
		if (i <= 12)
		{
			SaveManager.CharacterData charData = SaveManager.Instance.CharData[i];
			text.text = LocalizableText.getLocalTextAt("power_rescue") + charData.name;
			img.sprite = AssetManager.Instance.LoadSprite(_icons[i]);
			img.SetNativeSize();
			img.gameObject.transform.localScale = new Vector3(0.68f, 0.68f, 1f);

			// If we already have an icon holder, we can destroy it now
			if (img.gameObject.transform.Find("Icon"))
			{
				GameObject.Destroy(img.gameObject.transform.Find("Icon").gameObject);
			}
		}
		else if (i <= _upgradeNames.Count)
		{
			text.text = _upgradeNames[i];
			img.sprite = AssetManager.Instance.LoadSprite("Sprites/Powerups/asset_powerup_container");
			img.SetNativeSize();
			img.transform.localScale = new Vector3(1f, 1f, 1f);

			// If we already have an icon holder, we can destroy it now
			if (img.gameObject.transform.Find("Icon"))
			{
				GameObject.Destroy(img.gameObject.transform.Find("Icon").gameObject);
			}

			// Add the icon holder to the selection box
			GameObject powerIcon = new GameObject();
			// Named Icon so the next displayOptions call on this card can find and remove it. Zero
			// local position centres it on the container.
			powerIcon.name = "Icon";
			powerIcon.transform.SetParent(img.gameObject.transform);
			powerIcon.transform.localScale = new Vector3(1f, 1f, 1f);
			powerIcon.transform.localPosition = Vector3.zero;
			powerIcon.AddComponent<Image>();
			powerIcon.GetComponent<Image>().sprite = AssetManager.Instance.LoadSprite(_icons[i]);
			powerIcon.GetComponent<Image>().SetNativeSize();
		}
	}

	/// <summary>
	/// The offers are rolled before _owner is set; this works because only the click handlers read
	/// _owner. The popup scales from 0 to full size in 0.33 seconds, and the owner's held input is
	/// released.
	/// </summary>
	public void ShowPopUp(GameObject newOwner, bool endScene = false)
	{
		_didTake = false;
		_didClose = false;

		// Read before initPowers; ClosePopUp zooms back to this size.
		_prevZoom = GameObject.Find("Main Camera").GetComponent<Camera>().orthographicSize;

		initPowers();

		_owner = newOwner;
		_isEnding = endScene;

		_pauseHandler.PauseGameTime(true);

		_selectScreen.SetActive(true);
		_selectScreen.transform.Find("PowerUpPopup").gameObject.SetScale(0,0,0);
		LeanTween.scale(_selectScreen.transform.Find("PowerUpPopup").gameObject, new Vector3(1,1,1), 0.33f);
        _owner.GetComponent<CharControl>().ReleaseInput();

		if (_isEnding)
		{
			// Hides the loading-fade text when this popup is the one that ends the scene.
			GameObject.Find("CanvasTransition").transform.Find("LoadingFade").Find("Text").gameObject.SetActive(false);
		}

        // Puts UISelector's selection on the first card.
        UISelector.Instance.Select(_selectScreen.transform.Find("PowerUpPopup/Selection1").gameObject);
		FeedbackManager.Instance.NotifSuccess();
	}

	/// <summary>
	/// Applies the offer at slot i to _owner. Slots 0–12 spawn a rescued character as the owner's
	/// clone. Higher slots raise a stat and record the level on a BuffBase looked up by the
	/// upgrade's localized name, so repeated picks of the same upgrade stack on one buff.
	/// </summary>
	private void selectPower(int i) 
	{
		Debug.Log("SELECT OPTION " + i);
		if (_didTake)
		{
			return;
		}

		// Set before any work, so the second listener or a repeated click cannot apply the offer
		// twice.
		_didTake = true;

		if (i <= 12)
		{
	        // The new character is placed at the owner's position under GameStage and takes no
	        // player or touch input. It is handed to the owner through CloneAdd before its entity
	        // state is reset.
	        GameObject rescueChar = GameManager.Instance.CreateAlien(i);
	        rescueChar.SetVisible(true);
	        rescueChar.SetActive(true);
	        rescueChar.transform.SetParent(GameObject.Find("GameStage").transform);
	        rescueChar.transform.position = _owner.transform.position;
	        rescueChar.GetComponent<CharControl>().ReceivePlayerInput = false;
	        rescueChar.GetComponent<PlayerControl>().TouchInput = false;
	        rescueChar.GetComponent<CharControl>().CloneNumber = 0;
	        _owner.GetComponent<CharControl>().CloneAdd(rescueChar);
	        rescueChar.GetComponent<Entity>().ResetEntity();

	        AnalyticsService.Manager.LogPowerup("Rescue " + rescueChar.name, (int)GameManager.Instance.Mode, GameManager.Instance.GetGameModeLevel());
	        AnalyticsService.Manager.LogPowerupAlien(_upgradeNames[i], (int)GameManager.Instance.Mode, GameManager.Instance.GetGameModeLevel());
		}
		//New Powerup Card
		else if (i > 12)
		{
			AnalyticsService.Manager.LogPowerup(_upgradeNames[i], (int)GameManager.Instance.Mode, GameManager.Instance.GetGameModeLevel());

			// The first pick of an upgrade creates a new buff and applies it to the owner with -1
			// as the last argument. Later picks reuse that buff.
			BuffBase returnBuff = _owner.GetComponent<BuffList>().GetBuffWithGenericName(_upgradeNames[i]);
			if (returnBuff == null)
			{
				returnBuff = new BuffBase();
				returnBuff.Apply(_owner, _owner, -1);
				returnBuff.GenericName = _upgradeNames[i];
			}

			// These ranges follow the paired slots laid out in rollChoices; for example, slot 16
			// fails i <= 14 and lands in the shield branch. Each branch raises GenericBonus by one
			// and shows it after the "game_lvl" text, so a third damage pick shows 3 if the buff
			// started at zero.
			if (i <= 14) // HEALTH
			{
				_owner.GetComponent<Entity>().AddMaxHealth(3);
				
				_owner.GetComponent<Entity>().ResetEntity();
				
				returnBuff.GenericBonus++;
				returnBuff.DisplayText = LocalizableText.getLocalTextAt("game_lvl") + returnBuff.GenericBonus;
                returnBuff.DisplayIcon = (Sprite)AssetManager.Instance.Load(_icons[i]);
			}
			else if (i <= 16) // SHIELD
			{
				_owner.GetComponent<Entity>().AddMaxShield(3);
				
				_owner.GetComponent<Entity>().ResetEntity();
				
				returnBuff.GenericBonus++;
				returnBuff.DisplayText = LocalizableText.getLocalTextAt("game_lvl") + returnBuff.GenericBonus;
                returnBuff.DisplayIcon = (Sprite)AssetManager.Instance.Load(_icons[i]);
			}
			else if (i <= 18) // DAMAGE
			{
				ShootBase shootComp = _owner.GetComponent<ShootBase>();
				
				// Each damage pick adds 2.
				shootComp.Damage += 2;
				
				returnBuff.GenericBonus++;
				returnBuff.DisplayText = LocalizableText.getLocalTextAt("game_lvl") + returnBuff.GenericBonus;
                returnBuff.DisplayIcon = (Sprite)AssetManager.Instance.Load(_icons[i]);
			}
			else if (i <= 20) // MAGNET
			{
				// The first magnet pick only adds a CoinMagnet component; each later pick widens
				// its Radius by 3.
				if (_owner.GetComponent<CoinMagnet>())
				{
					_owner.GetComponent<CoinMagnet>().Radius += 3;
				}
				else
				{
					_owner.AddComponent<CoinMagnet>();
				}
				
				returnBuff.GenericBonus++;
				returnBuff.DisplayText = LocalizableText.getLocalTextAt("game_lvl") + returnBuff.GenericBonus;
                returnBuff.DisplayIcon = (Sprite)AssetManager.Instance.Load(_icons[i]);
			}
			else if (i <= 22) // JUMP
			{
				CharControl charComp = _owner.GetComponent<CharControl>();
				
				charComp.MaxJumps += 1;
				
				returnBuff.GenericBonus++;
				returnBuff.DisplayText = LocalizableText.getLocalTextAt("game_lvl") + returnBuff.GenericBonus;
                returnBuff.DisplayIcon = (Sprite)AssetManager.Instance.Load(_icons[i]);
			}
			else if (i <= 24) // RANGE
			{
				ShootBase shootComp = _owner.GetComponent<ShootBase>();
				
				shootComp.TargetRange += 1;
				
				returnBuff.GenericBonus++;
				returnBuff.DisplayText = LocalizableText.getLocalTextAt("game_lvl") + returnBuff.GenericBonus;
                returnBuff.DisplayIcon = (Sprite)AssetManager.Instance.Load(_icons[i]);
			}
			else if (i <= 26) // ATK SPEED
			{
				ShootBase shootComp = _owner.GetComponent<ShootBase>();
				
				// Each pick lowers the cooldown by 0.08, so three picks lower it by 0.24 in total.
				shootComp.Cooldown -= 0.08f;
				
				returnBuff.GenericBonus++;
				returnBuff.DisplayText = LocalizableText.getLocalTextAt("game_lvl") + returnBuff.GenericBonus;
                returnBuff.DisplayIcon = (Sprite)AssetManager.Instance.Load(_icons[i]);
			}
			else if (i <= 28) // PROJECTILES
			{
				ShootBase shootComp = _owner.GetComponent<ShootBase>();
				
				shootComp.Burst += 1;
				
				returnBuff.GenericBonus++;
				returnBuff.DisplayText = LocalizableText.getLocalTextAt("game_lvl") + returnBuff.GenericBonus;
                returnBuff.DisplayIcon = (Sprite)AssetManager.Instance.Load(_icons[i]);
			}
			else if (i <= 30) // BULLET SPEED
			{
				ShootBase shootComp = _owner.GetComponent<ShootBase>();
				
				shootComp.BulletSpeed += 1;
				
				returnBuff.GenericBonus++;
				returnBuff.DisplayText = LocalizableText.getLocalTextAt("game_lvl") + returnBuff.GenericBonus;
                returnBuff.DisplayIcon = (Sprite)AssetManager.Instance.Load(_icons[i]);
			}
		}
	}
	
	/// <summary>
	/// Runs as each card's second click listener. The shrink tween takes 0.15 seconds, and only its
	/// completion callback resumes game time, hides the popup root and, for an ending popup, ends
	/// the scene. The camera zoom and the rescue particle start immediately.
	/// </summary>
	public void ClosePopUp()
	{
		if (_didClose)
		{
			return;
		}

		_didClose = true;

		LeanTween.scale(_selectScreen.transform.Find("PowerUpPopup").gameObject, new Vector3(0,0,0), 0.15F).setOnComplete(() => {
			_pauseHandler.PauseGameTime(false);
			_selectScreen.SetActive(false);
			
			if (_isEnding)
			{
				GameManager.Instance.OnSceneEnd();
			}
		});

		// Restores the zoom saved in ShowPopUp, keeping the owner as the camera's subject.
		GameObject.FindGameObjectWithTag("MainCamera").GetComponent<CameraTarget>().ZoomCamera(_prevZoom, 1.0f, _owner);

		GameObject particle = GameObject.Instantiate(Resources.Load("RescueParticle"), _owner.transform.position, new Quaternion()) as GameObject;
		var ps = particle.GetComponent<ParticleSystem>();
		ps.Play();
		// Makes the particle draw on the Obstacles sorting layer.
		ps.gameObject.GetComponent<Renderer>().sortingLayerName = "Obstacles";
		particle.AddComponent<ParticleAutoDestroy>();
	}

	/// <summary>
	/// Method used for testing
	/// the rescue popup
	/// </summary>
	public void CheatPopup()
	{
		// Uses the camera's current target as the owner, with endScene left false.
		this.ShowPopUp(GameObject.Find("Main Camera").GetComponent<CameraTarget>().TargetObject);
	}
}
