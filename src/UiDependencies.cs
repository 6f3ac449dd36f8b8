/*
 * Holds a UiManager reference on each named canvas while the panel is open: incremented on opening
 * and decremented on closing, so the two calls must pair.
 */
using System.Collections.Generic;
using UnityEngine;
using IxdaBex;
using Debug = IxdaBex.Debug;

public class UiDependencies : MonoBehaviour
{
	public List<string> uiDependencies;

	void OnPanelOpened()
	{
		foreach (string canvasName in uiDependencies)
		{
			UiManager.incrementUiReference(canvasName);
		}
	}

	void OnPanelClosed()
	{
		foreach (string canvasName in uiDependencies)
		{
			UiManager.decrementUiReference(canvasName);
		}
	}
}
