/*
 * Pooled-object timer that hands its GameObject back through PoolsManager after delay seconds,
 * counting in scaled or unscaled time.
 */
using UnityEngine;

namespace TORVEVIK.UnityToolkit
{
    using TORVEVIK.UnityToolkit.Pooling;

    public class DelayedDestroy : MonoBehaviour, PooledObjectListener
    {
        public float delay;

        public bool unscaledTime = false;

        private float remainingDelay;

        public void OnRelease()
        {
        }

        public void OnReset()
        {
            // Restarts the countdown when the object is reused from the pool, since Start runs
            // only once per component.
            remainingDelay = delay;
        }

        // Use this for initialization
        void Start()
        {
            remainingDelay = delay;
        }

        // Update is called once per frame
        void Update()
        {
            remainingDelay -= unscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;
            if (remainingDelay <= 0)
            {
                PoolsManager.ReleaseObject(gameObject);
            }
        }
    }
}
