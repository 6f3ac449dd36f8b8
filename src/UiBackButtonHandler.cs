/*
 * Relays UiManager's back signal to OnBackButtonPressed, and raises that signal itself when the
 * app is paused while no dialog is active.
 */
using UnityEngine.Events;
using UnityEngine;
using Debug = IxdaBex.Debug;

public class UiBackButtonHandler : MonoBehaviour
{
	public UnityEvent OnBackButtonPressed = new UnityEvent();

	void Start()
	{
		UiManager.get().OnBackPressed.AddListener(OnBackButtonPressed.Invoke);
	}

	void OnApplicationPause(bool pauseStatus)
	{
		if ( pauseStatus )
		{
			var dialog = UiManager.ActiveDialog();
			if(dialog==null)
				UiManager.get().OnBackPressed.Invoke();
		}
	}
}
