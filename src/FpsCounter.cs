/*
 * Shows the frame rate in a TMP text, refreshed once every averageFrames frames as that count
 * divided by the unscaled seconds those frames took.
 */
using TMPro;
using UnityEngine;

[RequireComponent(typeof(TMP_Text))]
public class FpsCounter : MonoBehaviour
{
    private TMP_Text text;

    private int frameCount;
    private float startTime;
    public int averageFrames = 5;

    void Start()
    {
        text = GetComponent<TMP_Text>();
    }

    void Update()
    {
        if (frameCount == 0)
        {
            // startTime is 0 before the first refresh, so that refresh shows 0.
            if (startTime == 0)
            {
                text.text = "0";
            }
            else
            {
                // E.g. 5 frames in 0.1 s shows 50.00.
                text.text = (averageFrames / (Time.unscaledTime - startTime)).ToString("F");
            }
            frameCount = averageFrames;
            startTime = Time.unscaledTime;
        }

        --frameCount;
    }
} 
