using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace HyperCasual.Storages
{
    /// <summary>
    /// Named values of any serializable type, kept in a JSON file under the persistent data path.
    /// Get gives one store per name, opened from what was last saved; Set changes only memory
    /// until Save.
    /// </summary>
    public class KeyValueStore
    {
        #region Types

        [Serializable]
        private class Entry
        {
            public string key;
            public string json;
        }

        [Serializable]
        private class StoreData
        {
            public List<Entry> entries = new List<Entry>();
        }

        #endregion

        #region Fields

        private static readonly DataPath dataPath = UnityPersistentDataPath.Instance;

        private static readonly Dictionary<string, KeyValueStore> stores = new Dictionary<string, KeyValueStore>();

        private readonly string filePath;

        /// <summary>
        /// Each value as the JSON of a ValueHolder, so values of any serializable type round-trip.
        /// </summary>
        private readonly Dictionary<string, string> values = new Dictionary<string, string>();

        #endregion

        #region Open

        private KeyValueStore(string name)
        {
            filePath = Path.Combine(dataPath.Path, name + ".kvs.json");
            if (File.Exists(filePath))
            {
                foreach (var entry in JsonUtility.FromJson<StoreData>(File.ReadAllText(filePath)).entries)
                {
                    values[entry.key] = entry.json;
                }
            }
        }

        public static KeyValueStore Get(string name)
        {
            KeyValueStore store;
            if (!stores.TryGetValue(name, out store))
            {
                store = new KeyValueStore(name);
                stores[name] = store;
            }
            return store;
        }

        #endregion

        #region Save/Load

        public bool HasKey(string key)
        {
            return values.ContainsKey(key);
        }

        /// <summary>
        /// default(T) when the key is missing.
        /// </summary>
        public T Get<T>(string key)
        {
            string json;
            if (!values.TryGetValue(key, out json)) return default(T);

            return JsonUtility.FromJson<ValueHolder<T>>(json).value;
        }

        public bool GetBool(string key)
        {
            return Get<bool>(key);
        }

        public int GetInt(string key)
        {
            return Get<int>(key);
        }

        public void Set<T>(string key, T value)
        {
            values[key] = JsonUtility.ToJson(new ValueHolder<T>(value));
        }

        public void Save()
        {
            var data = new StoreData();
            foreach (var pair in values)
            {
                data.entries.Add(new Entry { key = pair.Key, json = pair.Value });
            }

            Directory.CreateDirectory(Path.GetDirectoryName(filePath));
            File.WriteAllText(filePath, JsonUtility.ToJson(data));
        }

        #endregion

        #region RemoveRegion

        public bool Remove(string key)
        {
            return values.Remove(key);
        }

        /// <summary>
        /// Wipes the store: every value and the saved file.
        /// </summary>
        public void RemoveAll()
        {
            values.Clear();
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }
        }

        #endregion
    }
}
