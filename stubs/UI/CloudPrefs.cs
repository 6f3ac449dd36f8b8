// Stands in for the cloud prefs plug-in (DRAROVIO.CloudPrefs): values are kept as text, the local
// copy in PlayerPrefs and the cloud copy in a file beside them (cloudprefs.json in the persistent
// data folder); nothing leaves the machine.
using System.Globalization;
using System.Text.Json;
using UnityEngine;
using UnityEngine.Events;

namespace DRAROVIO.CloudPrefs
{
    public class DrarovioCloudPrefs : MonoBehaviour
    {
        public enum ValueStore { Local, Cloud }

        /// Raised with (key, old local value, new value) for each local value that a cloud value replaces.
        public UnityEvent<string, string, string> OnLocalSetFromRemote = new UnityEvent<string, string, string>();

        // PlayerPrefs keys of the plug-in's own bookkeeping: the local keys it holds, and whether a sync happened.
        const string KeysKey = "DrarovioCloudPrefs.keys", SyncedKey = "DrarovioCloudPrefs.synced";

        static string CloudPath => Path.Combine(Application.persistentDataPath, "cloudprefs.json");

        static Dictionary<string, string> LoadCloud() => File.Exists(CloudPath)
            ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(CloudPath))
            : new Dictionary<string, string>();

        static void SaveCloud(Dictionary<string, string> cloud)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(CloudPath));
            File.WriteAllText(CloudPath, JsonSerializer.Serialize(cloud));
        }

        static List<string> LocalKeys()
        {
            var s = PlayerPrefs.GetString(KeysKey, "");
            return s.Length == 0 ? new List<string>() : s.Split('\n').ToList();
        }

        /// The stored text, or null when the store has no value for the key.
        static string Get(string key, ValueStore store)
        {
            if (store == ValueStore.Cloud) return LoadCloud().TryGetValue(key, out var v) ? v : null;
            return PlayerPrefs.HasKey(key) ? PlayerPrefs.GetString(key, "") : null;
        }

        static void Set(string key, string value, ValueStore store)
        {
            if (store == ValueStore.Cloud) { var cloud = LoadCloud(); cloud[key] = value; SaveCloud(cloud); return; }
            var keys = LocalKeys();
            if (!keys.Contains(key)) { keys.Add(key); PlayerPrefs.SetString(KeysKey, string.Join("\n", keys)); }
            PlayerPrefs.SetString(key, value);
        }

        public static int GetInt(string key, int defaultValue, ValueStore store = ValueStore.Local)
            => int.TryParse(Get(key, store), NumberStyles.Integer, CultureInfo.InvariantCulture, out int v) ? v : defaultValue;
        public static float GetFloat(string key, float defaultValue, ValueStore store = ValueStore.Local)
            => float.TryParse(Get(key, store), NumberStyles.Float, CultureInfo.InvariantCulture, out float v) ? v : defaultValue;
        public static string GetString(string key, string defaultValue, ValueStore store = ValueStore.Local)
            => Get(key, store) ?? defaultValue;

        public static void SetInt(string key, int value, ValueStore store = ValueStore.Local)
            => Set(key, value.ToString(CultureInfo.InvariantCulture), store);
        public static void SetFloat(string key, float value, ValueStore store = ValueStore.Local)
            => Set(key, value.ToString("R", CultureInfo.InvariantCulture), store);
        public static void SetString(string key, string value, ValueStore store = ValueStore.Local)
            => Set(key, value, store);

        /// True when the cloud holds any value.
        public bool HasRemoteData => LoadCloud().Count > 0;

        /// True once this device has copied to or from the cloud.
        public bool HasSynced => PlayerPrefs.GetInt(SyncedKey, 0) != 0;

        public void CopyAllLocalToRemote()
        {
            var cloud = LoadCloud();
            foreach (var key in LocalKeys()) cloud[key] = Get(key, ValueStore.Local);
            SaveCloud(cloud);
            PlayerPrefs.SetInt(SyncedKey, 1);
        }

        public void CopyAllRemoteToLocal()
        {
            foreach (var kv in LoadCloud()) SetFromRemote(kv.Key, kv.Value);
            PlayerPrefs.SetInt(SyncedKey, 1);
        }

        /// Cloud values replace the local ones; keys only this device holds go up to the cloud.
        public void Synchronise()
        {
            var cloud = LoadCloud();
            foreach (var kv in cloud) SetFromRemote(kv.Key, kv.Value);
            foreach (var key in LocalKeys()) if (!cloud.ContainsKey(key)) cloud[key] = Get(key, ValueStore.Local);
            SaveCloud(cloud);
            PlayerPrefs.SetInt(SyncedKey, 1);
        }

        void SetFromRemote(string key, string value)
        {
            var old = Get(key, ValueStore.Local);
            if (old == value) return;
            Set(key, value, ValueStore.Local);
            OnLocalSetFromRemote.Invoke(key, old ?? "", value);
        }
    }
}
