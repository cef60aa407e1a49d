/*
 * UI panel that simulates a timed video ad. Show activates it and resets a gauge, and Update fills
 * the gauge over duration seconds and reveals the finish button at the end. Finish or Skip then
 * report the result through the stored callback and hide the panel.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TORVEVIK.UnityToolkit.Ads
{
    public class UIFakeVideoAd : MonoBehaviour
    {
        AdCallback callback = null;

        [SerializeField]
        float duration;

        [SerializeField]
        bool canSkip = false;

        [SerializeField]
        Image gaugeImage;

        [SerializeField]
        GameObject finishButton;

        float startTime;


        public void Awake()
        {
        }

        public void Show(AdCallback callback)
        {
            gameObject.SetActive(true);
            this.callback = callback;
            // Unscaled time keeps the ad advancing while the game's timeScale is zero.
            startTime = Time.unscaledTime;
            gaugeImage.fillAmount = 0;
        }

        public void Finish()
        {
            if (callback != null)
            {
                callback(AdResult.Finished);
            }
            gameObject.SetActive(false);
        }

        public void Skip()
        {
            // When canSkip is off, Skip neither reports anything nor hides the panel.
            if (!canSkip)
            {
                return;
            }
            if (callback != null)
            {
                callback(AdResult.Skipped);
            }
            gameObject.SetActive(false);
        }

        public void Update()
        {
            float elapsed = (Time.unscaledTime - startTime);
            // Example: with duration 5 s and 2.5 s elapsed, the fill is 0.5; the finish button
            // appears once value reaches 1.
            float value = elapsed / duration;
            if (gaugeImage)
            {
                gaugeImage.fillAmount = value;
            }
            finishButton.SetActive((value >= 1));
        }
    }
}
