/*
 * Moves the material's texture offset to random targets within minOffset–maxOffset. Before each
 * move it waits a random delay, then spends a random cycle time blending to the target.
 */
using UnityEngine;

public class EyeballAnimation : MonoBehaviour
{
    float sourceTime, targetTime;
    MeshRenderer mr;
    Vector2 sourceOffset, targetOffset;

    public Vector2 minOffset = Vector2.zero;
    public Vector2 maxOffset = Vector2.zero;
    public float minCycle = 0.25f;
    public float maxCycle = 1f;
    public float minDelay = 0.25f;
    public float maxDelay = 1f;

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
        if (targetTime == 0 || Time.time >= targetTime)
        {
            // With a delay of 0.5 and a cycle of 0.5, the offset stays still for 0.5 s and then
            // blends over the next 0.5 s; the next move starts from wherever the offset ended.
            sourceTime = Time.time + Random.Range(minDelay, maxDelay);
            targetTime = sourceTime + Random.Range(minCycle, maxCycle);
            sourceOffset = mr.material.mainTextureOffset;
            targetOffset = new Vector2(Random.Range(minOffset.x, maxOffset.x), Random.Range(minOffset.y, maxOffset.y));
        }

        if (sourceTime <= Time.time)
            mr.material.mainTextureOffset = Vector2.Lerp(sourceOffset, targetOffset, (Time.time - sourceTime) / (targetTime - sourceTime));
    }
}
