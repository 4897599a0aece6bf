/*
 * Shows the three daily quests and pays 150 coins for each one newly completed. Each DailyManager
 * flag is read as 0 for not done, 1 for done but unpaid, and 2 for paid. updateQuest pays any
 * quest at 1, stores it back as 2, and restyles it. When some quest was paid this time, the popup
 * hides every other quest so it works as a reward notice. Otherwise it shows all quests and adds
 * coin-collection progress to quest 3.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class PopupDailyQuestsHandler : MonoBehaviour
{

    private List<int> _prizes;

    /// <summary>
    /// True when the popup opened with at least one unpaid completed quest.
    /// </summary>
    private bool _clearNotification;

    private void Start()
    {

        _prizes = new List<int>();
        _prizes.Add(150);
        _prizes.Add(150);
        _prizes.Add(150);

        // This must be worked out before the updateQuest calls below, because they turn each 1
        // into 2.
        _clearNotification = (DailyManager.Instance.DidDailyStory == 1 || DailyManager.Instance.DidDailyEndless == 1 || DailyManager.Instance.DidDailyCollect == 1);

        // Each flag is replaced by the return value, so a reward is paid once and saved as 2.
        DailyManager.Instance.DidDailyStory = updateQuest(1, DailyManager.Instance.DidDailyStory);
        DailyManager.Instance.DidDailyEndless = updateQuest(2, DailyManager.Instance.DidDailyEndless);
        DailyManager.Instance.DidDailyCollect = updateQuest(3, DailyManager.Instance.DidDailyCollect);

        if (!_clearNotification)
        {
            // After a 0.032 s delay, appends the progress toward 500 coins, capped at 500. For
            // example, 320 gives " 320/500." and 730 gives " 500/500.".
            LeanTween.delayedCall(gameObject, 0.032f, () =>
            {
                Text t = gameObject.transform.Find("Image").Find("Quests").Find("3").Find("Text").GetComponent<Text>();
                t.text = t.text + " " + Mathf.Min(DailyManager.Instance.CurrentCoins, 500) + "/500.";
            });
        }
    }

    // Update is called once per frame
    void Update()
    {
    }

    private int updateQuest(int quest, int cleared)
    {
        // Quest tiles are found by their number under "Image/Quests".
        GameObject btn = gameObject.transform.Find("Image/Quests/" + quest).gameObject;
        Image sprite = btn.GetComponent<Image>();
        Text text = btn.transform.Find("Coins").GetComponent<Text>();
        if (cleared > 0)
        {
            sprite.sprite = AssetManager.Instance.LoadSprite("UI/Version6/btn_level_container_yellow");
            text.text = LocalizableText.getLocalTextAt("button_done");
            if (cleared == 1)
            {
                // Marks this quest paid; the value returned below goes back into its DailyManager
                // flag.
                cleared = 2;
                // REWARD
                GameObject star = (GameObject)Instantiate(AssetManager.Instance.Load("Particles/GalakZ/StarPop"), new Vector3(0, 0, -20), new Quaternion());
                star.transform.SetParent(btn.transform, false);
                star.SetScale(1f, 1f, 1f);
                SaveManager.Instance.AddCoins(_prizes[quest - 1]);
                Camera.main.GetComponent<UISceneHandler>().UpdateCoins(_prizes[quest - 1]);
                AnalyticsManager.Instance.LogDailyQuest(quest - 1);
                FeedbackManager.Instance.NotifSuccess();
                RectTransform btnrect = btn.GetComponent<RectTransform>();

                // The paid quest's tile is moved to y 100 and its description is widened,
                // centered, and followed by the prize. The whole panel is set to 640x550 to fit
                // this notice layout.
                btnrect.anchoredPosition = new Vector2(0, 100);
                RectTransform texrect = btn.transform.Find("Text").GetComponent<RectTransform>();
                texrect.anchoredPosition = new Vector2(53, -150);

                texrect.sizeDelta = new Vector2(444, 140);
                Text textComp = texrect.GetComponent<Text>();
                textComp.alignment = TextAnchor.MiddleCenter;
                textComp.text = textComp.text + "\n\n+" + _prizes[quest-1] + " " + LocalizableText.getLocalTextAt("coins_suffix");

                RectTransform imgrect = gameObject.transform.Find("Image").GetComponent<RectTransform>();
                imgrect.sizeDelta = new Vector2(640, 550);
            }
            else if (_clearNotification)
            {
                btn.SetActive(false);
            }
        } else {
            sprite.sprite = AssetManager.Instance.LoadSprite ("UI/Version6/btn_level_container");
            text.text = "+" + _prizes[quest-1] + "\n" + LocalizableText.getLocalTextAt("coins_suffix");
            // Unfinished quests are hidden as well during a payout, and stay visible otherwise
            // with their prize shown.
            if (_clearNotification)
            {
                btn.SetActive(false);
            }
        }
        return cleared;
    }
}
