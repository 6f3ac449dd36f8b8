/*
 * Supplies the row count and builds each row from the template.
 */
using UnityEngine;

/**
 * Abstract class, extend for each list type.
 */
public abstract class ScrolledListData : MonoBehaviour
{
    public abstract int Rows { get; }
    public abstract RectTransform BuildRow(int row, RectTransform template);
}
