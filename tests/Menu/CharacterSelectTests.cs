// Character select: the aliens listed, one chosen and shown, unlocked and upgraded for coins, kept for the game; demo mode.
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class CharacterSelectTests
{
    /// <summary>
    /// Number of portrait buttons built for the scroller, Char0 to Char12.
    /// </summary>
    const int Aliens = 13;

    /// <summary>The CharacterSelect scene: the scroller with a portrait button per alien on a
    /// circular list, the play button and the display; Character Info and Upgrade Info, each with
    /// CharInfoHandler; the skip popup and the back and tutorial buttons.</summary>
    internal static CharacterScrollerHandler BuildCharacterSelect()
    {
        // Registers the prefabs the scene instantiates by path, each given just the components it
        // needs: none for the rate popup, an Image or a Text for the others.
        MainMenuScene.Prefab("UI/Popup/PopupRate", go => { });
        MainMenuScene.Prefab("UI/CoinSparks", go => go.AddComponent<Image>());
        MainMenuScene.Prefab("UI/CoinAnim", go => go.AddComponent<Image>());
        MainMenuScene.Prefab("UI/AlienTicket", go => go.AddComponent<Text>());
        var canvas = MainMenuScene.Common();
        // The skip popup starts hidden. Pressing UIStart later shows it.
        var popup = MainMenuScene.UI("Popup", canvas, typeof(SkipStageHandler));
        popup.SetActive(false);
        MainMenuScene.UI("Button", MainMenuScene.UI("UIBackButton", canvas), typeof(Image), typeof(Button));
        MainMenuScene.UI("UITutorial", canvas, typeof(Image), typeof(Button)).SetActive(false);

        var scrollerRoot = MainMenuScene.UI("Character Scroller", canvas);
        MainMenuScene.UI("PlayButton", scrollerRoot, typeof(Image), typeof(Button));
        foreach (var name in new[] { "Pod", "Glow", "Character Display" })
            MainMenuScene.UI(name, scrollerRoot, typeof(Image));
        var scrollView = MainMenuScene.UI("Scroll View", scrollerRoot);
        // The scroll view stays inactive until CharButtons is assigned. Unity does not wake
        // components on an inactive object, so the handler first runs with its buttons in place.
        scrollView.SetActive(false);
        var content = MainMenuScene.UI("Content", MainMenuScene.UI("Viewport", scrollView), typeof(ListPositionCtrl));
        var buttons = new GameObject[Aliens];
        for (int i = 0; i < Aliens; i++)
        {
            buttons[i] = MainMenuScene.UI("Char" + i, content, typeof(Image), typeof(Button));
            MainMenuScene.UI("Image", buttons[i], typeof(Image));
        }
        var scroller = scrollView.AddComponent<CharacterScrollerHandler>();
        scroller.CharButtons = buttons;
        scrollView.SetActive(true);

        var info = MainMenuScene.UI("Character Info", canvas);
        MainMenuScene.UI("Name", MainMenuScene.UI("NameBg", info), typeof(Text));
        MainMenuScene.UI("Description", info, typeof(Text));
        var image = MainMenuScene.UI("Image", info, typeof(Image));
        MainMenuScene.UI("UpgradesButton", image, typeof(Image), typeof(Button), typeof(NotifIconHandler));
        var unlock = MainMenuScene.UI("UnlockButton", image, typeof(Image), typeof(Button), typeof(NotifIconHandler));
        MainMenuScene.UI("Sector", unlock, typeof(Text));
        MainMenuScene.UI("Price", unlock, typeof(Text));
        MainMenuScene.UI("Soon", image, typeof(Image));
        info.AddComponent<CharInfoHandler>();

        var upgradeInfo = MainMenuScene.UI("Upgrade Info", canvas);
        MainMenuScene.UI("InfoButton", upgradeInfo, typeof(Image), typeof(Button));
        var upgradeView = MainMenuScene.UI("Scroll View", upgradeInfo, typeof(ScrollRect), typeof(EventTrigger));
        var upgrades = MainMenuScene.UI("Content", MainMenuScene.UI("Viewport", upgradeView));
        // Seven upgrade slots, each with a name, a description, a Unique marker, five level pips
        // named 1 to 5 and a buy button.
        for (int u = 0; u < 7; u++)
        {
            var slot = MainMenuScene.UI("Upgrade" + u, upgrades);
            MainMenuScene.UI("Name", slot, typeof(Text));
            MainMenuScene.UI("Description", slot, typeof(Text));
            MainMenuScene.UI("Image", slot, typeof(Image));
            var levels = MainMenuScene.UI("Levels", slot);
            MainMenuScene.UI("Unique", levels, typeof(Image));
            var bar = MainMenuScene.UI("Image", levels, typeof(Image));
            for (int l = 1; l <= 5; l++)
                MainMenuScene.UI("" + l, bar, typeof(Image));
            var buy = MainMenuScene.UI("BuyUpgrade", slot, typeof(Image), typeof(Button));
            MainMenuScene.UI("Text", buy, typeof(Text));
            MainMenuScene.UI("Max", buy, typeof(Text));
            MainMenuScene.UI("Image", buy, typeof(Image));
        }
        upgradeView.AddComponent<CarouselFilmLayer>();
        upgradeInfo.AddComponent<CharInfoHandler>();
        return scroller;
    }

    internal static CharInfoHandler Info(string name)
    {
        return GameObject.Find("Canvas/" + name).GetComponent<CharInfoHandler>();
    }

    internal static void Confirm()
    {
        // One frame is stepped so the confirm popup is open, then it is accepted, and the method
        // waits up to 60 frames for it to close.
        Engine.Step();
        MainMenuScene.OpenPopup("PopupConfirm").OnConfirm();
        Frames.RunUntil(() => MainMenuScene.OpenPopup("PopupConfirm") == null, 60);
    }

    [Fact]
    public void ALockedAlienIsChosenUnlockedAndUpgradedForCoinsAndKeptForTheGame()
    {
        FreshGame.Start("CharacterSelect");
        // The last selection is a static field, so it is reset here to start on alien 0.
        CharacterScrollerHandler.LastSelectedChar = 0;
        SaveManager.Instance.AddCoins(2000);
        SaveManager.Instance.AddTicketsAlien(2, 1);
        var scroller = BuildCharacterSelect();
        Engine.Step();
        // A child named "?" marks a locked alien: alien 1 has one and alien 0 does not.
        Assert.NotNull(GameObject.Find("Canvas/Character Scroller/Scroll View/Viewport/Content/Char1/?"));
        Assert.Null(GameObject.Find("Canvas/Character Scroller/Scroll View/Viewport/Content/Char0/?"));
        Assert.Equal(SaveManager.Instance.CharData[0].name, MainMenuScene.Text("Canvas/Character Info/NameBg/Name"));
        var ring = GameObject.Find("Canvas/Character Scroller/Scroll View/Viewport/Content").GetComponent<ListPositionCtrl>();
        // Waits up to 60 frames for the circular list to settle with content ID 3 centred.
        Frames.RunUntil(() => ring.centeredContentID == 3, 60);

        scroller.ButtonSelect(1);
        Assert.Equal(1, GameManager.Instance.GetStarter());
        Assert.Equal(SaveManager.Instance.CharData[1].name, MainMenuScene.Text("Canvas/Character Info/NameBg/Name"));
        // Choosing locked alien 1 makes it the starter and shows its unlock price of 500, but
        // leaves Play disabled.
        Assert.Equal("500", MainMenuScene.Text("Canvas/Character Info/Image/UnlockButton/Price"));
        Assert.False(GameObject.Find("Canvas/Character Scroller/PlayButton").GetComponent<Button>().interactable);

        Info("Character Info").DoUnlockWithConfirm();
        Confirm();
        Assert.True(SaveManager.Instance.GetUnitUnlocked(1));
        // The unlock costs 500 of the 2000 coins, and the next alien's price goes above 500.
        Assert.Equal(1500, SaveManager.Instance.GetCoins());
        Assert.True(SaveManager.Instance.GetAlienPrice() > 500);
        Assert.True(GameObject.Find("Canvas/Character Scroller/PlayButton").GetComponent<Button>().interactable);
        Assert.True(GameObject.Find("Canvas/Character Info/Image/UpgradesButton").activeSelf);
        Engine.Step();
        Assert.Null(GameObject.Find("Canvas/Character Scroller/Scroll View/Viewport/Content/Char1/?"));
        var content = GameObject.Find("Canvas/Character Scroller/Scroll View/Viewport/Content").transform;
        // After one frame alien 1 loses its "?". Alien 2 shows one AlienTicket from the ticket
        // added above, and alien 3 is still locked.
        Assert.Single(content.Find("Char2/Image").Cast<Transform>(), t => t.name.StartsWith("AlienTicket"));
        Assert.Single(content.Find("Char3").Cast<Transform>(), t => t.name == "?");

        scroller.DoUpgrade();
        var upgrade = SaveManager.Instance.CharData[1].upgrades[0];
        // The first level of an upgrade costs 100 unless the upgrade is unique, when its own price
        // applies.
        int price = upgrade.unique ? upgrade.price : 100;
        Assert.Equal(upgrade.name, MainMenuScene.Text("Canvas/Upgrade Info/Scroll View/Viewport/Content/Upgrade0/Name"));
        Info("Upgrade Info").DoUpgradeUnitSlot(0);
        Assert.Equal(1, SaveManager.Instance.GetUpgradeForUnit(1, 0));
        Assert.Equal(1500 - price, SaveManager.Instance.GetCoins());

        Rewired.ReInput.players.GetPlayer(0).SetButton("UIStart", true);
        Engine.Step();
        Rewired.ReInput.players.GetPlayer(0).SetButton("UIStart", false);
        Assert.True(GameObject.Find("Canvas/Popup").activeSelf);
    }

    [Fact]
    public void DemoModeHidesBackAndShopAndSendsTheMenuToCharacterSelect()
    {
        FreshGame.Start("CharacterSelect");
        CharacterScrollerHandler.LastSelectedChar = 0;
        // The demo flag is static and is set before the scene is built, so the scene comes up in
        // demo mode.
        SaveManager.WebDemoMode = true;
        BuildCharacterSelect();
        Engine.Step();
        Assert.False(GameObject.Find("Canvas/UIBackButton").activeSelf);
        Assert.True(GameObject.Find("Canvas/UITutorial").activeSelf);
        Assert.False(GameObject.Find("Canvas/UICoins/BuyCoins").activeSelf);
        // With the buy button hidden the coin counter is moved to an x of -152.
        Assert.Equal(-152f, GameObject.Find("Canvas/UICoins").GetComponent<RectTransform>().anchoredPosition.x);

        var scene = Camera.main.GetComponent<UISceneHandler>();
        scene.BuyCoins();
        Assert.Null(GameObject.Find("CanvasTransition/PopupShop(Clone)"));
        // In demo mode a request for the menu still ends in CharacterSelect once the old canvas is
        // gone.
        scene.LoadNewSceneWithTransition("MainMenu");
        Frames.RunUntil(() => GameObject.Find("Canvas") == null, 120);
        Assert.Equal("CharacterSelect", SceneManager.GetActiveScene().name);
    }
}
