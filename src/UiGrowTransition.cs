/*
 * Scales a panel from startScale up to full size when it opens and back down when it closes, over
 * transitionTime unscaled seconds. Between two panels it instead moves and resizes the target from
 * the source's position and size to its own, swapping which one is visible halfway.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using Debug = IxdaBex.Debug;

public class UiGrowTransition : PanelTransition
{
	public float transitionTime = 0.0f;
	public Vector2 startScale = Vector2.zero;

	public override float TransitionTime() { return transitionTime; }

	public override IEnumerator OnPanelOpening(UiPanel panel)
	{
		float startTime = Time.unscaledTime;
		float endTime = Time.unscaledTime + transitionTime;

		while (Time.unscaledTime <= endTime)
		{
			panel.transform.localScale = Vector3.Lerp(startScale, Vector3.one, (Time.unscaledTime - startTime) / transitionTime);
			yield return 0;
		}

		panel.transform.localScale = Vector3.one;
	}

	public override IEnumerator OnPanelClosing(UiPanel panel)
	{
		float startTime = Time.unscaledTime;
		float endTime = Time.unscaledTime + transitionTime;

		while (Time.unscaledTime <= endTime)
		{
			panel.transform.localScale = Vector3.Lerp(Vector3.one, startScale, (Time.unscaledTime - startTime) / transitionTime);
			yield return 0;
		}

		// Ends at zero scale rather than startScale, so a closed panel is fully shrunk.
		panel.transform.localScale = Vector3.zero;
	}

	public override IEnumerator OnPanelTransitioning(UiPanel from, UiPanel to)
	{
		float fromTime = Time.unscaledTime;
		float toTime = fromTime + transitionTime;

		var fromTrans = from.GetComponent<RectTransform>();
		var toTrans = to.GetComponent<RectTransform>();

		var fromPos = fromTrans.position;
		var fromSize = fromTrans.sizeDelta;

		var toPos = toTrans.position;
		var toSize = toTrans.sizeDelta;

		// The target starts hidden so only the source is seen during the first half.
		to.gameObject.SetActive(false);

		while (Time.unscaledTime < toTime)
		{
			var lerpPercent = (Time.unscaledTime - fromTime)/transitionTime;
			toTrans.position = Vector3.Lerp(fromPos, toPos, lerpPercent);
			toTrans.sizeDelta = Vector2.Lerp(fromSize, toSize, lerpPercent);

			// Past the halfway point the target is shown and the source hidden, only once.
			if (!to.gameObject.activeSelf && lerpPercent > 0.5f)
			{
				to.gameObject.SetActive(true);
				from.gameObject.SetActive(false);
			}
			// The source follows the target every frame; afterwards both get their real position
			// and size back.
			fromTrans.position = toTrans.position;
			fromTrans.sizeDelta = toTrans.sizeDelta;
			yield return 0;
		}

		fromTrans.position = fromPos;
		fromTrans.sizeDelta = fromSize;

		toTrans.position = toPos;
		toTrans.sizeDelta = toSize;

		yield break;
	}
}
