/*
 * Flickers a lava surface's emission colour and a child light's brightness between random colours
 * in the illumination range. On a ball hit it flares to maxIllumination. It also tints the child
 * smoke particles for hitSmokeTime seconds, then restores the colour captured at start.
 */
using UnityEngine;
using System.Collections;

public class LavaAnimation : MonoBehaviour
{
    float sourceTime, targetTime;
    Color sourceColor, targetColor;

    [Header("Illumination Settings")]
    public Color minIllumination = Color.black;
    public Color maxIllumination = Color.white;
    public float minCycle = 0.25f;
    public float maxCycle = 1f;


    ParticleSystem.MinMaxGradient normalSmoke;
    [Header("Smoke Settings")]
    public Color hitSmokeMin = Color.black;
    public Color hitSmokeMax = Color.black;
    public float hitSmokeTime = 1f;

    MeshRenderer mr;
    Light light;

    // Use this for initialization
    void Start()
    {
        light = GetComponentInChildren<Light>();
        mr = GetComponentInParent<MeshRenderer>();
        if (mr == null)
        {
            enabled = false;
        }

        ParticleSystem smoke = GetComponentInChildren<ParticleSystem>();
        if (smoke != null)
        {
            // Captured once, so every hit restores the smoke to its colour at start.
            normalSmoke = smoke.main.startColor;
        }
    }

    // Update is called once per frame
    void Update()
    {
        // After a hit, the early return holds the flare until sourceTime, maxCycle seconds later,
        // before random flicker resumes.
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

        if (light != null)
        {
            // Keeps the light's hue and saturation and takes only the brightness from the blended
            // colour.
            Color source = light.color;
            float h, s, v;
            Color.RGBToHSV(c, out h, out s, out v);
            float v2 = v;
            Color.RGBToHSV(source, out h, out s, out v);
            light.color = Color.HSVToRGB(h, s, v2);
        }

        if (mr.material.HasProperty("_EmissionColor"))
            mr.material.SetColor("_EmissionColor", Color.Lerp(sourceColor, targetColor, (Time.time - sourceTime) / (targetTime - sourceTime)));
    }

    void BallCollision(float force)
    {
        targetColor = maxIllumination;
        // Force 2 reaches maxIllumination in 0.5 s; the blend starts from the last sourceColor.
        targetTime = Time.time + 1f / force;
        sourceTime = Time.time + maxCycle;

        StartCoroutine(smoker());
    }

    IEnumerator smoker()
    {
        ParticleSystem smoke = GetComponentInChildren<ParticleSystem>();
        if (smoke != null)
        {
            // main is a handle onto the particle system's module, so setting startColor on it
            // after the wait still changes the system.
            var main = smoke.main;
            main.startColor = new ParticleSystem.MinMaxGradient(hitSmokeMin, hitSmokeMax);
            // Uses scaled time, so the smoke tint lasts longer in slow motion.
            yield return new WaitForSeconds(hitSmokeTime);
            main.startColor = normalSmoke;
        }
    }
}
