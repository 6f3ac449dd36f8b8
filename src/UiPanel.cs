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
        PanelTransition[] transitions = GetComponentsInChildren<PanelTransition>();
        foreach (PanelTransition transition in transitions)
        {
            StartCoroutine(transition.OnPanelClosing(transition.GetComponent<UiPanel>()));
        }
        StartCoroutine(Sleep());
    }

    private IEnumerator Sleep()
    {
        yield return new WaitForSecondsRealtime(0.5f);
        gameObject.SetActive(false);
    }
}
