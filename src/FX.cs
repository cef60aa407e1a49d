/*
 * Effect prefab that spawns a pooled copy of itself and starts whichever parts it has: an animator
 * trigger, a particle system, a sound effect and a named camera animation. PlayInstance decides
 * where the copy is parented and placed. PlayInternal runs on the copy, so SfxInstance is set on
 * the spawned instance, not on the prefab.
 */
using UnityEngine;

namespace TORVEVIK.UnityToolkit
{
    using TORVEVIK.UnityToolkit.Pooling;

    public class FX : MonoBehaviour
    {
        [SerializeField]
        public Animator animator;

        [SerializeField]
        public ParticleSystem particles;

        [SerializeField]
        public SFX soundFx;

        [SerializeField]
        public string cameraTrigger;

        [SerializeField]
        public Transform defaultSpawningCont;

        public SFXInstance SfxInstance { get; private set; }

        public void PlayNow()
        {
            PlayInstance(null);
        }

        public static void TryPlayInstance(FX fx, Transform spawnerObj = null, Transform otherParent = null)
        {
            if (fx != null)
            {
                fx.PlayInstance(spawnerObj, otherParent);
            }
        }

        public FX PlayInstance(Transform spawnerObj = null, Transform otherParent = null)
        {
            // Without a spawner, the default container is used. If that is also null, the copy
            // gets no parent and its pose is not set here.
            if (spawnerObj == null)
            {
                spawnerObj = defaultSpawningCont;
            }
            if (otherParent == null)
            {
                otherParent = spawnerObj;
            }

            FX fxInstance = PoolsManager.InstantiatePrefab(this, otherParent);
            fxInstance.gameObject.SetActive(true);
            fxInstance.PlayInternal();
            // The pose is copied after playback starts, and it comes from the spawner even when
            // the copy is parented elsewhere.
            if (spawnerObj != null)
            {
                fxInstance.transform.position = spawnerObj.position;
                fxInstance.transform.rotation = spawnerObj.rotation;
            }
            return fxInstance;
        }

        protected void PlayInternal()
        {
            if (animator != null)
            {
                animator.SetTrigger("Play");
            }
            if (particles != null)
            {
                particles.Play();
            }
            if (soundFx != null)
            {
                SfxInstance = soundFx.Play(transform);
            }
            if (!string.IsNullOrEmpty(cameraTrigger))
            {
                // Looks up the animator on the main camera each time and ignores the trigger when
                // the camera has none.
                FXCamAnimator camAnimator = Camera.main.GetComponent<FXCamAnimator>();
                if (camAnimator)
                {
                    camAnimator.Trigger(cameraTrigger);
                }
            }
        }
    }
}
