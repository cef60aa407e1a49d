/*
 * Ad provider built on the Unity Monetization and Advertisements SDKs, initializing both in Awake
 * with the platform's game id. Interstitial and rewarded requests store the caller's callback in a
 * per-kind field and show the placement's content. On completion the SDK result is translated into
 * an AdResult and delivered at the end of a frame rather than inside the SDK callback. Banners are
 * shown by a coroutine that waits for the placement, loads it and then shows it, giving up after
 * ten seconds; HideBanner cancels that coroutine and hides the banner.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Monetization;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using ShowResult = UnityEngine.Monetization.ShowResult;

namespace TORVEVIK.UnityToolkit.Ads
{
    public class UnityMonetV3AdsProvider : IAdsProvider
    {
        AdCallback interstitialCallback;
        AdCallback rewardedCallback;
        UnityEngine.Coroutine showBannerRoutine;

        public string rewardedPlacementId = "rewardedVideo";
        public string simplePlacementId = "video";
        public string bannerPlacementId = "banner";

        public string androidGameId = string.Empty;
        public string iosGameId = string.Empty;
        

        private void Awake()
        {
            if (Monetization.isSupported)
            {
                bool init = false;
                // Every platform other than iPhone uses the Android id, and an empty id leaves
                // both SDKs uninitialized.
                string gameId = Application.platform == RuntimePlatform.IPhonePlayer ? iosGameId : androidGameId;
                if (!string.IsNullOrEmpty(gameId))
                {
                    // Monetization runs in test mode on debug builds, while Advertisements is
                    // initialized with test mode off.
                    Monetization.Initialize(gameId, Debug.isDebugBuild);
                    Advertisement.Initialize(gameId, false);
                    init = true;
                }

                if (init)
                {
                }
            }
        }

        IEnumerator LoadBannerWhenReady()
        {
            Debug.Log("[Banner]LoadBannerWhenReady started");
            // Loops only while neither SDK is initialized, so it ends as soon as either one is.
            while (!Monetization.isInitialized && !Advertisement.isInitialized)
            {
                yield return new WaitForSeconds(0.5f);
            }

            while (!BannerReady())
            {
                TryLoadBanner();
                yield return new WaitForSeconds(0.5f);
            }
            Debug.Log("[Banner]LoadBannerWhenReady complete");
        }

        void TryLoadBanner()
        {
            if (string.IsNullOrEmpty(bannerPlacementId))
            {
                // no banner defined
                return;
            }

            Debug.Log("[Banner]TryLoadBanner");
            
            BannerLoadOptions loadOptions = new BannerLoadOptions();
            loadOptions.loadCallback = delegate () {
                Debug.Log("[Banner]Monetization banner loaded");
            };

            loadOptions.errorCallback = delegate (string msg) {
                Debug.LogFormat("[Banner]Monetization banner not loaded : {0}", msg);
            };
            
            Advertisement.Banner.Load(bannerPlacementId, loadOptions);
        }

        public override bool InterstitialReady()
        {
            return Monetization.IsReady(simplePlacementId);
        }

        public override void ShowInterstitialAd(AdCallback callback)
        {
            // There is one callback field per ad kind, so if a second interstitial starts before
            // the first completes, the latest callback receives the results.
            interstitialCallback = callback;
            ShowAd(simplePlacementId, InterstitialFinishedCallback);
        }

        void InterstitialFinishedCallback(ShowResult result)
        {
            ConvertCallback(result, interstitialCallback);
        }

        public override bool RewardedReady()
        {
            // Reports ready without checking the placement, so AdsController always forwards
            // rewarded requests; an unavailable placement comes back as Failed from ShowAd.
            return true;
        }

        public override void ShowRewardedAd(AdCallback callback)
        {
            rewardedCallback = callback;
            ShowAd(rewardedPlacementId, RewardedFinishedCallback);
        }

        void RewardedFinishedCallback(ShowResult result)
        {
            ConvertCallback(result, rewardedCallback);
        }

        void ShowAd(string placementId, ShowAdFinishCallback finishCallback)
        {
            ShowAdCallbacks finishCallbacks = new ShowAdCallbacks();
            finishCallbacks.finishCallback = finishCallback;
            // The cast gives null both when the placement is missing and when its content is not a
            // showable ad. Either way the finish callback gets Failed at once, which still passes
            // through ConvertCallback and the delayed delivery.
            var placement = Monetization.GetPlacementContent(placementId) as ShowAdPlacementContent;
            if (placement == null)
            {
                finishCallback(ShowResult.Failed);
                return;
            }
            placement.Show(finishCallbacks);
        }

        void ConvertCallback(ShowResult result, AdCallback callback)
        {
            // With no callback, the result is logged and dropped.
            if (callback == null)
            {
                Debug.LogError("Get ad result but no callback defined");
                return;
            }
            // Failed stays the result for any ShowResult value outside the three handled cases.
            AdResult res = AdResult.Failed;
            switch (result)
            {
                case ShowResult.Failed:
                    res = AdResult.Failed;
                    break;
                case ShowResult.Skipped:
                    res = AdResult.Skipped;
                    break;
                case ShowResult.Finished:
                    res = AdResult.Finished;
                    break;
            }
            StartCoroutine(DelayedCallback(callback, res));
        }

        // workaround for bug in UnityMonet (Callback is made before object pause is undone !!)
        IEnumerator DelayedCallback(AdCallback callback, AdResult result)
        {
            yield return new WaitForEndOfFrame();
            callback(result);
        }

        public override bool BannerReady()
        {
            // Reports ready unconditionally; the real readiness wait happens inside
            // ShowBannerWhenReady.
            return true;
        }

        public override void ShowBanner()
        {
            // The stored handle lets HideBanner stop a show that is still waiting; a second
            // ShowBanner replaces the handle.
            showBannerRoutine = StartCoroutine(ShowBannerWhenReady());
        }
        
        IEnumerator ShowBannerWhenReady()
        {
            // One ten-second deadline in scaled game time covers both waiting phases. For example,
            // a placement ready at 3 s whose load is still pending at 10 s is abandoned without
            // showing.
            float maxEndTime = Time.time + 10;
            Debug.Log("[Banner]ShowBannerWhenReady start");
            while (!Advertisement.IsReady(bannerPlacementId))
            {
                if (Time.time > maxEndTime)
                {
                    Debug.Log("[Banner]Waiting ready too long. Aborting");
                    yield break;
                }
                Debug.Log("[Banner]Banner placement not ready, waiting...");
                yield return new WaitForSeconds(0.5f);
            }
            
            // The load callbacks set these flags through the closure, and the loop below polls
            // them every half second.
            bool ready = false;
            bool failed = false;
            
            BannerLoadOptions bannerLoad = new BannerLoadOptions();
            bannerLoad.loadCallback = delegate ()
            {
                Debug.Log("[Banner]Banner loaded");
                ready = true;
            };
            bannerLoad.errorCallback = delegate (string msg)
            {
                Debug.LogFormat("[Banner]Banner loading error : {0}", msg);
                failed = true;
            };
            
            // load banner
            Advertisement.Banner.Load(bannerPlacementId, bannerLoad);
            while (!ready)
            {
                // Failure is checked before the timeout, so a load error aborts on the next poll.
                if (failed)
                {
                    Debug.Log("[Banner]Loading failed. Aborting");
                    yield break;
                }
                if (Time.time > maxEndTime)
                {
                    Debug.Log("[Banner]Loading too long. Aborting");
                    yield break;
                }
                Debug.Log("[Banner]Banner is loading, waiting...");
                yield return new WaitForSeconds(0.5f);
            }
            Debug.Log("[Banner]ShowBannerWhenReady show");
            Advertisement.Banner.Show(bannerPlacementId);
            Debug.Log("[Banner]ShowBannerWhenReady end");
        }

        public override void HideBanner()
        {
            if (showBannerRoutine != null)
            {
                // Stopping the routine first keeps a banner that is still loading from appearing
                // after the hide.
                StopCoroutine(showBannerRoutine);
                showBannerRoutine = null;
            }
            Advertisement.Banner.Hide();
        }
    }
}
