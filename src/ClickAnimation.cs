/*
 * Sets the object's scale to clickScale while a pointer is held on it, then puts back the scale it
 * had just before the press.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ClickAnimation : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public Vector3 clickScale = Vector3.one;

    private Vector3 startScale;

    public void OnPointerDown(PointerEventData eventData)
    {
        startScale = transform.localScale;
        transform.localScale = clickScale;
    }
    public void OnPointerUp(PointerEventData eventData)
    {
        transform.localScale = startScale;
    }
}
