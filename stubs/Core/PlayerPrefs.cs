// Stands in for the engine's PlayerPrefs: typed values kept in a file under the persistent data folder, written on each change.
using System.Globalization;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, string> s_values;   // key -> "i:5", "f:0.5" or "s:text"
        static string FilePath => Path.Combine(StandIn.Host.PersistentDataPath, "playerprefs.json");
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        internal static void Forget() => s_values = null;

        static Dictionary<string, string> Values
        {
            get
            {
                if (s_values != null) return s_values;
                s_values = File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) : null;
                return s_values ??= new Dictionary<string, string>();
            }
        }

        static void Put(string key, string tagged)
        {
            Values[key] = tagged;
            // Every change is written to the file at once in this stub, whereas Unity keeps
            // changes in memory until PlayerPrefs.Save is called or the application quits.
            Write();
        }
        static string Read(string key, char type) => Values.TryGetValue(key, out var v) && v.Length >= 2 && v[0] == type ? v.Substring(2) : null;

        public static void SetInt(string key, int value) => Put(key, "i:" + value.ToString(Inv));
        public static void SetFloat(string key, float value) => Put(key, "f:" + value.ToString("R", Inv));
        public static void SetString(string key, string value) => Put(key, "s:" + value);
        public static int GetInt(string key, int defaultValue = 0) => Read(key, 'i') is string s ? int.Parse(s, Inv) : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => Read(key, 'f') is string s ? float.Parse(s, Inv) : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Read(key, 's') ?? defaultValue;
        public static bool HasKey(string key) => Values.ContainsKey(key);
        static void Write()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        }
    }
}
