/*
 * Slides panels on and off along one of four directions, rolled at random per slide when set to
 * Random, over transitionTime unscaled seconds. The distance is the canvas size or, with
 * edgeBased, the panel size minus the gap between UiManager's uiResolution and ActualResolution. A
 * panel-to-panel transition closes the source fully before opening the target.
 */
using System.Collections;
using System;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

public class UiSlideTransition : PanelTransition
{
	public enum Direction
	{
		Random = -1,
		Left,	// These must start at 0 and be written consecutively
		Right,
		Top,
		Bottom
	} ;

	public float transitionTime = 0.5f;
	public float growTransitionTime = 0.1f;
	public float startDelay = 0f;
	public bool edgeBased = false;
	public bool bounce = true;
	public Direction inDirection = Direction.Random;
	public Direction outDirection = Direction.Random;

	private void OnStart()
	{
	}

	public override float TransitionTime() { return transitionTime; }

	private Vector3 directionVector(Direction direction, Vector2 scale)
	{
		if (direction == Direction.Random)
		{
			// Range's int upper bound is exclusive, hence the + 1 so Bottom can be picked.
			direction = (Direction)UnityEngine.Random.Range((int)Direction.Left, (int)Direction.Bottom + 1);
		}

		switch (direction)
		{
			case Direction.Right:
				return Vector3.right * scale.x;
			case Direction.Top:
				return Vector3.up * scale.y;
			case Direction.Bottom:
				return Vector3.down * scale.y;
			case Direction.Left:
				return Vector3.left * scale.x;
			default:
				return Vector3.zero;
		}
	}

	private Vector3 inDirectionVector(Vector2 scale)
	{
		return directionVector(inDirection, scale);
	}

	private Vector3 outDirectionVector(Vector2 scale)
	{
		return directionVector(outDirection, scale);
	}

	private Vector2 slideVector(UiPanel panel)
	{
		if (edgeBased)
		{
			var rt = panel.GetComponent<RectTransform>();
			// Example: a 400-wide panel with uiResolution width 1080 and ActualResolution width
			// 1000 slides 400 - 80 = 320.
			return rt.sizeDelta - (UiManager.get().uiResolution - UiManager.get().ActualResolution);
		}
		else
		{
			var rt = panel.GetComponentInParent<CanvasScaler>().GetComponent<RectTransform>();
			return rt.sizeDelta;
		}
	}

	public override IEnumerator OnPanelOpening(UiPanel panel)
	{
		if(!panel)
			yield break;

		Debug.Log("OnPanelOpening() - " + panel.name);
		var rt = panel.GetComponent<RectTransform>();

		panel.restoreTransform();
		Vector3 startPosition = rt.localPosition;
		// One direction for the padding and the slide, so a Random direction is rolled only once.
		var inVector = inDirectionVector(Vector2.one);
		if (edgeBased)
		{
			// With edgeBased, the resting point moves half the resolution gap away from the entry
			// side.
			var paddingVector = ((UiManager.get().uiResolution - UiManager.get().ActualResolution) / 2);
			startPosition -= Vector3.Scale(inVector, paddingVector);
		}
		var endPosition = startPosition;
		// With bounce the panel starts 10% further out and covers that extra distance in the same
		// time.
		startPosition += Vector3.Scale(inVector, slideVector(panel)) * (bounce ? 1.1f : 1.0f);

		// The panel stays hidden, already placed at its start point, while startDelay runs, and is
		// shown once sliding begins.
		rt.gameObject.SetActive(false);
		if (startDelay != 0)
		{
			rt.localPosition = startPosition;
			yield return new WaitForSecondsRealtime(startDelay);
		}

		rt.gameObject.SetActive(true);
		float startTime = Time.unscaledTime;
		float endTime = startTime + transitionTime;

		while (Time.unscaledTime <= endTime)
		{
			rt.localPosition = Vector3.Lerp(startPosition, endPosition, (Time.unscaledTime - startTime) / transitionTime);
			yield return 0;
		}

		rt.localPosition = endPosition;
	}

	public override IEnumerator OnPanelClosing(UiPanel panel)
	{
		if(!panel)
			yield break;

		Debug.Log("OnPanelClosing() - " + panel.name);
		var rt = panel.GetComponent<RectTransform>();

		float startTime = Time.unscaledTime;
		float endTime = Time.unscaledTime + transitionTime;

		var startPosition = rt.localPosition;

		var endPosition = rt.localPosition;
		// Closing adds no padding or extra distance, and a Random direction is rolled anew here.
		endPosition += outDirectionVector(slideVector(panel));

		while (Time.unscaledTime <= endTime)
		{
			panel.GetComponent<RectTransform>().localPosition = Vector3.Lerp(startPosition, endPosition, (Time.unscaledTime - startTime) / transitionTime);
			yield return 0;
		}

		panel.GetComponent<RectTransform>().localPosition = endPosition;
	}

	public override IEnumerator OnPanelTransitioning(UiPanel from, UiPanel to)
	{
		// The target stays hidden while the source slides out; each step waits for the one before
		// it.
		to.gameObject.SetActive(false);

		yield return OnPanelClosing(from);
		from.gameObject.SetActive(false);
		yield return OnPanelOpening(to);
	}
}
