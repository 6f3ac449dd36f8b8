/*
 * Base for loaded screens. It records each RectTransform's layout so it can be put back after
 * reparenting. On Awake, a root-level object is kept across scene loads unless destroyOnClose is
 * set.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class UiResource : MonoBehaviour
{
    public bool destroyOnClose = false;

    private bool initialised = false;

    public Vector3 InitialLocation { get; private set; }

    public Vector3 InitialScale { get; private set; }

    public Vector2 InitialSize { get; private set; }

    public Vector2 InitialAnchor { get; private set; }

    public Vector3 InitialAnchor3D { get; private set; }

    public Vector2 InitialOffsetMin { get; private set; }

    public Vector2 InitialOffsetMax { get; private set; }

    /// <summary>
    /// Called once per screen before any reparenting, so the snapshot holds the authored layout.
    /// </summary>
    public virtual void copyTransform()
    {
        var rect = GetComponent<RectTransform>();
        InitialLocation = rect.localPosition;
        InitialScale = rect.localScale;
        InitialSize = rect.sizeDelta;
        InitialAnchor = rect.anchoredPosition;
        InitialAnchor3D = rect.anchoredPosition3D;
        InitialOffsetMin = rect.offsetMin;
        InitialOffsetMax = rect.offsetMax;
    }

    public virtual void restoreTransform()
    {
        var rect = GetComponent<RectTransform>();
        rect.localScale = InitialScale;
        rect.localPosition = InitialLocation;
        rect.sizeDelta = InitialSize;
        rect.anchoredPosition = InitialAnchor;
        rect.anchoredPosition3D = InitialAnchor3D;
        // The offsets are written last, so they decide the final rect when they disagree with the
        // earlier size and position values.
        rect.offsetMin = InitialOffsetMin;
        rect.offsetMax = InitialOffsetMax;
    }

    private void Awake()
    {
       if (!initialised)
        {
            // Only root objects can be kept across loads, and destroyOnClose opts out.
            if (!destroyOnClose && transform.parent == null)
            {
                DontDestroyOnLoad(gameObject);
            }
            initialised = true;
        }
    }
}
