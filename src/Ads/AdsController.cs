/*
 * Front end that shows ads through one interchangeable provider component. Interstitial and
 * rewarded requests check that a provider is assigned and ready before forwarding the caller's
 * callback. If either check fails, the callback is invoked at once with Failed, so callers get an
 * answer from this side too. Banner calls use the same checks but have no callback and only log
 * when skipped.
 */
using UnityEngine;
using UnityEngine.Events;

namespace TORVEVIK.UnityToolkit.Ads
{
    public class AdsController : MonoBehaviour
    {
        [SerializeField]
        public IAdsProvider provider = null;

        public void ShowVideoAd(AdCallback callback)
        {
            Debug.Log("ShowVideoAd");
            if (CheckProvider(callback))
            {
                if (provider.InterstitialReady())
                {
                    provider.ShowInterstitialAd(callback);
                }
                else
                {
                    Debug.Log("Interstitial ad provider not ready");
                    callback(AdResult.Failed);
                }
            }
        }

        public void ShowRewardedAd(AdCallback callback)
        {
            Debug.Log("ShowRewardedAd");

            if (CheckProvider(callback))
            {
                if (provider.RewardedReady())
                {
                    provider.ShowRewardedAd(callback);
                }
                else
                {
                    Debug.Log("Rewarded ad provider not ready");
                    callback(AdResult.Failed);
                }
            }
        }

        public bool RewardedVideoReady()
        {
            // Returns false when no provider is assigned instead of calling into it.
            return (provider != null) && provider.RewardedReady();
        }


        /// <summary>
        /// Invokes the callback with Failed itself when no provider is set, so callers only handle
        /// the true case.
        /// </summary>
        private bool CheckProvider(AdCallback callback)
        {
            if (provider == null)
            {
                Debug.LogError("No video provider defined");
                callback(AdResult.Failed);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Callback-less variant used by the banner methods.
        /// </summary>
        private bool CheckProvider()
        {
            if (provider == null)
            {
                Debug.LogError("No video provider defined");
                return false;
            }
            return true;
        }

        public bool BannerReady()
        {
            return (provider != null) && provider.BannerReady();
        }

        public void ShowBanner()
        {
            Debug.Log("ShowBanner");
            if (CheckProvider())
            {
                if (provider.BannerReady())
                {
                    provider.ShowBanner();
                }
                else
                {
                    Debug.Log("Banner ad provider not ready");
                }
            }
        }
        public void HideBanner()
        {
            Debug.Log("HideBanner");
            if (CheckProvider())
            {
                // Hiding skips the ready check, so the banner is hidden whatever the provider
                // reports.
                provider.HideBanner();
            }
        }
    }
}
