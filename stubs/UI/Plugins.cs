// Stands in for the engine's remote settings, its WWW URL escaping and the ads SDK
// (UnityEngine.Advertisements): remote settings are served from the data file the game ships; ads
// are shown to nobody and counted in Host.AdsShown.
using System.Globalization;
using System.Net;
using System.Text.Json;

namespace UnityEngine
{
    /// Serves Resources/remote_settings.json (a flat JSON object key -> value) beside the program,
    /// as the settings server would.
    public static class RemoteSettings
    {
        static Dictionary<string, JsonElement> s_values;

        static Dictionary<string, JsonElement> Values
        {
            get
            {
                if (s_values != null) return s_values;
                var path = Path.Combine(AppContext.BaseDirectory, "Resources", "remote_settings.json");
                s_values = File.Exists(path)
                    ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(path))
                    : new Dictionary<string, JsonElement>();
                return s_values;
            }
        }

        /// The value of the key, or defaultValue when the settings have no such whole number.
        public static int GetInt(string key, int defaultValue = 0)
        {
            if (key == null || !Values.TryGetValue(key, out var v)) return defaultValue;
            if (v.ValueKind == JsonValueKind.Number) return (int)v.GetDouble();
            return v.ValueKind == JsonValueKind.String && int.TryParse(v.GetString(), NumberStyles.Integer, CultureInfo.InvariantCulture, out int i)
                ? i : defaultValue;
        }
    }

    public static class WWW
    {
        /// Escapes a value for a URL query string (spaces become '+', other reserved characters %XX).
        public static string EscapeURL(string s) => WebUtility.UrlEncode(s);
    }
}

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions { public Action<ShowResult> resultCallback; }

    /// An ad is always ready; showing one counts it in Host.AdsShown and ends at once as watched to the end.
    public static class Advertisement
    {
        public static bool IsReady() => true;
        public static void Show() => Show(null);
        public static void Show(ShowOptions options)
        {
            StandIn.Host.AdsShown++;
            Debug.Log("Advertisement shown");
            options?.resultCallback?.Invoke(ShowResult.Finished);
        }
    }
}
