using UnityEngine;
using TMPro;

/// <summary>
/// Sits beside a TMP_Text: text holds a localisation key and the TMP_Text shows its localised
/// value, with %1, %2.. replaced by the matching Replacements.
/// </summary>
public class LocalisedText : MonoBehaviour
{
    [SerializeField] private string _key;
    public string[] Replacements;

    public string text
    {
        get { return _key; }
        set
        {
            _key = value;
            Refresh();
        }
    }

    /// <summary>
    /// A key set in the scene is shown as soon as the text is enabled.
    /// </summary>
    private void OnEnable()
    {
        if (!string.IsNullOrEmpty(_key))
        {
            Refresh();
        }
    }

    private void Refresh()
    {
        string value = LocalisationManager.get().GetLocalisedValue(_key);
        if (Replacements != null)
        {
            // Highest first, so %1 does not eat the start of %10.
            for (int i = Replacements.Length - 1; i >= 0; i--)
            {
                value = value.Replace("%" + (i + 1), Replacements[i]);
            }
        }
        GetComponent<TMP_Text>().text = value;
    }
}
