/*
 * At start, sets the grid's cell width to columnPct of the parent canvas width and keeps the cell
 * height; e.g. 0.25 of 1080 gives 270.
 */
using UnityEngine;
using UnityEngine.UI;

public class GridLayoutAdjuster : MonoBehaviour
{
    public float columnPct;

    void Start()
    {
        var canvas = GetComponentInParent<Canvas>();
        var rt = canvas.GetComponent<RectTransform>();
        GetComponent<GridLayoutGroup>().cellSize =
            new Vector2(rt.sizeDelta.x * columnPct, GetComponent<GridLayoutGroup>().cellSize.y);
    }
}
