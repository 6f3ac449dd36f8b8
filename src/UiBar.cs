/*
 * A UiPanel subclass whose Start only runs the base Start.
 */
using UnityEngine;
using IxdaBex;

public class UiBar : UiPanel
{
	protected override void Start()
	{
		base.Start();
	}
}
