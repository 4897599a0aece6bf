/*
 * Drives a character's info panel and its upgrade rows, reading and writing unlock, ticket,
 * upgrade and coin state through SaveManager. SetInfo shows name, description and the play, unlock
 * and upgrade buttons for a character index; SetUpgrades paints that character's upgrade rows. The
 * purchase and reset methods change saved state and then call SetInfo or SetUpgrades again to
 * repaint. _currentIndex is the shared state: purchases and resets act on the character last
 * stored there, so SetInfo or SetUpgrades must run first. Every UI object is found by hierarchy
 * path on each call, so those paths must exist in the scene.
 */
using UnityEngine;
using UnityEngine.UI;

public class CharInfoHandler : MonoBehaviour
{
    /// <summary>
    /// Index of the character that purchases and resets act on. It stays 0 until SetInfo or
    /// SetUpgrades stores an index, and SetInfo leaves it unchanged for a classified character.
    /// </summary>
    private int _currentIndex;
    /// <summary>
    /// Its IsUpgrades and IsInfo flags decide where UISelector navigation points, and SetUpgrades
    /// calls its DoCharSelect.
    /// </summary>
    private CharacterScrollerHandler _charScroll;

    private void Awake()
    {
        // Resolved in Awake, which runs before any Start, so it is already set when other objects
        // call in from their Start methods.
        _charScroll = GameObject.Find("Canvas/Character Scroller/Scroll View").GetComponent<CharacterScrollerHandler>();
    }

    private void Start()
    {
        // Passes a change of zero, the same call that DoUpgradeUnitSlot makes with the amount
        // spent after a purchase.
        Camera.main.GetComponent<UISceneHandler>().UpdateCoins(0);
    }

    private void Update()
    {
    }

    public void SetInfo(int index)
    {
        // Does nothing unless this object has NameBg and Description children; _currentIndex is
        // then left unchanged too.
        if (gameObject.transform.Find("NameBg") && gameObject.transform.Find("Description"))
        {
            Text name = gameObject.transform.Find("NameBg/Name").GetComponent<Text>();
            Text description = gameObject.transform.Find("Description").gameObject.GetComponent<Text>();
            GameObject upgradeButton = GameObject.Find("Canvas/Character Info/Image/UpgradesButton").gameObject;
            GameObject upgradeInfo = GameObject.Find("Canvas/Upgrade Info/InfoButton").gameObject;
            GameObject playButton = GameObject.Find("Canvas/Character Scroller/PlayButton").gameObject;
            GameObject unlockButton = GameObject.Find("Canvas/Character Info/Image/UnlockButton").gameObject;
            GameObject soon = GameObject.Find("Canvas/Character Info/Image/Soon").gameObject;
            GameObject coins = GameObject.Find("Canvas/UICoins/BuyCoins");

            // The range check comes first, so CharacterAvailable is only reached for indexes
            // inside CharData. A character is shown when it is available, already unlocked, or
            // holds at least one alien ticket.
            bool characterAvailable = (index < SaveManager.Instance.CharData.Count && SaveManager.CharacterAvailable(index));
            characterAvailable = (characterAvailable || SaveManager.Instance.GetUnitUnlocked(index));
            characterAvailable = (characterAvailable || SaveManager.Instance.GetTicketsAlien(index)>0);

            if (characterAvailable)
            {
                SaveManager.CharacterData charData = SaveManager.Instance.CharData[index];
                int alienPrice = SaveManager.Instance.GetAlienPrice();

                name.text = charData.name;
                description.text = charData.description;
                description.resizeTextForBestFit = true;
                description.resizeTextMinSize = 14;
                description.resizeTextMaxSize = 24;

                // && binds tighter than ||, so this reads (unlocked && available) || tickets > 0.
                // Example: an available character that is not unlocked but has 2 tickets is
                // playable.
                if (SaveManager.Instance.GetUnitUnlocked(index) && SaveManager.CharacterAvailable(index)
                    || SaveManager.Instance.GetTicketsAlien(index) > 0)
                {
                    upgradeButton.SetActive(true);
                    playButton.GetComponent<Button>().interactable = true;
                    playButton.GetComponent<Image>().color = Color.white;
                    unlockButton.SetActive(false);

                    if (soon != null)
                    {
                        soon.SetActive(false);
                    }

                    // Play's right neighbour and the coin button's down neighbour point at
                    // whichever panel _charScroll reports open; with neither flag set, navigation
                    // is left as it was.
                    if (_charScroll.IsUpgrades)
                    {
                        UISelector.Instance.SetNavRight(playButton, upgradeInfo, true);
                        UISelector.Instance.SetNavDown(coins, upgradeInfo, false);
                    }
                    else if (_charScroll.IsInfo)
                    {
                        UISelector.Instance.SetNavRight(playButton, upgradeButton, true);
                        UISelector.Instance.SetNavDown(coins, upgradeButton, false);
                    }
                }
                else
                {
                    upgradeButton.SetActive(false);
                    playButton.GetComponent<Button>().interactable = false;
                    playButton.GetComponent<Image>().color = Color.gray;

                    // An available character that can't be played yet gets the unlock button with
                    // the current alien price; otherwise the Soon marker is shown.
                    if (SaveManager.CharacterAvailable(index))
                    {
                        unlockButton.SetActive(true);
                        soon.SetActive(false);

                        UISelector.Instance.SetNavRight(playButton, unlockButton, true);
                        UISelector.Instance.SetNavDown(coins, unlockButton, false);

                        // Example: index 3 with 10 sectors gives the char_complete text followed
                        // by 3; an index beyond the sector count leaves the label empty.
                        if (index <= SagaMapManager.Instance.Sectors.Count)
                        {
                            unlockButton.transform.Find("Sector").GetComponent<Text>().text = LocalizableText.getLocalTextAt("char_complete") + index;
                        }
                        else
                        {
                            unlockButton.transform.Find("Sector").GetComponent<Text>().text = "";
                        }

                        unlockButton.transform.Find("Price").GetComponent<Text>().text = "" + alienPrice;

                        // The notification icon is always removed first, and added back only when
                        // the alien price equals 500 and the coins cover it.
                        if (SaveManager.Instance.GetAlienPrice() == 500 && SaveManager.Instance.GetAlienPrice() <= SaveManager.Instance.GetCoins())
                        {
                            GameObject.Find("UnlockButton").GetComponent<NotifIconHandler>().RemoveIcon();
                            GameObject.Find("UnlockButton").GetComponent<NotifIconHandler>().AddIcon();
                        }
                        else
                        {
                            GameObject.Find("UnlockButton").GetComponent<NotifIconHandler>().RemoveIcon();
                        }
                    }
                    else
                    {
                        unlockButton.SetActive(false);
                        soon.SetActive(true);
                    }
                }

                // Stored only for characters that can be shown, so later unlock and upgrade calls
                // target the last such character.
                _currentIndex = index;
            }
            else
            {
                // A classified character shows placeholder text with play disabled and both the
                // upgrade and unlock buttons hidden.
                name.text = "???";
                description.text = LocalizableText.getLocalTextAt("char_classified");
                upgradeButton.SetActive(false);
                playButton.GetComponent<Button>().interactable = false;
                playButton.GetComponent<Image>().color = Color.gray;
                unlockButton.SetActive(false);
            }
        }
    }

    public void ResetUpgrades()
    {
        // Resets upgrade slots 0 through 6 of the current character, then marks it locked before
        // repainting the rows.
        SaveManager.Instance.ResetUpgradeForUnit(_currentIndex, 0);
        SaveManager.Instance.ResetUpgradeForUnit(_currentIndex, 1);
        SaveManager.Instance.ResetUpgradeForUnit(_currentIndex, 2);
        SaveManager.Instance.ResetUpgradeForUnit(_currentIndex, 3);
        SaveManager.Instance.ResetUpgradeForUnit(_currentIndex, 4);
        SaveManager.Instance.ResetUpgradeForUnit(_currentIndex, 5);
        SaveManager.Instance.ResetUpgradeForUnit(_currentIndex, 6);
        SaveManager.Instance.SetUnitUnlocked(_currentIndex, false);
        // Runs while the character is still locked. Without tickets, SetUpgrades therefore goes
        // back to character selection before the demo branch below unlocks it again.
        SetUpgrades(_currentIndex);

        if (SaveManager.WebDemoMode)
        {
            // In web demo mode the coin total is lowered by 999999 and raised by 2000, and the
            // character is left unlocked.
            SaveManager.Instance.AddCoins(-999999);
            SaveManager.Instance.AddCoins(2000);
            SaveManager.Instance.SetUnitUnlocked(_currentIndex, true);
        }

        CharacterScrollerHandler cScroll = GameObject.Find("Canvas").transform.Find("Character Scroller/Scroll View").gameObject.GetComponent<CharacterScrollerHandler>();
        // Refreshes the character scroller so it reflects the changed unlock state.
        cScroll.UpdateLocked();
    }

    /// <summary>
    /// Tier price for buying the next level from the given level: 0 → 100, 1 → 300, 2 → 700, 3 →
    /// 1500, 4 → 2500. Level 5 or a negative level is outside the array and throws, so callers
    /// check for the maximum before calling.
    /// </summary>
    private int getUpgradePrice(int level)
    {
        int[] prices = new int[] { 100, 300, 700, 1500, 2500 };
        return prices[level];
    }

    public void SetUpgrades(int index)
    {
        GameObject playButton = GameObject.Find("Canvas/Character Scroller/PlayButton").gameObject;
        GameObject upgradeInfo = GameObject.Find("Canvas/Upgrade Info/InfoButton").gameObject;
        GameObject upgradeButton = GameObject.Find("Canvas/Character Info/Image/UpgradesButton").gameObject;
        GameObject unlockButton = GameObject.Find("Canvas/Character Info/Image/UnlockButton").gameObject;
        GameObject coins = GameObject.Find("Canvas/UICoins/BuyCoins");

        // Unless the character is both available and unlocked, or holds a ticket, no rows are
        // painted; the scroller goes back to character selection and navigation points at the
        // unlock button.
        if ((!SaveManager.CharacterAvailable(index) || !SaveManager.Instance.GetUnitUnlocked(index))
            && SaveManager.Instance.GetTicketsAlien(index)<=0)
        {
            _charScroll.DoCharSelect();
            UISelector.Instance.SetNavRight(playButton, unlockButton, true);
            UISelector.Instance.SetNavDown(coins, unlockButton, true);
        }
        else
        {
            // Returns early when this object has no Scroll View child, which also leaves
            // _currentIndex unchanged.
            if (gameObject.transform.Find("Scroll View") == null)
                return;

            // The row list scrolls back to the first row only when the character changes, so
            // repainting the same character keeps the scroll position.
            if (_currentIndex != index)
                gameObject.transform.Find("Scroll View").gameObject.GetComponent<CarouselFilmLayer>().SnapToIndex(0);
            _currentIndex = index;

            SaveManager.CharacterData charData = SaveManager.Instance.CharData[_currentIndex];

            if ((SaveManager.CharacterAvailable(_currentIndex) || SaveManager.Instance.GetUnitUnlocked(_currentIndex))||SaveManager.Instance.GetTicketsAlien(_currentIndex) > 0)
            {
                foreach (SaveManager.UpgradeData data in charData.upgrades)
                {
                    // Rows are matched by name, e.g. data.index 6 finds Upgrade6, the row that the
                    // navigation below targets.
                    GameObject upgrade = gameObject.transform.Find("Scroll View/Viewport/Content/Upgrade" + data.index).gameObject;
                    upgrade.transform.Find("Name").gameObject.GetComponent<Text>().text = data.name;
                    upgrade.transform.Find("Description").gameObject.GetComponent<Text>().text = data.description;
                    upgrade.transform.Find("Image").gameObject.GetComponent<Image>().sprite = Resources.Load<Sprite>(data.icon);
                    upgrade.transform.Find("Image").gameObject.GetComponent<Image>().SetNativeSize();

                    int level = SaveManager.Instance.GetUpgradeForUnit(_currentIndex, data.index);

                    // Clamped so that at most five level pips are filled.
                    level = Mathf.Min(level,5);

                    if (!data.unique)
                    {
                        upgrade.transform.Find("Levels/Image").gameObject.SetActive(true);
                        upgrade.transform.Find("Levels/Image/1").gameObject.SetActive(true);
                        upgrade.transform.Find("Levels/Image/2").gameObject.SetActive(true);
                        upgrade.transform.Find("Levels/Image/3").gameObject.SetActive(true);
                        upgrade.transform.Find("Levels/Image/4").gameObject.SetActive(true);
                        upgrade.transform.Find("Levels/Image/5").gameObject.SetActive(true);

                        // Pips 1..level get the full sprite and the rest get the empty one; e.g.
                        // level 2 fills pips 1–2 and empties 3–5, and level 0 empties all five.
                        for (int levelC = 1; levelC < level + 1; levelC++)
                        {
                            upgrade.transform.Find("Levels/Image").Find("" + levelC).gameObject.GetComponent<Image>().sprite = Resources.Load<Sprite>("UI/Version6/ui_progress_bar");
                        }
                        for (int levelC = level + 1; levelC < 6; levelC++)
                        {
                            upgrade.transform.Find("Levels/Image").Find("" + levelC).gameObject.GetComponent<Image>().sprite = Resources.Load<Sprite>("UI/Version6/ui_progress_bar_empty");
                        }

                        upgrade.transform.Find("Levels/Unique").gameObject.SetActive(false);
                    }
                    else
                    {

                        upgrade.transform.Find("Levels/Unique").gameObject.SetActive(true);
                        upgrade.transform.Find("Levels/Image").gameObject.SetActive(false);
                    }

                    int price = data.price;
                    GameObject buyButton = upgrade.transform.Find("BuyUpgrade").gameObject;

                    if (SaveManager.Instance.GetUnitUnlocked(_currentIndex) || SaveManager.Instance.GetTicketsAlien(_currentIndex) > 0)
                    {
                        buyButton.transform.Find("Text").gameObject.GetComponent<Text>().text = price.ToString();

                        // Treated as maxed when a unique upgrade has been bought once or a tiered
                        // one reaches level 5; the price and icon are then swapped for the
                        // localized max label and the max sprite.
                        if ((data.unique && level > 0) || (!data.unique && level > 4))
                        {
                            buyButton.transform.Find("Max").gameObject.GetComponent<Text>().text = LocalizableText.getLocalTextAt("char_max");
                            buyButton.SetActive(true);
                            GOMacros.SetColor(buyButton, 255, 255, 255, 255);
                            buyButton.transform.Find("Max").gameObject.SetActive(true);
                            buyButton.transform.Find("Text").gameObject.SetActive(false);
                            buyButton.transform.Find("Image").gameObject.SetActive(false);
                            buyButton.GetComponent<Image>().sprite = AssetManager.Instance.LoadSprite("UI/Version6/btn_upgrade_max");
                        }
                        else
                        {
                            buyButton.SetActive(true);
                            GOMacros.SetColor(buyButton, 255, 255, 255, 255);
                            buyButton.transform.Find("Max").gameObject.SetActive(false);
                            buyButton.transform.Find("Text").gameObject.SetActive(true);
                            buyButton.transform.Find("Image").gameObject.SetActive(true);
                            buyButton.GetComponent<Image>().sprite = AssetManager.Instance.LoadSprite("UI/Version6/btn_upgrade");

                            // Tiered upgrades replace the data.price text set above with the tier
                            // price, e.g. level 3 shows 1500; unique upgrades keep data.price.
                            if (!data.unique)
                            {
                                buyButton.transform.Find("Text").gameObject.GetComponent<Text>().text = getUpgradePrice(level).ToString();
                            }
                        }
                    }
                    else
                    {
                        buyButton.transform.Find("Max").gameObject.GetComponent<Text>().text = LocalizableText.getLocalTextAt("char_unlock");
                        buyButton.SetActive(true);
                        GOMacros.SetColor(buyButton, 255, 255, 255, 255);
                        buyButton.transform.Find("Max").gameObject.SetActive(true);
                        buyButton.transform.Find("Text").gameObject.SetActive(false);
                        buyButton.transform.Find("Image").gameObject.SetActive(false);
                    }
                }
            }
            else
            {
                foreach (SaveManager.UpgradeData data in charData.upgrades)
                {
                    GameObject upgrade = gameObject.transform.Find("Scroll View/Viewport/Content/Upgrade" + data.index).gameObject;
                    upgrade.transform.Find("Name").gameObject.GetComponent<Text>().text = "???";
                    upgrade.transform.Find("Description").gameObject.GetComponent<Text>().text = LocalizableText.getLocalTextAt("char_classified");
                    upgrade.transform.Find("Image").gameObject.GetComponent<Image>().sprite = Resources.Load<Sprite>("UI/Version6/img_help");
                    upgrade.transform.Find("Image").gameObject.GetComponent<Image>().SetNativeSize();

                    int level = SaveManager.Instance.GetUpgradeForUnit(_currentIndex, data.index);

                    level = Mathf.Min(level, 5);

                    upgrade.transform.Find("Levels/Unique").gameObject.SetActive(false);
                    upgrade.transform.Find("Levels/Image").gameObject.SetActive(false);
                    int price = data.price;
                    GameObject buyButton = upgrade.transform.Find("BuyUpgrade").gameObject;
                    buyButton.SetActive(false);
                }
            }

            // When the upgrades panel is open, moving down from the coin button goes to the
            // Upgrade6 buy button; otherwise the upgrade button is the target.
            if (_charScroll.IsUpgrades)
            {
                UISelector.Instance.SetNavRight(playButton, upgradeInfo, true);
                UISelector.Instance.SetNavDown(coins, GameObject.Find("Canvas/Upgrade Info/Scroll View/Viewport/Content/Upgrade6/BuyUpgrade"), false);
            }
            else if (_charScroll.IsInfo)
            {
                UISelector.Instance.SetNavRight(playButton, upgradeButton, true);
                UISelector.Instance.SetNavDown(coins, upgradeButton, false);
            }
        }
    }

    /// <summary>
    /// index is an upgrade slot of the current character, not a character index. A locked character
    /// opens the unlock confirmation instead, even if it holds tickets.
    /// </summary>
    public void DoUpgradeUnitSlot(int index)
    {
        if (!SaveManager.Instance.GetUnitUnlocked(_currentIndex))
        {
            DoUnlockWithConfirm();
        }
        else
        {
            int level = SaveManager.Instance.GetUpgradeForUnit(_currentIndex, index);
            int coins = SaveManager.Instance.GetCoins();
            SaveManager.CharacterData charData = SaveManager.Instance.CharData[_currentIndex];
            // Looks up the upgrade by its position in charData.upgrades.
            SaveManager.UpgradeData upgradeData = SaveManager.Instance.CharData[_currentIndex].upgrades[index];

            // Despite its name, this is true when the upgrade is already at its maximum (a unique
            // one bought once, or a tiered one at level 5), and the method then returns without
            // charging.
            bool statusCanUpgrade = (upgradeData.unique && level > 0) || (!upgradeData.unique && level == 5);
            if (statusCanUpgrade)
            {
                // can't upgrade max level
                return;
            }

            // The tier price is read before the unique check. Unique upgrades reach this line only
            // at level 0, so the lookup stays in range before data.price replaces it. Example: a
            // tiered upgrade at level 1 costs 300; with 250 coins, the coin shop opens.
            int levelTarget = getUpgradePrice(level);
            if (upgradeData.unique)
            {
                levelTarget = upgradeData.price;
            }

            if (coins >= levelTarget)
            {
                // The level is saved before the coins are deducted, and the analytics entry
                // records the new level, level + 1, with the price paid.
                SaveManager.Instance.AddUpgradeForUnit(_currentIndex, index);
                SaveManager.Instance.AddCoins(-levelTarget);
                AnalyticsManager.Instance.LogAlienBuy(charData.name, false, upgradeData.name, level + 1, levelTarget);
                Camera.main.GetComponent<UISceneHandler>().UpdateCoins(-levelTarget);
                // Repaints the rows, so the pips and price show the new level.
                SetUpgrades(_currentIndex);
            }
            else
            {
                GameObject.Find("Main Camera").GetComponent<UISceneHandler>().BuyCoins();
            }
        }
    }

    public void DoUnlockWithConfirm()
    {
        SaveManager.CharacterData charData = SaveManager.Instance.CharData[_currentIndex];
        int alienPrice = SaveManager.Instance.GetAlienPrice();
        // The confirmation popup is created here; it sits under CanvasTransition with
        // worldPositionStays false so it keeps its canvas-local layout.
        GameObject _confirm = (GameObject)Instantiate(AssetManager.Instance.Load("UI/Popup/PopupConfirm"), Vector3.zero, new Quaternion());
        _confirm.transform.SetParent(GameObject.Find("CanvasTransition").transform, false);
        _confirm.GetComponent<PopupConfirmHandler>().SetText(LocalizableText.getLocalTextAt("confirm_alienbuy_title"),
                                                                       LocalizableText.getLocalTextAt("confirm_alienbuy_mes1") + alienPrice + LocalizableText.getLocalTextAt("confirm_alienbuy_mes2"));
        // Confirming calls doBuyUnitUnlock. No callback is given for the other choice.
        _confirm.GetComponent<PopupConfirmHandler>().SetCallBacks(doBuyUnitUnlock, null);
        FeedbackManager.Instance.NotifWarning();
    }

    /// <summary>
    /// The popup does not check funds, so affordability is tested here when the confirm callback
    /// runs. If coins fall short, the coin shop opens instead.
    /// </summary>
    public void doBuyUnitUnlock()
    {
        Debug.Log("UNLOCKING " + _currentIndex);
        int coins = SaveManager.Instance.GetCoins();
        SaveManager.CharacterData charData = SaveManager.Instance.CharData[_currentIndex];
        int alienPrice = SaveManager.Instance.GetAlienPrice();

        if (coins >= alienPrice)
        {
            AnalyticsManager.Instance.LogAlienBuy(charData.name, true, "Unlock", 1, alienPrice);
            // After the unlock is saved, SetInfo and SetUpgrades repaint both panels, then the
            // scroller updates its locked state.
            SaveManager.Instance.BuyAlienUnlock();
            SaveManager.Instance.SetUnitUnlocked(_currentIndex, true);
            SetInfo(_currentIndex);
            SetUpgrades(_currentIndex);
            CharacterScrollerHandler cScroll = GameObject.Find("Canvas").transform.Find("Character Scroller/Scroll View").gameObject.GetComponent<CharacterScrollerHandler>();
            cScroll.UpdateLocked();
        }
        else
        {
            GameObject.Find("Main Camera").GetComponent<UISceneHandler>().BuyCoins();
        }
    }
    
    /// <summary>
    /// Unlike SetUpgrades, this method does not check for the Scroll View child, so that child must
    /// exist.
    /// </summary>
    public void DoSnapFirst()
    {
        gameObject.transform.Find("Scroll View").gameObject.GetComponent<CarouselFilmLayer>().SnapToIndex(0);
    }
}
