/*
 * Drives the ads controller with no provider, with a fake provider that opens an in-scene screen
 * whose gauge fills over its duration, and with the Unity Monetization provider running on the
 * stubs. Results reach a shared list through the callback passed to each show call, and log lines
 * confirm what was shown, hidden or refused. Platform, build type and time scale are set per test
 * to pick the game id, test mode and clock being checked.
 */
using System.Collections.Generic;
using TORVEVIK.UnityToolkit.Ads;
using UnityEngine;
using UnityEngine.Monetization;
using UnityEngine.UI;
using Xunit;

namespace TORVEVIK.UnityToolkit.Tests
{
    public class AdsTests : SceneTest
    {
        private readonly List<AdResult> results = new List<AdResult>();

        /// <summary>
        /// The screen starts inactive, so showing the ad is what turns it on; it lasts one second,
        /// uses its own Image as the gauge and the child Finish object as the finish button.
        /// </summary>
        private static UIFakeVideoAd MakeScreen(bool canSkip)
        {
            var screen = new GameObject("FakeAd");
            screen.SetActive(false);
            var finishButton = new GameObject("Finish");
            finishButton.transform.SetParent(screen.transform);
            var fakeAd = screen.AddComponent<UIFakeVideoAd>();
            Host.SetField(fakeAd, "duration", 1f);
            Host.SetField(fakeAd, "canSkip", canSkip);
            Host.SetField(fakeAd, "gaugeImage", screen.AddComponent<Image>());
            Host.SetField(fakeAd, "finishButton", finishButton);
            return fakeAd;
        }

        private static AdsController MakeAds(IAdsProvider provider)
        {
            return Make<AdsController>("Ads", a => a.provider = provider);
        }

        [Fact]
        public void FakeRewardedAdFillsItsGaugeThenFinishes()
        {
            var screen = MakeScreen(false);
            var provider = Make<FakeAdsProvider>("Provider", p => Host.SetField(p, "fakeRewardedVideoAdObj", screen));
            var ads = MakeAds(provider);
            Assert.True(ads.RewardedVideoReady());

            ads.ShowRewardedAd(results.Add);
            var gauge = screen.GetComponent<Image>();
            // Index 1 is the Finish child, since the screen's own transform comes first; true
            // includes children while they are inactive.
            var finishButton = screen.transform.GetComponentsInChildren<Transform>(true)[1].gameObject;
            Assert.True(screen.gameObject.activeSelf);
            Assert.Equal(0, gauge.fillAmount);
            // With scaled time stopped the gauge still fills, 0.5 s of a 1 s duration giving 0.5,
            // so the screen runs on unscaled time.
            Time.timeScale = 0;
            Run(0.5f);
            Assert.Equal(0.5f, gauge.fillAmount);
            Assert.False(finishButton.activeSelf);
            // Once the full second has passed the finish button appears, but no result is given
            // until Finish is called.
            Run(0.5f);
            Assert.True(finishButton.activeSelf);
            Assert.Empty(results);

            screen.Finish();
            Assert.Equal(new[] { AdResult.Finished }, results.ToArray());
            Assert.False(screen.gameObject.activeSelf);
        }

        [Fact]
        public void FakeAdIsSkippedOnlyWhenItCanBe()
        {
            // The locked screen serves interstitials and the skippable one rewarded ads; Skip on
            // the locked one leaves it open and reports nothing.
            var locked = MakeScreen(false);
            var skippable = MakeScreen(true);
            var provider = Make<FakeAdsProvider>("Provider", p =>
            {
                Host.SetField(p, "fakeVideoAdObj", locked);
                Host.SetField(p, "fakeRewardedVideoAdObj", skippable);
            });
            var ads = MakeAds(provider);
            ads.ShowVideoAd(results.Add);
            locked.Skip();
            Assert.True(locked.gameObject.activeSelf);
            Assert.Empty(results);

            ads.ShowRewardedAd(results.Add);
            skippable.Skip();
            Assert.False(skippable.gameObject.activeSelf);
            Assert.Equal(new[] { AdResult.Skipped }, results.ToArray());
        }

        [Fact]
        public void AdsFailWithoutAReadyProvider()
        {
            var none = MakeAds(null);
            none.ShowVideoAd(results.Add);
            none.ShowRewardedAd(results.Add);
            Assert.False(none.RewardedVideoReady() || none.BannerReady());
            none.ShowBanner();
            none.HideBanner();
            Assert.Equal(4, logs.FindAll(l => l == "Error: No video provider defined").Count);

            var empty = MakeAds(Make<FakeAdsProvider>("Provider"));
            empty.ShowVideoAd(results.Add);
            empty.ShowRewardedAd(results.Add);
            // Two of these Failed results come from the controller with no provider and two from
            // the provider with no screens set.
            Assert.Equal(new[] { AdResult.Failed, AdResult.Failed, AdResult.Failed, AdResult.Failed }, results.ToArray());
            Assert.True(Logged("Interstitial ad provider not ready") && Logged("Rewarded ad provider not ready"));
            Assert.False(empty.RewardedVideoReady() || empty.BannerReady());
            empty.ShowBanner();
            Assert.True(Logged("Banner ad provider not ready"));
        }

        [Fact]
        public void UnityAdsShowPlacementsAndCallBackAfterTheFrame()
        {
            // Setting a game id lets the provider initialize Monetization as soon as it is built.
            var ads = MakeAds(Make<UnityMonetV3AdsProvider>("Provider", p => p.androidGameId = "1234"));
            Assert.True(Monetization.isInitialized);
            ads.ShowVideoAd(results.Add);
            ads.ShowRewardedAd(results.Add);
            Assert.True(Logged("Ad shown: video") && Logged("Ad shown: rewardedVideo"));
            // The Monetization stub calls finishCallback inside Show, so this empty list shows the
            // results are held back until the next step.
            Assert.Empty(results);
            Host.Step(0.25f);
            Assert.Equal(new[] { AdResult.Finished, AdResult.Finished }, results.ToArray());

            ads.ShowBanner();
            Assert.True(Logged("Banner shown: banner"));
            ads.HideBanner();
            Assert.True(Logged("Banner hidden"));
        }

        [Fact]
        public void UnityAdsUseTheIosGameIdOnIosAndServeRealAdsInAReleaseBuild()
        {
            // On iPhone the iOS id 5678 is passed, and with isDebugBuild off test mode is false.
            Application.platform = RuntimePlatform.IPhonePlayer;
            Debug.isDebugBuild = false;
            Make<UnityMonetV3AdsProvider>("Provider", p =>
            {
                p.androidGameId = "1234";
                p.iosGameId = "5678";
            });
            Assert.True(Logged("Log: Monetization initialized: 5678, test mode False"));
        }

        [Fact]
        public void UnityAdsWithoutGameIdAreNotReadyAndTheBannerWaitGivesUp()
        {
            var ads = MakeAds(Make<UnityMonetV3AdsProvider>("Provider"));
            Assert.False(Monetization.isInitialized);
            ads.ShowVideoAd(results.Add);
            // With no game id Monetization never initializes, so the interstitial fails at once.
            Assert.Equal(new[] { AdResult.Failed }, results.ToArray());
            ads.ShowRewardedAd(results.Add);
            Host.Step(0.25f);
            Assert.Equal(new[] { AdResult.Failed, AdResult.Failed }, results.ToArray());

            ads.ShowBanner();
            // Hiding after 5 s stops the wait: 6 more seconds pass with no abort, though 11 s of
            // waiting is enough to abort, as the next run shows.
            Run(5);
            ads.HideBanner();
            Run(6);
            Assert.False(Logged("Waiting ready too long"));
            ads.ShowBanner();
            Run(11);
            Assert.True(Logged("[Banner]Waiting ready too long. Aborting"));
            Assert.False(Logged("Banner shown"));
        }
    }
}
