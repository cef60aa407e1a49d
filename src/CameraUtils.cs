/*
 * Static perspective-camera helpers that relate the camera's distance from a z plane to the size
 * of its view on that plane, using vertical field of view and aspect ratio.
 */
using UnityEngine;

namespace TORVEVIK.UnityToolkit
{
    public class CameraUtils
    {

        public struct CamBounds
        {
            public float top;
            public float bottom;
        };

        public static CamBounds GetCamBounds(Camera cam, float z)
        {
            float height = GetFrustumHeightAtZ(cam, z);
            CamBounds result = new CamBounds();
            result.top = cam.transform.position.y + height * 0.5f;
            result.bottom = cam.transform.position.y - height * 0.5f;
            return result;
        }

        public static float GetFrustumHeightAtZ(Camera cam, float z)
        {
            var distance = Mathf.Abs(cam.transform.position.z - z);
            // The height is 2 * distance * tan(fov / 2); for example, fov 60 at distance 10 gives
            // about 11.55 units.
            float frustumHeight = 2.0f * distance * Mathf.Tan(cam.fieldOfView * 0.5f * Mathf.Deg2Rad);
            return frustumHeight;
        }

        public static float GetFrustumWidthAtZ(Camera cam, float z)
        {
            var frustumHeight = GetFrustumHeightAtZ(cam, z);
            var frustumWidth = frustumHeight * cam.aspect;
            return frustumWidth;
        }

        public static float GetCamZForFrustumWidthAtZ(Camera cam, float z, float width)
        {
            // Inverse of GetFrustumWidthAtZ, solved for distance, with the camera on the
            // negative-z side. Width 20, aspect 2 and fov 60 give about 8.66, so z 0 yields camZ
            // -8.66.
            float neededDistance = (width / (cam.aspect * 2 * Mathf.Tan(cam.fieldOfView / 2 * Mathf.Deg2Rad)));
            float camZ = (z - neededDistance);
            return camZ;
        }
    }
}
