/*
 * Rocks the local rotation forever: from fromRotation to toRotation over transitionTime, a hold of
 * endTime, back over transitionTime, another hold, then repeat.
 */
using UnityEngine;

public class Wobbler : MonoBehaviour
{
    public Vector3 fromRotation = new Vector3(0, 0, 5);
    public Vector3 toRotation = new Vector3(0, 0, -5);
    public float transitionTime = 0.3f;
    public float endTime = 0.1f;
    public bool ignoreTimeScale;

    private Quaternion from;
    private Quaternion to;

    private float targetTime;
    private float totalSequenceTime;

	private void Start()
	{
        from = Quaternion.Euler(fromRotation);
        to = Quaternion.Euler(toRotation);
        totalSequenceTime = (transitionTime + endTime) * 2;
	}

	private void Update()
	{
        var now = ignoreTimeScale ? Time.unscaledTime : Time.time;
        // The position in the cycle comes from the global clock, so wobblers with the same
        // settings stay in step; the defaults give a 0.8 s cycle, and e.g. a time of 2.5 s is 0.1
        // s in, a third of the way to toRotation.
        var time = now % totalSequenceTime;
        if (time < transitionTime)
        {
            transform.localRotation = Quaternion.Lerp(from, to, time / transitionTime);
        }
        else if (time < transitionTime + endTime)
        {
            transform.localRotation = to;
        }
        else if (time < transitionTime + endTime + transitionTime)
        {
            transform.localRotation = Quaternion.Lerp(to, from, (time - (transitionTime + endTime)) / transitionTime);
        }
        else
        {
            transform.localRotation = from;
        }
	}
}
