/*
 * Turns shadows off for the camera it sits on by zeroing the shadow distance just before that
 * camera renders and restoring the saved value just after.
 */
using UnityEngine;

public class RenderSettings : MonoBehaviour
{
    public bool disableShadows = false;

    private float shadowDist;

    void OnPreRender()
    {
        if (disableShadows)
        {
            shadowDist = QualitySettings.shadowDistance;
            QualitySettings.shadowDistance = 0;
        }
    }

    void OnPostRender()
    {
        if (disableShadows)
        {
            QualitySettings.shadowDistance = shadowDist;
        }
    }
}
