/*
 * Places UI elements over points in the world and tells whether the pointer is over a UI element
 * that should swallow input.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TORVEVIK.UnityToolkit
{
    public static class UIUtils
    {
        public static void AlignToWorldObject(Transform worldObject, RectTransform uiObjectToAlign)
        {
            AlignToWorldPosition(worldObject.position, uiObjectToAlign);
        }

        /// <summary>
        /// Projects the point with the main camera into viewport coordinates, scales them by the
        /// canvas size and moves the origin to the canvas centre: on a 1920 x 1080 canvas, viewport
        /// (0.75, 0.5) becomes (1440, 540) minus (960, 540), that is (480, 0). Points behind the
        /// camera leave the element where it is.
        /// </summary>
        public static void AlignToWorldPosition(Vector3 worldPosition, RectTransform uiObjectToAlign)
        {
            Vector3 worldObject_screenPosition = Camera.main.WorldToViewportPoint(worldPosition);
            if (worldObject_screenPosition.z > 0)
            {
                Canvas canvas = uiObjectToAlign.GetComponentInParent<Canvas>();
                var canvasRT = canvas.GetComponent<RectTransform>();
                var center = new Vector2(canvasRT.sizeDelta.x / 2, canvasRT.sizeDelta.y / 2);
                var relativeOrigin = new Vector2(worldObject_screenPosition.x * canvasRT.sizeDelta.x, worldObject_screenPosition.y * canvasRT.sizeDelta.y);
                // The result is written as a localPosition, so it matches the canvas only when the
                // element's parent is centred like the canvas.
                uiObjectToAlign.transform.localPosition = relativeOrigin - center;
            }
        }

        /// <summary>
        /// Raycasts the UI at inputPos and reports true if any hit carries a Button or a
        /// UIInputBlocker; an EventSystem must be present.
        /// </summary>
        public static bool IsInputBlocked(Vector2 inputPos)
        {
            PointerEventData pointerData = new PointerEventData(UnityEngine.EventSystems.EventSystem.current);
            pointerData.position = inputPos;

            List<UnityEngine.EventSystems.RaycastResult> results = new List<UnityEngine.EventSystems.RaycastResult>();
            UnityEngine.EventSystems.EventSystem.current.RaycastAll(pointerData, results); //Raycast the input position to see if we are over a UI element

            for (int i = 0; i < results.Count; i++)
            {
                var res = results[i];
                if(res.gameObject.GetComponent<Button>() != null || res.gameObject.GetComponent<UIInputBlocker>())
                {
                    return true; //We did hit a UI element that is blocking inputs
                }
            }

            return false;
        }
    }
}
