/*
 * Deactivates this object at start when the quality level index is below minLevel, e.g. level 2
 * against Good (3).
 */
using UnityEngine;

namespace IxdaBex.Common
{
    public class QualityEnabler : MonoBehaviour
    {
        public QualityLevel minLevel = QualityLevel.Fastest;

        // Use this for initialization
        private void Start()
        {
            gameObject.SetActive(QualitySettings.GetQualityLevel() >= (int)minLevel);
        }
    }
}
