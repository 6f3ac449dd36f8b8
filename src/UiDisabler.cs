/*
 * Pushes one on/off flag to every IDisableable beneath it, inactive ones included, at Start and on
 * each set.
 */
using UnityEngine;
using IxdaBex;
using Debug = IxdaBex.Debug;

public class UiDisabler : MonoBehaviour
{
	public bool _enabled;
	void Start()
	{
		Enabled = _enabled;
	}

	public bool Enabled
	{
		get
		{
			return _enabled;
		}
		set
		{
			_enabled = value;
			foreach (var d in GetComponentsInChildren<IDisableable>(true))
			{
				d.Enabled = value;
			}
		}
	}
}
