/*
 * Wraps a KeyValueStore so that a value is replaced only when a checker approves the change from
 * old to new. Checkers are looked up first by key, then by value type. Each write that goes
 * through is saved at once. A shared default instance is built lazily over the "DefaultKVS" store.
 */
using System;
using System.Collections.Generic;

namespace HyperCasual.Storages
{
    public class AutoOverwriteValueStore
    {
        #region Defaults

        private static AutoOverwriteValueStore defaultInstance;

        #endregion


        #region Fields

        private KeyValueStore keyValueStore;

        /// <summary>
        /// Stored as object because each key may hold a checker of a different T. Set casts it
        /// back.
        /// </summary>
        private Dictionary<string, object> overwriteCheckers = new Dictionary<string, object>();

        private Dictionary<Type, object> defaultChckers = new Dictionary<Type, object>();

        #endregion


        #region Defaults

        public AutoOverwriteValueStore(KeyValueStore kvs)
        {
            this.keyValueStore = kvs;

            // Only these five types get defaults. Setting any other type without a key checker
            // throws.
            this.SetDefaultChecker<int>(OverwriteCheckers.IntGreater);
            this.SetDefaultChecker<long>(OverwriteCheckers.LongGreater);
            this.SetDefaultChecker<float>(OverwriteCheckers.FloatGreater);
            this.SetDefaultChecker<double>(OverwriteCheckers.DoubleGreater);
            this.SetDefaultChecker<string>(OverwriteCheckers.StringNotSame);
        }

        public static AutoOverwriteValueStore Default
        {
            get
            {
                if (defaultInstance == null)
                {
                    defaultInstance = new AutoOverwriteValueStore(KeyValueStore.Get("DefaultKVS"));
                }
                return defaultInstance;
            }
        }

        #endregion

        #region Configure

        public void SetDefaultChecker<T>(OverwriteChecker<T> checker)
        {
            defaultChckers[typeof(T)] = checker;
        }

        public void RegisterChecker<T>(string key, OverwriteChecker<T> checker)
        {
            // A key checker replaces any earlier one for that key and takes precedence over the
            // type default.
            overwriteCheckers[key] = checker;
        }

        #endregion

        #region Save/Load

        public T Get<T>(string key)
        {
            return keyValueStore.Get<T>(key);
        }

        public bool Set<T>(string key, T v)
        {
            OverwriteChecker<T> checker;
            if (overwriteCheckers.ContainsKey(key))
            {
                // If the registered checker's type differs from T, the as cast gives null and Set
                // throws rather than using the default.
                checker = overwriteCheckers[key] as OverwriteChecker<T>;
            }
            else
            {
                checker = GetDefaultChecker<T>();
            }

            return Set<T>(key, v, checker);
        }

        public bool Set<T>(string key, T v, OverwriteChecker<T> checker)
        {
            if (checker == null)
            {
                throw new Exception("OverwriterChcker's type and passed value type aren't match'");
            }

            // The first write for a key skips the checker and is always stored and saved.
            if (!keyValueStore.HasKey(key))
            {
                if (StorageLogLevel.LogLevel == Storages.LogLevel.Debug) UnityEngine.Debug.LogFormat("Save value for {0} to {1}", key, v);
                keyValueStore.Set<T>(key, v);
                keyValueStore.Save();
                return true;
            }

            T oldValue = keyValueStore.Get<T>(key);

            // A false result leaves the stored value unchanged, skips the save and returns false.
            if (checker.NeedOverwrite(oldValue, v))
            {
                if (StorageLogLevel.LogLevel == Storages.LogLevel.Debug) UnityEngine.Debug.LogFormat("Update value for {0} to {1}", key, v);
                keyValueStore.Set<T>(key, v);
                keyValueStore.Save();
                return true;
            }

            return false;
        }

        public bool Remove(string key)
        {
            return keyValueStore.Remove(key);
        }

        private OverwriteChecker<T> GetDefaultChecker<T>()
        {
            if (defaultChckers.ContainsKey(typeof(T)))
            {
                // The entry under typeof(T) was stored by SetDefaultChecker<T>, so the cast
                // matches.
                return (OverwriteChecker<T>)defaultChckers[typeof(T)];
            }
            else
            {
                return null;
            }
        }

        #endregion

        #region RemoveRegion

        public void RemoveAll()
        {
            // This clears the underlying store. Registered checkers remain.
            keyValueStore.RemoveAll();
        }

        #endregion
    }
}
