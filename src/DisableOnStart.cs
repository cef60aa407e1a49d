/*
 * Deactivates its own GameObject on the first Start, so an object left active while editing is
 * hidden once play begins.
 */
using UnityEngine;

namespace TORVEVIK.UnityToolkit
{
    public class DisableOnStart : MonoBehaviour
    {
        private void Start()
        {
            gameObject.SetActive(false);
        }
    }
}
