/*
 * Shows the average frame rate in a TextWrapper, refreshed every refreshRate seconds of unscaled
 * time so it keeps measuring when the time scale is zero; the display can be hidden at start and
 * toggled later.
 */
using UnityEngine;

namespace TORVEVIK.UnityToolkit
{
    public class FpsCounter : MonoBehaviour
    {
        public TextWrapper targetText;
        public bool startVisible;
        public float refreshRate = 1;

        private int frameCount;
        private float accum;
        private string lastFpsValueStr;

        private void Start()
        {
            accum = 0;
            frameCount = 0;

            if (!startVisible)
            {
                // While the object is inactive Update does not run, so counting stops until
                // ToggleVisibility shows it again.
                gameObject.SetActive(false);
            }
        }

        private void Update()
        {
            frameCount++;
            accum += Time.unscaledDeltaTime;

            if (accum > refreshRate)
            {
                // Averages over the whole window: 61 frames in 1.01 s gives "60".
                lastFpsValueStr = (frameCount / accum).ToString("0");
                frameCount = 0;
                accum = 0;
                targetText.text = lastFpsValueStr;
            }
        }

        public void ToggleVisibility()
        {
            gameObject.SetActive(!gameObject.activeSelf);
        }
    }
}
