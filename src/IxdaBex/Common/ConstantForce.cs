/*
 * Adds a fixed force to this object's Rigidbody every physics step, along world axes when
 * worldSpace is set, otherwise along the body's own axes.
 */
using UnityEngine;

namespace IxdaBex.Common
{
    [AddComponentMenu("IxdaBex/Transform/Constant Force")]
    public class ConstantForce : MonoBehaviour
    {
        public Vector3 m_force;

        Rigidbody m_rigidbody;
        public bool worldSpace;

        void Start()
        {
            m_rigidbody = gameObject.GetComponent<Rigidbody>();
        }

        //when doing physics, put the new values in the rigidbody
        void FixedUpdate()
        {
            // The Rigidbody is looked up once in Start; if there was none, nothing happens.
            if (m_rigidbody == null)
            {
                return;
            }

            if (worldSpace)
            {
                m_rigidbody.AddForce(m_force);
            }
            else
            {
                m_rigidbody.AddRelativeForce(m_force);
            }
        }
    }
}
