/*
 * Switches a TextMeshPro text between the material it started with and the manager's disabled
 * material.
 */
using UnityEngine;
using TMPro;

/// <summary>
/// Change material of text widget to render slightly differently when disabled. Subclass of IDisableable
/// </summary>
public class UiTextDisabler : MonoBehaviour, IDisableable
{
    // Private material used while enabled
    private Material _enabledMat;
    // Text attached to this game object
    private TMP_Text _text;

    // Getter and setter to enable and disable the text colour
    public bool Enabled
    {
        get
        {
            // Reads as disabled when no text is present or any material other than the original
            // one is in use.
            return _text == null ? false : _text.fontSharedMaterial == _enabledMat;
        }
        set
        {
            if (_text == null)
            {
                return;
            }
            else
            {
                _text.fontSharedMaterial = value ? _enabledMat : UiManager.get().disabledTextMaterial;
            }
        }
    }

    private void Awake()
    {
        _text = GetComponent<TMP_Text>();
        if (_text)
        {
            _enabledMat = _text.fontSharedMaterial;
        }
    }
}
