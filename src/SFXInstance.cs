/*
 * Wraps one AudioSource: it can destroy its GameObject when playback stops or the object is
 * disabled, and it shifts pitch by semitones or by stepping through interval tables.
 */
using UnityEngine;

namespace TORVEVIK.UnityToolkit
{
    public class SFXInstance : MonoBehaviour
    {
        [SerializeField]
        public AudioSource audioSource;

        [SerializeField]
        public bool autoDestroyOnEnd = true;

        /// <summary>
        /// Interval tables in semitones. majorScaleLoop sums to 0, so every seventh step returns to
        /// the starting pitch.
        /// </summary>
        public static readonly int[] majorScale = { 2, 2, 1, 2, 2, 2, 1 };
        public static readonly int[] majorScaleMirrored = { 2, 2, 1, 2, 2, 2, 1, -1, -2, -2, -2, -1, -2, -2 };
        public static readonly int[] majorScaleLoop = { 2, 2, 1, 2, 2, 2, -11 };
        public static readonly int[] test = { 2, 2, 1, -5, 0, 2, 2, 1, 2, -7 };

        void Awake()
        {
            ComponentsUtils.GetRequiredComponent(this, ref audioSource);
        }

        void Update()
        {
            if (autoDestroyOnEnd)
            {
                if (audioSource == null || !audioSource.isPlaying)
                {
                    Destroy(gameObject);
                }
            }
        }

        void OnDisable()
        {
            if (autoDestroyOnEnd)
            {
                Destroy(gameObject);
            }
        }

        public void RisingPitchShiftingSemiTone(int semitoneCount)
        {
            // 1.06 approximates the equal-tempered semitone ratio, so 12 semitones give about
            // 2.01, roughly one octave up.
            audioSource.pitch = Mathf.Pow(1.06f, semitoneCount);
        }

        public void RisingPitchShiftingScale(int[] scale, int count)
        {
            int totalShift = 0;
            for (int i = 0; i < count; ++i)
            {
                // Wraps around the table: majorScale with count 9 sums 12 + 2 + 2 = 16 semitones.
                totalShift += scale[i % scale.Length];
            }
            RisingPitchShiftingSemiTone(totalShift);
        }
    }
}
