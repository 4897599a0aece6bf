/*
 * Shows the seven-day daily login calendar and pays out the current day's coin prize once. Start
 * maps the running login count onto a day from 1 to 7. updateDays marks earlier days as done and
 * later days with their prize. The current day gets the reward when DailyManager.DidDailyLogin
 * flags it as pending.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class PopupDailyLoginHandler : MonoBehaviour {

	List<int> _prizes;

	void Start () {

		// Prize for day d is _prizes[d-1], rising from 150 on day 1 to 750 on day 7.
		_prizes = new List<int>();
		_prizes.Add(150);
		_prizes.Add(250);
		_prizes.Add(350);
		_prizes.Add(450);
		_prizes.Add(550);
		_prizes.Add(650);
		_prizes.Add(750);

		int current = DailyManager.Instance.CurrentLogins;
		// Wraps counts above 7 back into the week: 9 logins becomes day 2 and 14 becomes day 7.
		// Counts of 7 or less are used as they are.
		while (current > 7) {
			current -= 7;
		}
		updateDays(current);
	}

	// Update is called once per frame
	void Update () {

	}

	private void updateDays (int current) {
		for (int i = 1; i < 8; i++) {
			if (i < current) {
				updateIcon(i, 0, 0);
			} else if (i == current) {
				// The reward flag is passed in and replaced by what updateIcon returns, so a
				// pending reward (1) is stored as claimed (2) and cannot pay twice.
				DailyManager.Instance.DidDailyLogin = updateIcon(i, 1, DailyManager.Instance.DidDailyLogin);
			} else {
				updateIcon(i, 2, 0);
			}
		}
	}

	/// <summary>
	/// The state argument is 0 for a past day, 1 for today, and anything else for a future day. The
	/// return value is recent, changed from 1 to 2 only when today's reward is granted here.
	/// </summary>
	private int updateIcon (int day, int state, int recent) {
		// Looks up the day tile by its number under "Image/Days".
		GameObject btn = gameObject.transform.Find("Image").Find("Days").Find(day.ToString()).gameObject;
		Image sprite = btn.GetComponent<Image>();
		Text text = btn.transform.Find("Coins").GetComponent<Text>();
		if (state == 0) {
			sprite.sprite = AssetManager.Instance.LoadSprite ("UI/Version6/btn_level_container_gray");
			text.text = LocalizableText.getLocalTextAt("button_done");
		} else if (state == 1) {
			sprite.sprite = AssetManager.Instance.LoadSprite ("UI/Version6/btn_level_container_yellow");
			text.text = LocalizableText.getLocalTextAt("button_done");
			if (recent == 1) {
				// Granting on day 3, for example, adds 350 coins, refreshes the coin display by
				// that amount, plays a star effect, and shows "+350" on the tile.
				recent = 2;
				// REWARD
				GameObject star = (GameObject)Instantiate(AssetManager.Instance.Load("Particles/GalakZ/StarPop"), new Vector3(0, 0, -20), new Quaternion());
				star.transform.SetParent (btn.transform, false);
				star.SetScale(1f, 1f, 1f);
				text.text = "+" + _prizes[day-1] + "\n" + LocalizableText.getLocalTextAt("coins_suffix");
				SaveManager.Instance.AddCoins(_prizes[day-1]);
                Camera.main.GetComponent<UISceneHandler>().UpdateCoins(_prizes[day-1]);
				AnalyticsManager.Instance.LogDailyLogin(DailyManager.Instance.CurrentLogins);
				FeedbackManager.Instance.NotifSuccess();
				Debug.Log("DAY " + (day-1) + " PRIZE " + _prizes[day-1]);
			}
		} else {
			sprite.sprite = AssetManager.Instance.LoadSprite ("UI/Version6/btn_level_container");
			text.text = "+" + _prizes[day-1] + "\n" + LocalizableText.getLocalTextAt("coins_suffix");
		}
		// For past and future days recent is 0 on the way in, so 0 is returned.
		return recent;
	}
}
