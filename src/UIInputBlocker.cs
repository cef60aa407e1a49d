using UnityEngine;

namespace TORVEVIK.UnityToolkit
{
    /// <summary>
    /// Marks a UI element as one that swallows input; see UIUtils.IsInputBlocked.
    /// </summary>
    public class UIInputBlocker : MonoBehaviour
    {
    }
}
