/*
 * Defines the game's settings as a fixed table of typed Preference entries backed by PlayerPrefs,
 * reached through static getters and setters keyed by Key. The table is built on first access,
 * each entry reading its saved value, or its default, once under the key's name; later reads come
 * from that cached value. Setters check or clamp by type, write PlayerPrefs, update the cache and
 * then fire the entry's OnChanged event.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

namespace IxdaBex.Common
{
    public class Preferences : MonoBehaviour
    {
        /// <summary>
        /// Each member's ordinal is its slot in the definitions table and its ToString name is the
        /// PlayerPrefs key, so renaming a member stops its saved value from being read and a member
        /// with no definition leaves a null slot.
        /// </summary>
        public enum Key
        {
            //
            // Volume accepts a value of 0 to 1.
            //
            // GetPreferenceValue<float> { 0.0f - 1.0f }
            // SetPreferenceValue( Key.SfxVolume, float value )
            SfxVolume,

            // Volume accepts a value of 0 to 1.
            //
            // GetPreferenceValue<float> { 0.0f - 1.0f }
            // SetPreferenceValue( Key.MusicVolume, float value )
            MusicVolume,

            // GetPreferenceValue<bool> { true | false }
            // SetPreferenceValue( Key.VisibleBeat, bool enabled )
            VisibleBeat,

            // GetPreferenceValue<int>
            // SetPreferenceValue( Key.Graphics, int value )
            Graphics,

            // GetPreferenceValue<int>
            // SetPreferenceValue( Key.Language, int value )
            Language,
        };

        /// <summary>
        /// Member names become the dropdown labels through Enum.GetNames, and the stored preference
        /// is the member's integer value, 0 for English through 10 for Russian.
        /// </summary>
        public enum Language
        {
            English,
            Chinese,
            German,
            Spanish,
            French,
            Italian,
            Japanese,
            Korean,
            Malaysian,
            Portuguese,
            Russian
        }

        /// <summary>
        /// Decides which setValue overload a Preference accepts; a call with an overload that does
        /// not match the type changes nothing.
        /// </summary>
        public enum Type
        {
            Boolean,
            Integer,
            Float,
            Enum,
            FreeString,
            ListString,
        }

        /// <summary>
        /// One setting's type, bounds, default and cached current value; the constructor used fixes
        /// the type, and minValue and maxValue stay 0 for Boolean, Enum and string types.
        /// </summary>
        public class Preference
        {
            public Key key { get; private set; }
            public Type type { get; private set; }
            public float minValue { get; private set; }
            public float maxValue { get; private set; }
            public object defaultValue { get; private set; }
            public object currentValue { get; private set; }
            public string[] listValues { get; private set; }
            public System.Type enumType { get; private set; }

            /// <summary>
            /// Created on first read of OnChanged, so doOnChanged skips invoking when nothing has
            /// ever asked for the event.
            /// </summary>
            private UnityEvent _onChanged;
            public UnityEvent OnChanged
            {
                get
                {
                    if (_onChanged == null)
                    {
                        _onChanged = new UnityEvent();
                    }
                    return _onChanged;
                }
            }

            //
            // boolean preference
            //
            public Preference(Key key, bool defaultValue)
            {
                this.key = key;
                this.type = Type.Boolean;
                this.defaultValue = defaultValue;
                // Saved as an int with any nonzero value read as true; a default of true becomes 1
                // for the lookup.
                this.currentValue = (PlayerPrefs.GetInt(key.ToString(), defaultValue ? 1 : 0) != 0);
            }

            //
            // enum preference
            //
            public Preference(Key key, System.Type enumType, int defaultValue)
            {
                this.key = key;
                this.type = Type.Enum;
                this.enumType = enumType;
                this.defaultValue = defaultValue;
                // Names come back in the enum's value order, so list index i matches stored int i
                // for an enum numbered from 0 without gaps, as Language is.
                this.listValues = Enum.GetNames(enumType);
                // The saved int is taken as it is here; only setValue checks it against the enum.
                this.currentValue = PlayerPrefs.GetInt(key.ToString(), defaultValue);
            }

            //
            // integer preference
            //
            public Preference(Key key, int defaultValue, int minValue = int.MinValue, int maxValue = int.MaxValue)
            {
                this.key = key;
                this.type = Type.Integer;
                this.defaultValue = defaultValue;
                this.minValue = minValue;
                this.maxValue = maxValue;
                // A loaded value is not clamped to minValue and maxValue; clamping happens only in
                // setValue.
                this.currentValue = (PlayerPrefs.GetInt(key.ToString(), defaultValue));
            }

            //
            // float preference
            //
            public Preference(Key key, float defaultValue, float minValue = float.MinValue, float maxValue = float.MaxValue)
            {
                this.key = key;
                this.type = Type.Float;
                this.defaultValue = defaultValue;
                this.minValue = minValue;
                this.maxValue = maxValue;
                this.currentValue = (PlayerPrefs.GetFloat(key.ToString(), defaultValue));
            }

            //
            // free string preference
            //
            public Preference(Key key, string defaultValue)
            {
                this.key = key;
                this.type = Type.FreeString;
                this.defaultValue = defaultValue;
                this.currentValue = (PlayerPrefs.GetString(key.ToString(), defaultValue));
            }

            //
            // string value from list preference
            //
            public Preference(Key key, string defaultValue, string[] possibleValues)
            {
                this.key = key;
                this.type = Type.ListString;
                this.defaultValue = defaultValue;
                this.listValues = possibleValues;
                this.currentValue = (PlayerPrefs.GetString(key.ToString(), defaultValue));
            }

            void doOnChanged()
            {
                if (_onChanged != null)
                {
                    _onChanged.Invoke();
                }
            }

            /// <summary>
            /// Stores true as 1 and false as 0 under the key's name, matching how the Boolean
            /// constructor reads it back.
            /// </summary>
            public void setValue(bool value)
            {
                if (this.type == Type.Boolean)
                {
                    PlayerPrefs.SetInt(key.ToString(), (value ? 1 : 0));
                    currentValue = value;
                    doOnChanged();
                }
            }

            public void setValue(float value)
            {
                if (this.type == Type.Float)
                {
                    // Clamped before saving, e.g. 1.4 for a volume with range 0 to 1 is saved and
                    // cached as 1.
                    value = Mathf.Clamp(value, this.minValue, this.maxValue);
                    PlayerPrefs.SetFloat(key.ToString(), value);
                    currentValue = value;
                    doOnChanged();
                }
            }

            public void setValue(int value)
            {
                if (type == Type.Integer)
                {
                    // Bounds are held as floats and cast back, e.g. Graphics with range 0 to 5
                    // turns 7 into 5 and -2 into 0.
                    value = Mathf.Clamp(value, (int)minValue, (int)maxValue);
                }
                else if (type == Type.Enum)
                {
                    // A value outside the enum is dropped without saving or firing OnChanged, e.g.
                    // 11 for Language, whose members run 0 to 10.
                    if (!Enum.IsDefined(enumType, value))
                    {
                        return;
                    }
                }
                else
                {
                    // Every other type ignores an int.
                    return;
                }
                PlayerPrefs.SetInt(key.ToString(), value);
                currentValue = value;
                doOnChanged();
            }

            public void setValue(string value)
            {
                if (this.type == Type.FreeString || this.type == Type.ListString)
                {
                    // A list preference accepts only an exact member of its list; a null list lets
                    // any string through, and a free string is never checked.
                    if (this.type == Type.ListString && this.listValues != null && !Array.Exists(this.listValues, element => element == value))
                    {
                        Debug.Log(string.Format("Attempting to write value {0} to preference {1}. Not a valid value", value, key));
                        return;
                    }
                    PlayerPrefs.SetString(key.ToString(), value);
                    currentValue = value;
                    doOnChanged();
                }
            }
        }

        /// <summary>
        /// Built lazily by Definitions and shared by every caller, one entry per Key at the Key's
        /// ordinal.
        /// </summary>
        private static Preference[] defs;

        private static Preference[] Definitions
        {
            get
            {
                if (defs == null)
                {
                    // Sized from the Key count so addDefinition can drop each entry at its
                    // ordinal.
                    defs = new Preference[Enum.GetNames(typeof(Key)).Length];

                    // Float ranges, i.e. 0.0f to 1.0f
                    addDefinition(new Preference(Key.SfxVolume, 1.0f, 0.0f, 1.0f));
                    addDefinition(new Preference(Key.MusicVolume, 1.0f, 0.0f, 1.0f));

                    // Boolean (set by PlayerPrefs as 0 or 1)
                    addDefinition(new Preference(Key.VisibleBeat, true));

                    // Int ranges, i.e. 0 to 5
                    // graphics quality levels in rough order of importance
                    addDefinition(new Preference(Key.Graphics, 3, 0, 5));

                    // Language is stored as the int value of a Language member with English (0) as
                    // default, and its name list is what UserPreference shows in a dropdown.
                    addDefinition(new Preference(Key.Language, typeof(Language), 0));
                }
                return defs;
            }
        }

        /// <summary>
        /// Indexes the table directly, so a Key cast from an out-of-range int throws
        /// IndexOutOfRangeException.
        /// </summary>
        public static Preference get(Key key)
        {
            return Definitions[(int)key];
        }

        /// <summary>
        /// For Boolean, Enum and string preferences the bounds read here are 0, as none are set.
        /// </summary>
        public static float getPreferenceMinValue(Key key)
        {
            return get(key).minValue;
        }

        public static float getPreferenceMaxValue(Key key)
        {
            return get(key).maxValue;
        }

        public static Type getPreferenceType(Key key)
        {
            return get(key).type;
        }

        public static string[] getPreferenceAllowedValues(Key key)
        {
            return get(key).listValues;
        }

        /// <summary>
        /// Each overload forwards to the entry's matching setValue, which ignores a value whose
        /// type does not fit the preference.
        /// </summary>
        public static void setPreferenceValue(Key key, int value)
        {
            get(key).setValue(value);
        }

        public static void setPreferenceValue(Key key, float value)
        {
            get(key).setValue(value);
        }

        public static void setPreferenceValue(Key key, bool value)
        {
            get(key).setValue(value);
        }

        public static void setPreferenceValue(Key key, string value)
        {
            get(key).setValue(value);
        }

        public static T getPreferenceValue<T>(Key key)
        {
            // Unboxes the cached object, so T must be the exact stored type: bool for Boolean, int
            // for Integer and Enum, float for Float, string for the string types; asking for int
            // on a float preference throws InvalidCastException.
            return (T)get(key).currentValue;
        }

        private static void addDefinition(Preference pref)
        {
            // A second definition for the same key overwrites the first.
            defs[(int)pref.key] = pref;
        }
    }
}
