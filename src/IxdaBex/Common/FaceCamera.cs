/*
 * Turns the object toward a camera each frame, but only while its position lies inside that
 * camera's view; Start falls back to the main camera when none is set.
 */
using UnityEngine;

namespace IxdaBex.Common
{
    [AddComponentMenu("IxdaBex/Scene/Face Camera")]
    public class FaceCamera : MonoBehaviour
    {
        /**
         * This is the camera to track. Will default to main camera if not set.
         */
        public Camera m_camera = null;

        private void Start()
        {
            if (m_camera == null)
            {
                m_camera = Camera.main;
            }
        }

        private void Update()
        {
            // Viewport x and y run 0 to 1 across the visible area, and a negative z means the
            // point is behind the camera, e.g. (0.5, 0.5, -3) is skipped.
            Vector3 posOnScreen = m_camera.WorldToViewportPoint(this.transform.position);

            bool onscreen = true;
            if (posOnScreen.z < 0)
            {
                onscreen = false;
            }
            if (posOnScreen.x < 0 || posOnScreen.y < 0 || posOnScreen.x > 1 || posOnScreen.y > 1)
            {
                onscreen = false;
            }

            if (!onscreen)
            {
                return;
            }

            transform.LookAt(m_camera.transform.position);
        }
    }
}
