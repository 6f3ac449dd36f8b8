/*
 * Spins the object about its local axes at m_rotatePerSec degrees per second; turning it off
 * through Enabled snaps it back to its rotation at Awake.
 */
using UnityEngine;

namespace IxdaBex.Common
{
    [AddComponentMenu("IxdaBex/Transform/Rotator")]
    public class Rotator : MonoBehaviour, IDisableable
    {
        public Vector3 m_rotatePerSec;
        public bool ignoreTimeScale;

        Quaternion _initialRotation;

        public bool Enabled
        {
            get
            {
                return enabled;
            }
            set
            {
                enabled = value;
                if (!enabled)
                {
                    transform.localRotation = _initialRotation;
                }
            }
        }

        private void Awake()
        {
            _initialRotation = transform.localRotation;
        }

        void Update()
        {
            if (m_rotatePerSec != Vector3.zero)
            {
                // Multiplying on the right applies each step about local axes; e.g. 90 on y over a
                // 0.02 s frame adds 1.8 degrees.
                transform.localRotation = transform.localRotation * Quaternion.Euler(m_rotatePerSec * (ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime));
            }
        }
    }
}
