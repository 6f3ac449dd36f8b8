// Stands in for the engine's Camera: Camera.main, perspective projection from fieldOfView, the
// Screen's aspect and the camera's transform; rendering itself is plain (kept for the host to see).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        internal static readonly List<Camera> s_all = new List<Camera>();

        public float fieldOfView { get; set; } = 60f;
        public RenderTexture targetTexture { get; set; }

        /// The first enabled camera, on an active object in a loaded scene, tagged MainCamera.
        public static Camera main
        {
            get
            {
                foreach (var c in s_all) if (c && c.enabled && c.gameObject.Live && c.gameObject.activeInHierarchy && c.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        protected internal override void OnStandInAwake() { if (!s_all.Contains(this)) s_all.Add(this); }
        protected internal override void OnStandInDestroy() => s_all.Remove(this);

        float Aspect => Screen.height > 0 ? (float)Screen.width / Screen.height : 1f;
        float TanHalf => MathF.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);

        /// x and y run 0 to 1 across the view, z is the distance in front of the camera.
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float t = TanHalf;
            return new Vector3(p.x / (p.z * t * Aspect) * 0.5f + 0.5f, p.y / (p.z * t) * 0.5f + 0.5f, p.z);
        }

        // The camera-space direction through a screen point, with z = 1.
        Vector3 LocalDirection(Vector3 screen)
        {
            float t = TanHalf;
            return new Vector3((screen.x / Screen.width * 2f - 1f) * t * Aspect, (screen.y / Screen.height * 2f - 1f) * t, 1f);
        }

        public Ray ScreenPointToRay(Vector3 position) => new Ray(transform.position, transform.rotation * LocalDirection(position));

        /// The point at the screen position, position.z in front of the camera.
        public Vector3 ScreenToWorldPoint(Vector3 position) => transform.position + transform.rotation * (LocalDirection(position) * position.z);

        /// Plain: nothing is drawn; the call is kept for the host.
        public bool RenderToCubemap(Cubemap cubemap, int faceMask)
        {
            StandIn.Host.CubemapRenders.Add((this, cubemap, faceMask));
            return true;
        }

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void RegisterReset() => StandIn.Host.OnReset += () => { s_all.Clear(); StandIn.Host.CubemapRenders.Clear(); };
    }
}
