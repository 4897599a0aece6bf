// The rewarded-ad jobs: the free-coins button, the half-hour ad and the multi-ad popup, through
// AppAds and its Fuse and Unity Ads handlers on the stand-ins; then the branches they rest on.
using System;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Xunit;

public class AdTests
{
    [Fact]
    public void MultiAdPopupOpensOnItsOwnPlaysThreeVideosAndPays400AsAdsCoins()
    {
        using (var scene = new AdScene())
        {
            new GameObject("MultiAds").AddComponent<AdMultipleOnce>();
            Frames.RunUntil(() => scene.Popups("PopupMultipleAds").Count == 1, 150);
            Engine.Step();
            GameObject popup = scene.Popups("PopupMultipleAds")[0];
            int coins = SaveManager.Instance.GetCoins();

            popup.GetComponent<AdMultiple>().DoTryMultipleAds(3);
            Assert.True(popup.transform.Find("Spinner").gameObject.activeSelf);
            Frames.RunUntil(() => popup == null);

            Assert.Equal(coins + 400, SaveManager.Instance.GetCoins());
            Assert.Equal(3, FuseSDK.Shown.Count);
            Assert.Contains("event Coins From Game Mode > Ads > 0 > 400", scene.Analytics.Hits);
            Assert.Contains(scene.Analytics.Hits, h => h.StartsWith("event Daily Activity ") && h.EndsWith(" > Coins From Game Mode > Ads > 400"));
            Assert.True(DailyManager.Instance.IsMultiAdsWaiting());
            Assert.True(DailyManager.Instance.IsHalfAdsWaiting());
            scene.AssertNoErrors();
        }
    }
}
