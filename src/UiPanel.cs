/*
 * A screen that can fade itself out: UnLoad runs every child PanelTransition closing effect, then
 * deactivates the object after half a second of real time, so it also works while time scale is 0.
 */
using System.Collections;
using UnityEngine;
using IxdaBex;

public class UiPanel : UiResource
{
    public bool autoStart = false;

    protected virtual void Start()
    {
        if (autoStart)
        {
        }
    }

    public void UnLoad()
    {
        // Nothing to unload when the object is already inactive.
        if (!gameObject.active)
        {
            return;
        }
        PanelTransition[] panels = GetComponentsInChildren<PanelTransition>();
        foreach (PanelTransition panel in panels)
        {
            StartCoroutine(panel.OnPanelClosing(panel.GetComponent<UiPanel>()));
        }
        StartCoroutine(Sleep());
    }

    private IEnumerator Sleep()
    {
        yield return new WaitForSecondsRealtime(0.5f);
        gameObject.SetActive(false);
    }
}
