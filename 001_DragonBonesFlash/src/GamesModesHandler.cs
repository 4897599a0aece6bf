/*
 * Runs the game mode screen with three paid modes: endless, survival and boss rush. Start marks
 * survival unlocked in the save, then each check method greys and locks, or brightens and unlocks,
 * its slot button from the saved flags. When a mode is still locked, its Do method opens a confirm
 * popup whose confirm callback is the matching pay method. When the mode is unlocked, the Do
 * method goes straight to character selection. The pay methods spend coins through SaveManager
 * when the balance covers the price; otherwise they open the coin shop.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GamesModesHandler : MonoBehaviour
{
	private void Start()
	{
		// Written before checkSurvival runs, so that check reads survival as unlocked.
		SaveManager.Instance.SetSurvivalUnlocked(true);
		checkEndless();
		checkSurvival();
		checkBoss();
	}

	private void Update()
	{
	}

	public void DoCheckEndlessUnlock()
	{
		if (!SaveManager.Instance.GetEndlessUnlocked())
		{
			GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(AssetManager.Instance.Load("UI/Popup/PopupConfirm"), Vector3.zero, default(Quaternion));
			gameObject.transform.SetParent(GameObject.Find("CanvasTransition").transform, false);
			// Vector2 is a struct, so the size is copied, widened to 870 and written back;
			// changing the copy alone would not resize the popup image.
			Vector2 sizeDelta = gameObject.transform.Find("Image").GetComponent<RectTransform>().sizeDelta;
			sizeDelta.x = 870f;
			gameObject.transform.Find("Image").GetComponent<RectTransform>().sizeDelta = sizeDelta;
			gameObject.GetComponent<PopupConfirmHandler>().SetText(LocalizableText.getLocalTextAt("confirm_endlessbuy_title"), LocalizableText.getLocalTextAt("confirm_endlessbuy_mes"));
			// Only the confirm action is given; the second callback is null.
			gameObject.GetComponent<PopupConfirmHandler>().SetCallBacks(payEndlessUnlock, null);
			FeedbackManager.Instance.NotifWarning();
		}
		else
		{
			GameObject.Find("Main Camera").GetComponent<UISceneHandler>().StartEndlessCharSelect();
		}
	}

	private void payEndlessUnlock()
	{
		// The check is inclusive: 5000 coins unlock endless and leave 0, 7000 leave 2000, and 4999
		// change nothing and open the coin purchase screen instead.
		int num = SaveManager.Instance.GetCoins();
		if (num >= 5000)
		{
			SaveManager.Instance.SetEndlessUnlocked(true);
			SaveManager.Instance.AddCoins(-5000);
			// Unlike the unlocked path, which calls StartEndlessCharSelect, this sets the mode
			// here and loads the CharacterSelect scene directly.
			GameManager.Instance.Mode = GameMode.ENDLESS;
			GameObject.Find("Main Camera").GetComponent<UISceneHandler>().LoadNewSceneWithTransition("CharacterSelect");
		}
		else
		{
			GameObject.Find("Main Camera").GetComponent<UISceneHandler>().BuyCoins();
		}
	}

	private void checkEndless()
	{
		// The slot buttons are found by fixed hierarchy paths: ModeSlot1 is endless, ModeSlot2
		// survival and ModeSlot3 boss rush.
		GameObject button = base.gameObject.transform.Find("Scroll View/Viewport/Content/ModeSlot1/Button").gameObject;
		if (SaveManager.Instance.GetEndlessUnlocked())
		{
			// Unlocked buttons get all four channels at 255; locked ones use 64 for the first
			// three and 255 for the last, with the Lock child shown.
			GOMacros.SetColor(button, 255, 255, 255, 255);
			button.transform.Find("Lock").gameObject.SetActive(false);
			// The endless tutorial popup shows the first time endless is seen unlocked; setting
			// FirstEndless afterwards keeps it from showing again.
			if (!SaveManager.Instance.FirstEndless)
			{
				GameObject popup = (GameObject)UnityEngine.Object.Instantiate(AssetManager.Instance.Load("UI/Popup/PopupNotif"), Vector3.zero, default(Quaternion));
				popup.transform.SetParent(GameObject.Find("CanvasTransition").transform, false);
				popup.GetComponent<PopupConfirmHandler>().SetText(LocalizableText.getLocalTextAt("tutorial_endless"), LocalizableText.getLocalTextAt("tutorial_endless_mes"));
				popup.GetComponent<PopupConfirmHandler>().SetCallBacks(null, null);
				SaveManager.Instance.FirstEndless = true;
				FeedbackManager.Instance.NotifSuccess();
			}
		}
		else
		{
			GOMacros.SetColor(button, 64, 64, 64, 255);
			button.transform.Find("Lock").gameObject.SetActive(true);
		}
	}

	public void DoCheckBossRushUnlock()
	{
		if (!SaveManager.Instance.GetBossRushUnlocked())
		{
			GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(AssetManager.Instance.Load("UI/Popup/PopupConfirm"), Vector3.zero, default(Quaternion));
			gameObject.transform.SetParent(GameObject.Find("CanvasTransition").transform, false);
			Vector2 sizeDelta = gameObject.transform.Find("Image").GetComponent<RectTransform>().sizeDelta;
			sizeDelta.x = 870f;
			gameObject.transform.Find("Image").GetComponent<RectTransform>().sizeDelta = sizeDelta;
			gameObject.GetComponent<PopupConfirmHandler>().SetText(LocalizableText.getLocalTextAt("confirm_bossbuy_title"), LocalizableText.getLocalTextAt("confirm_bossbuy_mes"));
			gameObject.GetComponent<PopupConfirmHandler>().SetCallBacks(payBossRushUnlock, null);
			FeedbackManager.Instance.NotifWarning();
		}
		else
		{
			GameObject.Find("Main Camera").GetComponent<UISceneHandler>().StartBossCharSelect();
		}
	}

	private void payBossRushUnlock()
	{
		int num = SaveManager.Instance.GetCoins();
		// Boss rush costs 12000 coins; with 15000 the unlock is saved, 3000 remain and character
		// selection opens.
		if (num >= 12000)
		{
			SaveManager.Instance.SetBossRushUnlocked(true);
			SaveManager.Instance.AddCoins(-12000);
			GameObject.Find("Main Camera").GetComponent<UISceneHandler>().StartBossCharSelect();
		}
		else
		{
			GameObject.Find("Main Camera").GetComponent<UISceneHandler>().BuyCoins();
		}
	}

	private void checkBoss()
	{
		GameObject button = base.gameObject.transform.Find("Scroll View/Viewport/Content/ModeSlot3/Button").gameObject;
		if (SaveManager.Instance.GetBossRushUnlocked())
		{
			GOMacros.SetColor(button, 255, 255, 255, 255);
			button.transform.Find("Lock").gameObject.SetActive(false);
		}
		else
		{
			GOMacros.SetColor(button, 64, 64, 64, 255);
			button.transform.Find("Lock").gameObject.SetActive(true);
		}
	}

	public void DoCheckSurvivalUnlock()
	{
		if (!SaveManager.Instance.GetSurvivalUnlocked())
		{
			GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(AssetManager.Instance.Load("UI/Popup/PopupConfirm"), Vector3.zero, default(Quaternion));
			gameObject.transform.SetParent(GameObject.Find("CanvasTransition").transform, false);
			Vector2 sizeDelta = gameObject.transform.Find("Image").GetComponent<RectTransform>().sizeDelta;
			sizeDelta.x = 870f;
			gameObject.transform.Find("Image").GetComponent<RectTransform>().sizeDelta = sizeDelta;
			gameObject.GetComponent<PopupConfirmHandler>().SetText(LocalizableText.getLocalTextAt("confirm_bossbuy_title"), LocalizableText.getLocalTextAt("confirm_bossbuy_mes"));
			gameObject.GetComponent<PopupConfirmHandler>().SetCallBacks(paySurvivalUnlock, null);
			FeedbackManager.Instance.NotifWarning();
		}
		else
		{
			GameObject.Find("Main Camera").GetComponent<UISceneHandler>().StartSurvivalCharSelect();
		}
	}

	private void paySurvivalUnlock()
	{
		int num = SaveManager.Instance.GetCoins();
		// Survival uses the same 12000 price and the same steps as boss rush.
		if (num >= 12000)
		{
			SaveManager.Instance.SetSurvivalUnlocked(true);
			SaveManager.Instance.AddCoins(-12000);
			GameObject.Find("Main Camera").GetComponent<UISceneHandler>().StartSurvivalCharSelect();
		}
		else
		{
			GameObject.Find("Main Camera").GetComponent<UISceneHandler>().BuyCoins();
		}
	}

	private void checkSurvival()
	{
		GameObject button = base.gameObject.transform.Find("Scroll View/Viewport/Content/ModeSlot2/Button").gameObject;
		if (SaveManager.Instance.GetSurvivalUnlocked())
		{
			GOMacros.SetColor(button, 255, 255, 255, 255);
			button.transform.Find("Lock").gameObject.SetActive(false);
		}
		else
		{
			GOMacros.SetColor(button, 64, 64, 64, 255);
			button.transform.Find("Lock").gameObject.SetActive(true);
		}
	}
}
