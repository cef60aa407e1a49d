/*
 * Forwards named trigger strings to an assigned animator; FX uses it for camera animations.
 */
using UnityEngine;

namespace TORVEVIK.UnityToolkit
{
    public class FXCamAnimator : MonoBehaviour
    {
        [SerializeField]
        private Animator animator;

        public void Trigger(string trigger)
        {
            animator.SetTrigger(trigger);
        }
    }
}
