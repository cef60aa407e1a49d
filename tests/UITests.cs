/*
 * Tests for UI input blocking, placing UI over world points and measuring a perspective camera's
 * frustum. Elements are 50 × 50 rects placed in screen units. Cameras are built with a chosen
 * position, field of view and aspect, so the expected distances follow from simple trigonometry.
 */
using TORVEVIK.UnityToolkit.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace TORVEVIK.UnityToolkit.Tests
{
    public class UITests : SceneTest
    {
        private static Camera MakeCamera(Vector3 position, float fieldOfView, float aspect)
        {
            return Make<Camera>("MainCamera", c =>
            {
                c.transform.position = position;
                c.fieldOfView = fieldOfView;
                c.aspect = aspect;
            });
        }

        private static GameObject MakeElement(string name, Vector3 position, params System.Type[] components)
        {
            var element = new GameObject(name, components);
            element.transform.position = position;
            element.GetComponent<RectTransform>().sizeDelta = new Vector2(50, 50);
            return element;
        }

        [Fact]
        public void TouchableAreasAndButtonsBlockInputAtTheTouchedPoint()
        {
            // Blocking is checked per point: (120, 80) lies within 25 units of the touchable at
            // (100, 100) and is blocked, while (130, 100) is 30 units out on x and is not. A
            // button blocks, a plain image does not, and an inactive touchable does not.
            Make<EventSystem>("EventSystem");
            MakeElement("Touchable", new Vector3(100, 100, 0), typeof(RectTransform), typeof(UITouchable), typeof(UIInputBlocker));
            MakeElement("Button", new Vector3(300, 100, 0), typeof(RectTransform), typeof(UINonDrawingGraphic), typeof(Button));
            MakeElement("Picture", new Vector3(500, 100, 0), typeof(RectTransform), typeof(Image));
            var hidden = MakeElement("Hidden", new Vector3(700, 100, 0), typeof(RectTransform), typeof(UITouchable), typeof(UIInputBlocker));
            hidden.SetActive(false);
            Input.mousePosition = new Vector3(100, 100, 0);

            Assert.True(UIUtils.IsInputBlocked(new Vector2(120, 80)));
            Assert.True(UIUtils.IsInputBlocked(new Vector2(300, 100)));
            Assert.False(UIUtils.IsInputBlocked(new Vector2(500, 100)));
            Assert.False(UIUtils.IsInputBlocked(new Vector2(700, 100)));
            Assert.False(UIUtils.IsInputBlocked(new Vector2(130, 100)));
        }

        [Fact]
        public void UIElementsAlignOverWorldPoints()
        {
            var camera = MakeCamera(new Vector3(0, 0, -10), 60, 16f / 9);
            var canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas));
            canvas.GetComponent<RectTransform>().sizeDelta = new Vector2(1920, 1080);
            var label = new GameObject("Label", typeof(RectTransform)).GetComponent<RectTransform>();
            label.SetParent(canvas.transform, false);
            var target = new GameObject("Target").transform;
            // The target sits a quarter of the visible width right of center on the plane z 0,
            // which on a 1920-wide canvas maps to 1920 / 4 = 480. A point at z -20 lies behind the
            // camera at z -10, and the label is expected to keep x 480.
            target.position = new Vector3(CameraUtils.GetFrustumWidthAtZ(camera, 0) / 4, 0, 0);

            UIUtils.AlignToWorldObject(target, label);
            Assert.Equal(480, label.localPosition.x, 3);
            Assert.Equal(0, label.localPosition.y, 3);
            UIUtils.AlignToWorldPosition(new Vector3(0, 0, -20), label);
            Assert.Equal(480, label.localPosition.x, 3);
        }

        [Fact]
        public void CameraUtilsMeasuresThePerspectiveFrustum()
        {
            // With a 90° field of view and the plane 10 units in front, height is 2 × 10 × tan 45°
            // = 20 and width is 20 × aspect 2 = 40. The camera at y 1 puts the top at 11 and the
            // bottom at -9, and asking for width 40 at z 0 gives back z -10.
            var camera = MakeCamera(new Vector3(0, 1, -10), 90, 2);
            Assert.Equal(20, CameraUtils.GetFrustumHeightAtZ(camera, 0), 4);
            Assert.Equal(40, CameraUtils.GetFrustumWidthAtZ(camera, 0), 4);
            var bounds = CameraUtils.GetCamBounds(camera, 0);
            Assert.Equal(11, bounds.top, 4);
            Assert.Equal(-9, bounds.bottom, 4);
            Assert.Equal(-10, CameraUtils.GetCamZForFrustumWidthAtZ(camera, 0, 40), 4);
        }
    }
}
