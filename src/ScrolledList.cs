/*
 * Fills its container with rows cloned by a ScrolledListData, one per frame, stacks them downward
 * and resizes the container to their total height.
 */
using UnityEngine;
using System.Collections;

/**
 * A script to build a scrolled list from a set of rows in a container.
 */
public class ScrolledList : MonoBehaviour
{
    public RectTransform template;
    public ScrolledListData data;

    void OnEnable()
    {
        // Destroy all rows in list but template
        foreach (Transform child in transform)
        {
            if (child != template)
            {
                // Destroy takes effect at the end of the frame, so old rows vanish before the
                // rebuild shows new ones.
                Destroy(child.gameObject);
            }
        }
        StartCoroutine(BuildList());
    }

    IEnumerator BuildList()
    {
        int rows = data.Rows;
        float height = 0f;
        for (int i = 0; i < rows; ++i)
        {
            RectTransform clone = data.BuildRow(i, template);
            Vector3 newPosition = clone.localPosition;
            // Each row moves down by the heights above it, e.g. rows of 40 and 60 are placed at
            // offsets 0 and 40, giving a total height of 100.
            newPosition.y -= height;
            clone.transform.localPosition = newPosition;
            height += clone.sizeDelta.y;

            // Activate otherwise element will not appear
            clone.gameObject.SetActive(true);
            // Clones take a frame to initialise children (New UI Text need this apparently)
            yield return 0;
        }
        template.gameObject.SetActive(false);
        RectTransform trans = GetComponent<RectTransform>();
        // Maybe this is a bad way to do this, but we know we don't want to increase the horiz
        Vector3 rtSize = trans.sizeDelta;
        // Only the height changes; the width stays as laid out.
        rtSize.y = height;
        trans.sizeDelta = rtSize;
    }
}
