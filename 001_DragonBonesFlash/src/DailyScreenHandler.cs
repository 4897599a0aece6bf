/*
 * Drives the daily screen. On start it applies any due daily resets through DailyManager and shows
 * the daily login popup if its flag is not 2. It then runs a coroutine that, once per second,
 * refreshes the saved network time label and the notification icons. The public Do methods are
 * button actions. Those that change daily state call checkNotifs afterwards, so the icons update
 * at once instead of on the next tick.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class DailyScreenHandler : MonoBehaviour
{
	private Text _lastOnline;

	private void Start()
	{
		// Runs before the flags are read below, so checkLogin and checkNotifs see the state after
		// any reset.
		DailyManager.Instance.CheckDailyResets();
		_lastOnline = base.gameObject.transform.Find("Last").GetComponent<Text>();
		StartCoroutine(this.clock());
		checkLogin();
		checkNotifs();
	}

	private void checkLogin()
	{
		if (DailyManager.Instance.DidDailyLogin != 2)
		{
			DailyManager.Instance.UpdateDailyLogin();
			DailyManager.Instance.PopupDailyLogin();
		}
	}

	private void checkNotifs()
	{
		if (DailyManager.Instance.DidDailyLogin != 2)
		{
			base.gameObject.transform.Find("DailyLogin").GetComponent<NotifIconHandler>().RemoveIcon();
			base.gameObject.transform.Find("DailyLogin").GetComponent<NotifIconHandler>().AddIcon();
		}
		else
		{
			base.gameObject.transform.Find("DailyLogin").GetComponent<NotifIconHandler>().RemoveIcon();
		}
		// The quests icon stays if any one of the three quest flags is not 2; it is removed only
		// when all three equal 2.
		if (DailyManager.Instance.DidDailyCollect != 2 || DailyManager.Instance.DidDailyEndless != 2 || DailyManager.Instance.DidDailyStory != 2)
		{
			base.gameObject.transform.Find("DailyQuests").GetComponent<NotifIconHandler>().RemoveIcon();
			base.gameObject.transform.Find("DailyQuests").GetComponent<NotifIconHandler>().AddIcon();
		}
		else
		{
			base.gameObject.transform.Find("DailyQuests").GetComponent<NotifIconHandler>().RemoveIcon();
		}
	}

	private IEnumerator clock()
	{
		while (base.gameObject != null)
		{
			_lastOnline.text = LocalizableText.getLocalTextAt("daily_last") + "\n" + DailyManager.Instance.GetNetworkTimeSaved();
			checkNotifs();
			yield return new WaitForSeconds(1f);
		}
	}

	public void DoNews()
	{
		GameObject popup = UnityEngine.Object.Instantiate(AssetManager.Instance.Load("NewsFeed/PopupNewsFeed"), Vector3.zero, default(Quaternion)) as GameObject;
		popup.transform.SetParent(GameObject.Find("CanvasTransition").transform, false);
		popup.GetComponent<PopupConfirmHandler>().SetCallBacks(null, null);
		popup.GetComponent<PopupConfirmHandler>().SetCancelOut(true);
	}

	public void DoWhatsNew()
	{
		base.gameObject.GetComponent<WhatsNew>().Popup();
	}

	public void DoLogins()
	{
		// Unlike checkLogin, this runs whatever value DidDailyLogin holds.
		DailyManager.Instance.UpdateDailyLogin();
		DailyManager.Instance.PopupDailyLogin();
		checkNotifs();
	}

	public void DoQuests()
	{
		DailyManager.Instance.PopupDailyQuests(true);
		checkNotifs();
	}

	public void DoRoullete()
	{
		DailyManager.Instance.RouletteShow();
		checkNotifs();
	}
}
