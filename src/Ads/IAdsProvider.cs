/*
 * Abstract component base for every ad provider. Interstitial and rewarded members must be
 * implemented, while banner members default to not ready and no-op, so providers without banners
 * need not override them.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TORVEVIK.UnityToolkit.Ads
{
    public abstract class IAdsProvider : MonoBehaviour
    {
        public abstract bool InterstitialReady();
        public abstract void ShowInterstitialAd(AdCallback callback);

        public abstract bool RewardedReady();
        public abstract void ShowRewardedAd(AdCallback callback);


        public virtual bool BannerReady()
        {
            return false;
        }

        public virtual void ShowBanner()
        {
        }

        public virtual void HideBanner()
        {
        }
    }
}
