/*
 * Refreshes a reflection probe's custom cubemap every frame by rendering from a disabled camera
 * placed at the probe. The first frame renders all faces, and later frames pass a different face
 * mask.
 */
using UnityEngine;
using IxdaBex;

[RequireComponent(typeof(ReflectionProbe))]
[RequireComponent(typeof(Camera))]
public class ReflectionProbeController : MonoBehaviour
{
    public GameObject follow;

    ReflectionProbe _rp;
    Camera _cam;

    int frameCount;

    void Start()
    {
        _rp = GetComponent<ReflectionProbe>();
        _cam = GetComponent<Camera>();
        _cam.enabled = false;
    }

    void LateUpdate()
    {
        _cam.transform.position = _rp.transform.position;

        int faceMask;
        if (frameCount == 0)
        {
            //Render everything
            faceMask = 63;
        } else
        {
            faceMask = 57;
        }

        _cam.RenderToCubemap(_rp.customBakedTexture as Cubemap, faceMask);
        frameCount++;
    }
}
