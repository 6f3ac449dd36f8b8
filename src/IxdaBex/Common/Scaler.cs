/*
 * Pulses the scale around its starting scale along a sine whose period is m_durationSec seconds of
 * real time since startup.
 */
using UnityEngine;

namespace IxdaBex.Common
{
    [AddComponentMenu("IxdaBex/Transform/Scaler")]
    public class Scaler : MonoBehaviour
    {
        public float m_durationSec = 1;
        Vector3 m_initialScale;
        public Vector3 m_scale;
        float invDurationSec;

        void Start()
        {
            m_initialScale = transform.localScale;
            invDurationSec = 1.0f / m_durationSec;
        }

        void Update()
        {
            // E.g. m_scale 0.1 on all axes swings each axis between 0.9 and 1.1 times the start
            // scale.
            var scale = Vector3.one + Mathf.Sin(Mathf.Deg2Rad * (Time.realtimeSinceStartup * invDurationSec) * 360) * m_scale;
            transform.localScale = Vector3.Scale(m_initialScale, scale);
        }
    }
}
