/*
 * Shows in-game UI panels instead of network ads. Each ad kind counts as ready when its
 * UIFakeVideoAd is assigned, and showing hands the callback to that panel. Banner members keep the
 * base class defaults.
 */
using UnityEngine;
using UnityEngine.Events;

namespace TORVEVIK.UnityToolkit.Ads
{
    public class FakeAdsProvider : IAdsProvider
    {
        [SerializeField]
        UIFakeVideoAd fakeVideoAdObj;

        [SerializeField]
        UIFakeVideoAd fakeRewardedVideoAdObj;

        public override bool InterstitialReady()
        {
            return (fakeVideoAdObj != null);
        }

        public override bool RewardedReady()
        {
            return (fakeRewardedVideoAdObj != null);
        }

        public override void ShowRewardedAd(AdCallback callback)
        {
            fakeRewardedVideoAdObj.Show(callback);
        }

        public override void ShowInterstitialAd(AdCallback callback)
        {
            fakeVideoAdObj.Show(callback);
        }
    }
}
