/*
 * Stand-in for Unity's UI, event system and TextMeshPro, not the real engine: graphics are never
 * drawn; a raycast tests the pointer against each graphic's rect in screen pixels.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

namespace UnityEngine.UI
{
    public class VertexHelper
    {
        public void Clear()
        {
        }
    }

    public class Graphic : MonoBehaviour
    {
        public virtual bool Raycast(Vector2 sp, Camera eventCamera)
        {
            return true;
        }

        public virtual void SetVerticesDirty()
        {
        }

        public virtual void SetMaterialDirty()
        {
        }

        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
        }
    }

    public class Text : Graphic
    {
        public string text;
    }

    public class Image : Graphic
    {
        public float fillAmount = 1;
    }

    public class Button : MonoBehaviour
    {
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        public Vector2 position;

        public PointerEventData(EventSystem eventSystem)
        {
        }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
    }

    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current
        {
            get
            {
                return Host.objects.Select(o => o.GetComponent<EventSystem>()).FirstOrDefault(e => e != null && e.running);
            }
        }

        /// <summary>
        /// Adds each active, enabled Graphic whose rect (position plus and minus half its
        /// sizeDelta) holds the pointer and whose Raycast accepts it.
        /// </summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            var p = eventData.position;
            foreach (var graphic in Host.objects.SelectMany(o => o.components).OfType<Graphic>().Where(g => g.running).ToList())
            {
                if (graphic.transform is RectTransform rect)
                {
                    Vector2 centre = rect.position;
                    if (System.Math.Abs(p.x - centre.x) <= rect.sizeDelta.x / 2 && System.Math.Abs(p.y - centre.y) <= rect.sizeDelta.y / 2 && graphic.Raycast(p, null))
                    {
                        raycastResults.Add(new RaycastResult { gameObject = graphic.gameObject });
                    }
                }
            }
        }
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : Graphic
    {
        public string text;
    }
}
