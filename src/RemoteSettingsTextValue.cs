/*
 * On start, writes the integer stored under m_remoteSettingsKey in Unity Remote Settings,
 * formatted by Utils.FormatInt, into this object's TMP_Text; without a TMP_Text it does nothing.
 */
using UnityEngine;
using RemoteSettings = UnityEngine.RemoteSettings;
using Debug = IxdaBex.Debug;
using TMPro;

public class RemoteSettingsTextValue : MonoBehaviour
{
    public string m_remoteSettingsKey;

    // Start is called before the first frame update
    private void Start()
    {
        TMP_Text text = GetComponent<TMP_Text>();

        if(text != null)
        {
            text.text = IxdaBex.Utils.FormatInt(RemoteSettings.GetInt(m_remoteSettingsKey));
        }
    }
}
