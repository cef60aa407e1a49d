/*
 * A Graphic that never draws: its mesh is always emptied and dirty requests are ignored, so it
 * only occupies a rect.
 */
using UnityEngine;
using UnityEngine.UI;

public class UINonDrawingGraphic : Graphic
{
    public override void SetMaterialDirty() { return; }
    public override void SetVerticesDirty() { return; }

    protected override void OnPopulateMesh(VertexHelper vh)
    {
        vh.Clear();
    }
}
