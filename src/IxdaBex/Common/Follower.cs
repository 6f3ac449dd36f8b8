using UnityEngine;

namespace IxdaBex.Common
{
    [AddComponentMenu("IxdaBex/Scene/Follower")]
    public class Follower : MonoBehaviour
    {
        public bool fixedX = false;
        public bool fixedY = false;
        public bool fixedZ = false;

        private Vector3 m_offset;
        private Quaternion m_originalRotation;

        public GameObject m_player;
        public Vector3 rotateAhead = Vector3.zero;
        public Vector3 velocityLag = Vector3.zero;

        private void Start()
        {
            // Vector3.one acts as an unset marker; a real offset of exactly (1,1,1) is recomputed
            // each frame.
            m_offset = Vector3.one;

            if (m_player != null)
            {
                m_offset = this.transform.position - m_player.transform.position;
            }

            m_originalRotation = transform.rotation;
        }

        /**
		 * Late update to make sure follower enacts after leader,
		 * to give requiring functions a chance to execute.
		 */
        private void LateUpdate()
        {
            if (m_player == null)
            {
                // The follower removes itself once its target is gone.
                Destroy(gameObject);
                return;
            }

            // some times offset will be Vector3.one if didn't assigned earlier for some reason
            if (m_offset == Vector3.one)
            {
                m_offset = this.transform.position - m_player.transform.position;
            }

            Vector3 lagVector = Vector3.zero;
            // apply lag to the position or rotation
            if (velocityLag != Vector3.zero || rotateAhead != Vector3.zero)
            {
                Rigidbody rb = m_player.GetComponent<Rigidbody>();
                if (rb != null)
                {
                    // Lag is the target's velocity scaled per axis, so a zero component disables
                    // lag on that axis.
                    lagVector = Vector3.Scale(rb.velocity, velocityLag);
                    if (rotateAhead != Vector3.zero)
                    {
                        Vector3 rotateVector = Vector3.Scale(rb.velocity, rotateAhead);
                        // rotate off of original rotation, or any motion will build onto existing rotation
                        transform.rotation = m_originalRotation * Quaternion.Euler(-rotateVector.y, rotateVector.z, 0);
                    }
                }
            }

            // update position of game object based on original offset and lag, if any
            Vector3 tPos = transform.position;
            // Fixed axes keep the follower's current coordinate.
            if (!fixedX)
            {
                tPos.x = m_player.transform.position.x + m_offset.x + lagVector.x;
            }
            if (!fixedY)
            {
                tPos.y = m_player.transform.position.y + m_offset.y + lagVector.y;
            }
            if (!fixedZ)
            {
                tPos.z = m_player.transform.position.z + m_offset.z + lagVector.z;
            }

            this.transform.position = tPos;
        }
    }
}
