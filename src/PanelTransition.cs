/*
 * Contract for panel animations: opening, closing and panel-to-panel transitions are each a
 * coroutine given the panels, and TransitionTime reports the duration. PanelTransition lets
 * implementations be attached as components.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Debug = IxdaBex.Debug;

public interface IPanelTransition
{
	IEnumerator OnPanelOpening(UiPanel panel);
	IEnumerator OnPanelClosing(UiPanel panel);
	IEnumerator OnPanelTransitioning(UiPanel from, UiPanel to);
	float TransitionTime();
}

public abstract class PanelTransition : MonoBehaviour, IPanelTransition
{
	public abstract IEnumerator OnPanelClosing(UiPanel panel);
	public abstract IEnumerator OnPanelOpening(UiPanel panel);
	public abstract IEnumerator OnPanelTransitioning(UiPanel from, UiPanel to);

	public abstract float TransitionTime();
}
