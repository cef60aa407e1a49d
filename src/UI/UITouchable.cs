/*
 * An invisible Graphic that takes every raycast inside its rect, making an empty area touchable
 * without drawing anything.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TORVEVIK.UnityToolkit.UI
{
    public class UITouchable : Graphic
    {
        /// <summary>
        /// The raycaster checks the rect before calling this, so returning true accepts any point
        /// within it.
        /// </summary>
        public override bool Raycast(Vector2 sp, Camera eventCamera)
        {
            return true;
        }

        protected override void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear(); //this is faster than super.OnPopulateMesh
        }
    }
}
