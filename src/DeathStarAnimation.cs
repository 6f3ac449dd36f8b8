/*
 * Makes an object glow with random flicker. Every minCycle–maxCycle seconds it picks a random
 * colour between minIllumination and maxIllumination in HSV, then blends the parent material's
 * emission toward it and drives an attached light's brightness the same way. BallCollision
 * replaces the current cycle with a flare whose strength and speed grow with force.
 */
using UnityEngine;

public class DeathStarAnimation : MonoBehaviour
{
    float sourceTime, targetTime;
    Color sourceColor, targetColor;

    [Header("Illumination Settings")]
    public Color minIllumination = Color.black;
    public Color maxIllumination = Color.white;
    public float minCycle = 0.25f;
    public float maxCycle = 1f;

    MeshRenderer mr;

    // Use this for initialization
    void Start()
    {
        mr = GetComponentInParent<MeshRenderer>();
        if (mr == null)
        {
            enabled = false;
        }
    }

    // Update is called once per frame
    void Update()
    {
        // targetTime is 0 only before the first cycle; after a hit, the early return holds the
        // flare colour until sourceTime, maxCycle seconds later.
        if (targetTime == 0 || Time.time >= targetTime)
        {
            if (Time.time < sourceTime)
                return;
            sourceTime = Time.time;
            targetTime = Time.time + Random.Range(minCycle, maxCycle);
            if (mr.material.HasProperty("_EmissionColor"))
                sourceColor = mr.material.GetColor("_EmissionColor");
            float hmin, smin, vmin, hmax, smax, vmax;
            Color.RGBToHSV(minIllumination, out hmin, out smin, out vmin);
            Color.RGBToHSV(maxIllumination, out hmax, out smax, out vmax);
            targetColor = Random.ColorHSV(hmin, hmax, smin, smax, vmin, vmax);
        }

        Color c = Color.Lerp(sourceColor, targetColor, (Time.time - sourceTime) / (targetTime - sourceTime));

        // Only the brightness of the blended colour is applied; the light keeps its own hue and
        // saturation.
        if (GetComponent<Light>() != null)
        {
            Color source = GetComponent<Light>().color;
            float h, s, v;
            Color.RGBToHSV(c, out h, out s, out v);
            float v2 = v;
            Color.RGBToHSV(source, out h, out s, out v);
            GetComponent<Light>().color = Color.HSVToRGB(h, s, v2);
        }

        if (mr.material.HasProperty("_EmissionColor"))
            mr.material.SetColor("_EmissionColor", Color.Lerp(sourceColor, targetColor, (Time.time - sourceTime) / (targetTime - sourceTime)));
    }

    void BallCollision(float force)
    {
        // Harder hits flare brighter and faster: force 4 gives a blend of 0.75 toward
        // maxIllumination, reached in 0.25 s.
        targetColor = Color.Lerp(minIllumination, maxIllumination, 1 - 1f / force);
        targetTime = Time.time + 1f / force;
        sourceTime = Time.time + maxCycle;
    }
}
