/*
 * Slides a UI element from its current anchoredPosition to a target's local position over
 * animDuration seconds, shaping the x and y progress with separate curves, and when destroyOnEnd
 * is set hands the object back to the PoolsManager at the end. A run is a coroutine started from
 * StartMove or, when autoStart is set, from Start and then from OnEnable on each later activation,
 * so every pooled reuse that reactivates the object runs the move again.
 */
using System.Collections;
using UnityEngine;
using TORVEVIK.UnityToolkit.Pooling;

namespace TORVEVIK.UnityToolkit.UI
{
    public class UIMoveToTarget : MonoBehaviour, PooledObjectListener
    {
        [SerializeField]
        private bool autoStart = true;
        [SerializeField]
        private RectTransform rectTransform;
        [SerializeField]
        private RectTransform target;
        [SerializeField]
        public float initialDelay;
        [SerializeField]
        private float animDuration;
        [SerializeField]
        private AnimationCurve xCurve;
        [SerializeField]
        private AnimationCurve yCurve;
        [SerializeField]
        private bool destroyOnEnd;

        private bool started;

        private void Start()
        {
            // Overwrites any serialized reference with the RectTransform on this same object.
            rectTransform = this.GetRequiredComponent<RectTransform>();
            started = true;
            if (autoStart)
            {
                StartMove();
            }
        }

        public void StartMove()
        {
            StartCoroutine(MoveAnim());
        }

        private IEnumerator MoveAnim()
        {
            // Waiting for the end of the frame lets layout settle before the start position is
            // read; the delay that follows runs in scaled time.
            yield return new WaitForEndOfFrame();
            yield return new WaitForSeconds(initialDelay);
            float duration = animDuration;
            Vector2 initialPos = rectTransform.anchoredPosition;
            // The target's localPosition is taken as the destination anchoredPosition, so both
            // must be expressed in the same coordinate space.
            Vector2 targetPos = target.localPosition;
            Vector2 delta = targetPos - initialPos;
            Vector2 position = initialPos;

            while (duration > 0)
            {
                duration -= Time.deltaTime;
                // t rises from 0 toward 1: with animDuration 2 and a 0.5 s frame, duration drops
                // to 1.5 and t is 0.25; the last frame can push t slightly past 1.
                float t = 1 - (duration / animDuration);

                float ax = xCurve.Evaluate(t);
                position.x = initialPos.x + ax * delta.x;

                float ay = yCurve.Evaluate(t);
                position.y = initialPos.y + ay * delta.y;

                rectTransform.anchoredPosition = position;

                yield return new WaitForEndOfFrame();
            }

            if (destroyOnEnd)
            {
                // Deactivation by the pool also stops this coroutine; an object that belongs to no
                // pool is destroyed instead.
                PoolsManager.ReleaseObject(gameObject);
            }
            yield return null;
        }

        public void OnEnable()
        {
            // The first activation is left to Start, which runs after it.
            if (autoStart && started)
            {
                StartCoroutine(MoveAnim());
            }
        }

        public void OnRelease()
        {
        }

        public void OnReset()
        {
        }
    }
}
