/*
 * Stand-in for the Unity Ads SDK (Monetization and Advertisements) and Unity's social platform,
 * not the real services: no ad is fetched or shown and nobody signs in; what would show is written
 * to the log.
 */
using System;

namespace UnityEngine.Monetization
{
    public enum ShowResult
    {
        Finished,
        Skipped,
        Failed
    }

    public delegate void ShowAdFinishCallback(ShowResult finishState);

    public class ShowAdCallbacks
    {
        public ShowAdFinishCallback finishCallback;
    }

    /// <summary>
    /// Every ad is watched to the end.
    /// </summary>
    public class ShowAdPlacementContent
    {
        private readonly string placementId;

        internal ShowAdPlacementContent(string placementId)
        {
            this.placementId = placementId;
        }

        public void Show(ShowAdCallbacks callbacks)
        {
            Debug.Log("Ad shown: " + placementId);
            callbacks.finishCallback?.Invoke(ShowResult.Finished);
        }
    }

    public static class Monetization
    {
        public static bool isSupported
        {
            get
            {
                return true;
            }
        }

        public static bool isInitialized { get; internal set; }

        public static void Initialize(string gameId, bool testMode)
        {
            Debug.Log("Monetization initialized: " + gameId + ", test mode " + testMode);
            isInitialized = true;
        }

        public static bool IsReady(string placementId)
        {
            // Every placement id counts as ready once initialized, unlike the real SDK, which
            // reports readiness per placement after its content has loaded.
            return isInitialized;
        }

        /// <summary>
        /// Null until the service is initialized, as no content is available before then.
        /// </summary>
        public static ShowAdPlacementContent GetPlacementContent(string placementId)
        {
            return isInitialized ? new ShowAdPlacementContent(placementId) : null;
        }
    }
}

namespace UnityEngine.Advertisements
{
    public class BannerLoadOptions
    {
        public Action loadCallback;
        public Action<string> errorCallback;
    }

    public static class Advertisement
    {
        public static bool isInitialized { get; internal set; }

        public static void Initialize(string gameId, bool testMode)
        {
            isInitialized = true;
        }

        public static bool IsReady(string placementId)
        {
            return isInitialized;
        }

        public static class Banner
        {
            public static void Load(string placementId, BannerLoadOptions options)
            {
                if (isInitialized)
                {
                    // The callback runs at once inside Load, where the real SDK calls back later,
                    // once a banner has loaded or failed.
                    options.loadCallback?.Invoke();
                }
                else
                {
                    options.errorCallback?.Invoke("ads not initialized");
                }
            }

            public static void Show(string placementId)
            {
                Debug.Log("Banner shown: " + placementId);
            }

            public static void Hide()
            {
                Debug.Log("Banner hidden");
            }
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface IAchievement
    {
        string id { get; set; }
    }
}

namespace UnityEngine
{
    using UnityEngine.SocialPlatforms;

    public static class Social
    {
        public static IAchievement CreateAchievement()
        {
            return new Achievement();
        }

        private class Achievement : IAchievement
        {
            private string achievementId;

            public string id
            {
                get
                {
                    return achievementId;
                }
                set
                {
                    achievementId = value;
                    Debug.Log("Social achievement created: " + value);
                }
            }
        }
    }
}
