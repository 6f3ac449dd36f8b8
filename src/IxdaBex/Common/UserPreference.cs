/*
 * Binds one UI control on the same object to the preference named by key. Each enable copies the
 * saved value, plus the range for sliders or the options for a legacy dropdown, into the control.
 * The first enable also hooks the control's change event so user edits are written back through
 * Preferences. The preference type decides which control is fetched.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Events;

namespace IxdaBex.Common
{
    public class UserPreference : MonoBehaviour
    {
        public Preferences.Key key;
        private Preferences.Type type;
        /// <summary>
        /// Stays true for the component's lifetime; nothing here resets it.
        /// </summary>
        private bool listening;

        private void OnEnable()
        {
            type = Preferences.getPreferenceType(key);
            if (type == Preferences.Type.Boolean)
            {
                // A Boolean preference needs a Toggle on this object; GetComponent returns null
                // otherwise and the next line throws.
                Toggle t = GetComponent<Toggle>();
                t.isOn = Preferences.getPreferenceValue<bool>(key);
                // Values are shown on every enable; the listener is added on the first one only.
                if (!listening) t.onValueChanged.AddListener((bool value) => { Preferences.setPreferenceValue(key, value); });
            }
            else
            if (type == Preferences.Type.Enum)
            {
                Dropdown d = GetComponent<Dropdown>();
                TMP_Dropdown td = GetComponent<TMP_Dropdown>();

                // Either or both dropdown kinds may be present; only the legacy Dropdown gets its
                // options rebuilt from the enum names, and the TMP one keeps whatever options it
                // has.
                if (d)
                {
                    List<Dropdown.OptionData> list = new List<Dropdown.OptionData>();
                    foreach (string str in Preferences.getPreferenceAllowedValues(key))
                    {
                        list.Add(new Dropdown.OptionData(str));
                    }
                    d.options = list;
                    // The stored int selects the option by index, e.g. Language 2 selects the
                    // third name, German.
                    d.value = Preferences.getPreferenceValue<int>(key);
                    if (!listening) d.onValueChanged.AddListener((int value) => { Preferences.setPreferenceValue(key, value); });
                }
                if (td)
                {
                    td.value = Preferences.getPreferenceValue<int>(key);
                    if (!listening) td.onValueChanged.AddListener((int value) => { Preferences.setPreferenceValue(key, value); });
                }
            }
            else
            if (type == Preferences.Type.Integer)
            {
                Slider s = GetComponent<Slider>();
                // Whole-number mode keeps the slider on integer steps, e.g. Graphics 0 to 5 gives
                // six positions; the listener still casts the float it reports to int.
                s.wholeNumbers = true;
                s.minValue = (int)Preferences.getPreferenceMinValue(key);
                s.maxValue = (int)Preferences.getPreferenceMaxValue(key);
                s.value = Preferences.getPreferenceValue<int>(key);
                if (!listening) s.onValueChanged.AddListener((float value) => { Preferences.setPreferenceValue(key, (int)value); });
            }
            else
            if (type == Preferences.Type.Float)
            {
                // Float preferences use the slider's continuous range, e.g. 0 to 1 for the
                // volumes.
                Slider s = GetComponent<Slider>();
                s.wholeNumbers = false;
                s.minValue = Preferences.getPreferenceMinValue(key);
                s.maxValue = Preferences.getPreferenceMaxValue(key);
                s.value = Preferences.getPreferenceValue<float>(key);
                if (!listening) s.onValueChanged.AddListener((float value) => { Preferences.setPreferenceValue(key, value); });
            }
            listening = true;
        }
    }
}
