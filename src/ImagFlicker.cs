using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using IxdaBex.Common;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;

/// <summary>
/// A simple Image that synchronises its flickering with all ImageFlickers.
/// The Image's color is assumed to be the full power, which is dimmed by
/// the templates m_dimColor (for a brief period).
/// On mouse down and up, the color is bumped to give a thumb up sensation
/// and the mouse down/up event is forwarded to a parent handler if possible.
///
/// </summary>
[RequireComponent(typeof(Image))]
public class ImagFlicker : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDisableable
{
	private Image				m_image;
	private Color				m_litColor;
	private AudioSource			m_audioSource;
	private Coroutine			m_flicker;
	public ImagFlickerTemplate	m_template;
	private bool				m_isOnSet;
	private bool				m_isOn;

	// IDisableable interface
	public bool Enabled
	{
		get
		{
			return m_isOn;
		}
		set
		{
			if(value)
				turnOn();
			else
				turnOff();
		}
	}
	
	/// <summary>
	/// Without a template the component stays inert: no image is cached, so later color writes are
	/// skipped by setColor's null check.
	/// </summary>
	private void Awake()
	{
		if(!m_template)
		{
			Debug.LogError("No ImageFlickr template!", gameObject);
			return;
		}

		// An AudioSource is added only when the template has clips, so doFlicker plays sound only
		// in that case; spatialBlend 0 makes it purely 2D.
		if(m_template.m_clips.Length > 0)
		{
			m_audioSource = gameObject.AddComponent<AudioSource>();
			m_audioSource.spatialBlend = 0;
		}
		
		m_image = GetComponent<Image>();
		m_litColor = m_image.color;
	}
	
	private void OnEnable()
	{
		if(!m_image)
		{
			m_image = GetComponent<Image>();
			m_litColor = m_image.color;
		}

		// Until turnOn or turnOff has been called, the flicker defaults to on; after that,
		// re-enabling resumes only if it was left on.
		if(!m_isOnSet)
		{
			startFlicker();
			m_isOn = true;
		}
		else if(m_isOn)
		{
			startFlicker();
		}
	}

	public void turnOff(bool recursive=true)
	{
		if(!m_isOn)
			return;

		// Marks that the state was chosen explicitly, so OnEnable stops forcing it back on.
		m_isOnSet = true;

		// This must run while m_isOn is still true, because stopFlicker returns early when it is
		// off.
		stopFlicker();

		if(recursive)
		{
			// GetComponentsInChildren includes this object too, so it is skipped; children are
			// switched non-recursively because this call already covers the whole subtree.
			ImagFlicker[] flickers = GetComponentsInChildren<ImagFlicker>();
			foreach(ImagFlicker imag in flickers)
			{
				if(imag==this)
					continue;

				imag.turnOff(false);
			}
		}

		setColor(m_template.m_offColor);
		m_isOn = false;
	}
	
	public void turnOn(bool recursive=true)
	{
		if(m_isOn)
			return;

		m_isOnSet = true;

		if(recursive)
		{
			ImagFlicker[] flickers = GetComponentsInChildren<ImagFlicker>();
			foreach(ImagFlicker imag in flickers)
			{
				if(imag==this)
					continue;

				imag.turnOn(false);
			}
		}

		startFlicker();
		m_isOn = true;
	}

	private void startFlicker()
	{
		// Coroutines cannot start on an inactive object; the flicker restarts from OnEnable
		// instead.
		if(!isActiveAndEnabled)
		{
			m_flicker = null;
			return;
		}

		// Stops any running loop so that two coroutines never drive the same color.
		if(m_flicker != null)
			StopCoroutine(m_flicker);

		m_flicker = StartCoroutine(doFlicker());
	}

	private void stopFlicker()
	{
		if(!isActiveAndEnabled)
		{
			m_flicker = null;
			return;
		}

		if(!m_isOn)
			return;

		if(m_flicker != null)
		{
			StopCoroutine(m_flicker);
			m_flicker = null;
		}

		setColor(m_litColor);
	}

	private void setColor(Color c)
	{
		if(m_image)
			m_image.color = c;
	}

	public void OnPointerDown( PointerEventData eventData )
	{
		if(!m_isOn)
			return;

		// Includes this object, so the pressed color is shown across the whole subtree; children
		// switched off on their own keep their off color.
		ImagFlicker[] flickers = GetComponentsInChildren<ImagFlicker>();
		foreach(ImagFlicker imag in flickers)
		{
			if(!imag.m_isOn)
				continue;
			imag.stopFlicker();
			imag.setColor(m_template.m_mouseDownColor);
		}

		// The search starts at the parent because GetComponentInParent includes the object itself,
		// which would otherwise find this handler and recurse.
		IPointerDownHandler handler = gameObject.transform.parent.GetComponentInParent<IPointerDownHandler>();
		if(handler!=null)
			handler.OnPointerDown(eventData);
	}

	public void OnPointerUp( PointerEventData eventData )
	{
		if(!m_isOn)
			return;
		
		ImagFlicker[] flickers = GetComponentsInChildren<ImagFlicker>();
		foreach(ImagFlicker imag in flickers)
			if(imag.m_isOn)
				imag.startFlicker();

		IPointerUpHandler handler = gameObject.transform.parent.GetComponentInParent<IPointerUpHandler>();
		if(handler!=null)
			handler.OnPointerUp(eventData);
	}

	IEnumerator doFlicker()
	{
		Color on = m_image.color;

		// The loop checks the component's enabled flag, not the object's activity; a deactivated
		// object stops the coroutine anyway.
		while(enabled)
		{
			setColor(m_litColor);
			// Unscaled real time keeps the flicker running while the game is paused through
			// timeScale.
			yield return new WaitForSecondsRealtime(Random.Range(m_template.minOnTime, m_template.maxOnTime));

			// In case disable occurred while wating for the lit
			if(!enabled)
				break;

			setColor(m_template.m_dimColor);

			if(m_audioSource)
			{
				m_audioSource.PlayOneShot(
					m_template.m_clips[Random.Range(0, m_template.m_clips.Length)],
					Preferences.getPreferenceValue<float>(Preferences.Key.SfxVolume));
			}

			// The dim phase lasts from minOffTime to maxOffTime seconds, then the loop relights
			// the image.
			yield return new WaitForSecondsRealtime(Random.Range(m_template.minOffTime, m_template.maxOffTime));
		}

		setColor(m_litColor);
	}
}
