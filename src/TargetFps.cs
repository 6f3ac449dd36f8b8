/*
 * Sets the app-wide frame rate cap on start.
 */
using UnityEngine;

public class TargetFps : MonoBehaviour
{
	public int targetFrameRate = 60;

	void Start()
	{
		Application.targetFrameRate = targetFrameRate;
	}
}
