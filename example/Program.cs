/*
 * Plays the host's part for the toolkit: builds a small scene as the editor would, with a pool of
 * effects, a pause controller and fake ads, then runs frames and prints what happens.
 */
using System;
using System.Collections.Generic;
using TORVEVIK.UnityToolkit.Ads;
using TORVEVIK.UnityToolkit.Pooling;
using UnityEngine;
using UnityEngine.UI;

namespace TORVEVIK.UnityToolkit.Example
{
    public static class Program
    {
        public static void Main()
        {
            // Objects are built inactive, their fields set, then activated, as a scene loads.
            var fxPrefab = new GameObject("Spark", typeof(PooledObject), typeof(FX), typeof(DelayedDestroy));
            // Instantiate copies activeSelf to each copy, so copies made from this prefab also
            // start inactive.
            fxPrefab.SetActive(false);
            fxPrefab.GetComponent<DelayedDestroy>().delay = 0.5f;

            var container = new GameObject("Pools");
            var managers = new GameObject("Managers");
            managers.SetActive(false);
            var pools = managers.AddComponent<PoolsManager>();
            var preload = new PoolsManager.PreloadPrefab { prefab = fxPrefab.GetComponent<PooledObject>(), preloadCount = 2 };
            // SetField reaches private serialized fields by name, as the inspector would; a
            // misspelt name makes First throw InvalidOperationException.
            Host.SetField(pools, "poolsContainer", container.transform);
            Host.SetField(pools, "preloadPrefabs", new List<PoolsManager.PreloadPrefab> { preload });
            var pause = managers.AddComponent<PauseController>();
            Host.SetField(pause, "resumingCountdown", 1);

            var adScreen = new GameObject("FakeAd");
            adScreen.SetActive(false);
            var fakeAd = adScreen.AddComponent<UIFakeVideoAd>();
            var finishButton = new GameObject("FinishButton");
            finishButton.transform.SetParent(adScreen.transform);
            Host.SetField(fakeAd, "duration", 1f);
            Host.SetField(fakeAd, "gaugeImage", adScreen.AddComponent<Image>());
            Host.SetField(fakeAd, "finishButton", finishButton);
            var provider = managers.AddComponent<FakeAdsProvider>();
            Host.SetField(provider, "fakeRewardedVideoAdObj", fakeAd);
            var ads = managers.AddComponent<AdsController>();
            ads.provider = provider;
            // Activation wakes the managers' behaviours one by one in the order they were added,
            // each getting Awake then OnEnable before the next, so PoolsManager wakes before
            // PauseController, FakeAdsProvider and AdsController.
            managers.SetActive(true);
            // Passing true also counts objects under the container that are inactive.
            Console.WriteLine("Pool ready: {0} sparks parked", container.transform.GetComponentsInChildren<PooledObject>(true).Length);

            var spark = fxPrefab.GetComponent<FX>().PlayInstance(container.transform);
            Console.WriteLine("Played {0}", spark.name);
            // With 0.25 s frames this runs three frames, 0.75 s in all, which is past the spark's
            // 0.5 s delay.
            Run(0.6f, 0.25f);
            Console.WriteLine("{0} back in the pool: {1}", spark.name, !spark.GetComponent<PooledObject>().Used);

            pause.onGamePaused.AddListener(() => Console.WriteLine("Game paused"));
            pause.onGameResumed.AddListener(() => Console.WriteLine("Game resumed at {0:0.0} s", Time.unscaledTime));
            pause.StartGame();
            Host.SendApplicationPause(true);
            pause.Resume();
            // Six frames of 0.25 s, 1.5 s in all.
            Run(1.5f, 0.25f);

            ads.ShowRewardedAd(result => Console.WriteLine("Rewarded ad: {0}", result));
            // Four frames, exactly the 1 s duration given to the fake ad.
            Run(1f, 0.25f);
            Console.WriteLine("Finish button shown: {0}", finishButton.activeSelf);
            fakeAd.Finish();
            Host.Quit();
        }

        /// <summary>
        /// Steps frames of the given length while their running sum stays below seconds, so the
        /// count is seconds divided by frame, rounded up: 0.6 / 0.25 gives 3 frames.
        /// </summary>
        private static void Run(float seconds, float frame)
        {
            for (float t = 0; t < seconds; t += frame)
            {
                Host.Step(frame);
            }
        }
    }
}
