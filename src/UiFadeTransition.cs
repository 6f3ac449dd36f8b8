/*
 * Fades this object's Image alpha over transitionTime unscaled seconds: from 1 to 0 as a panel
 * opens and from 0 to 1 as it closes, or the reverse with reverseFade. fadeIn and fadeOut can skip
 * either half; panel-to-panel transitions do nothing here.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class UiFadeTransition : PanelTransition
{
	public float transitionTime = 0.0f;
	public bool reverseFade = false;
	public bool fadeIn = true;
	public bool fadeOut = true;

	public override float TransitionTime() { return transitionTime; }

	public override IEnumerator OnPanelOpening(UiPanel panel)
	{
		if (!fadeIn ) yield break;
		
		float startTime = Time.unscaledTime;
		float endTime = Time.unscaledTime + transitionTime;

		Image img = GetComponent<Image>();

		if(!img)
			yield break;

		var c = img.color;

		while (Time.unscaledTime <= endTime)
		{
			// At 0.25 s into a 0.5 s fade, alpha is Lerp(1, 0, 0.5) = 0.5; Lerp clamps its factor,
			// so a frame past the end stays at 0.
			c.a = Mathf.Lerp(1, 0, (Time.unscaledTime - startTime) / transitionTime);
			if (reverseFade) c.a = 1 - c.a;
			img.color = c;
			yield return 0;
		}

		// Sets the exact final alpha after the loop, since the last frame seldom lands on endTime.
		c.a = 0;
		if (reverseFade) c.a = 1 - c.a;
		img.color = c;
	}

	public override IEnumerator OnPanelClosing(UiPanel panel)
	{
		if (!fadeOut) yield break;

		float startTime = Time.unscaledTime;
		float endTime = Time.unscaledTime + transitionTime;

		Image img = GetComponent<Image>();

		if (!img)
			yield break;

		var c = img.color;

		while (Time.unscaledTime <= endTime)
		{
			c.a = Mathf.Lerp(0, 1, (Time.unscaledTime - startTime) / transitionTime);
			if (reverseFade) c.a = 1 - c.a;
			img.color = c;
			yield return 0;
		}

		c.a = 1;
		if (reverseFade) c.a = 1 - c.a;
		img.color = c;
	}

	public override IEnumerator OnPanelTransitioning(UiPanel from, UiPanel to)
	{
		yield break;
	}
}
