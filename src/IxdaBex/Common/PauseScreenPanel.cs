/*
 * Holds only a maximum height, NaN unless set in the inspector.
 */
using UnityEngine;

namespace IxdaBex.Common
{
    public class PauseScreenPanel : MonoBehaviour
    {
        public float m_maxHeight = float.NaN;
    }
}
