/*
 * Shared settings asset for ImagFlicker: the off, dim and pressed colours, the sound clips, and
 * the random ranges in seconds for how long an image stays lit and stays dimmed.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "ImagFlickerTemplate", menuName = "Slidey Ball/Image Flicker Template", order = 3)]
public class ImagFlickerTemplate : ScriptableObject
{
	public AudioClip[]	m_clips;
	public Color		m_offColor = new Color(.25f, .25f, .25f);
	public Color		m_dimColor = new Color(.5f, .5f, .5f);
	public Color		m_mouseDownColor = new Color(1f, 1f, 1f);
	public float		minOffTime = 0.05f;
	public float		maxOffTime = 0.25f;
	public float		minOnTime = 2f;
	public float		maxOnTime = 8f;
}
