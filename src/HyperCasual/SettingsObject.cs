/*
 * Gives each settings asset type one shared, lazily created instance. The first read of Instance
 * loads the asset named after the type from a Settings folder under Resources. If no asset is
 * found, it uses a fresh object from ScriptableObjectCreator, and then calls Init once. Load and
 * Exists can be called without touching the shared instance.
 */
using System.IO;
using UnityEngine;

namespace HyperCasual
{
    public abstract class SettingsObject<T> : ScriptableObject where T : ScriptableObject, IInitializable
    {
        public const string SettingsDirectory = "Settings";

        [System.NonSerialized]
        private bool isInitialized;
        public bool IsInitialized
        {
            get { return isInitialized; }
            protected set { isInitialized = value; }
        }

        /// <summary>
        /// Static inside a generic class, so each T keeps its own cached instance.
        /// </summary>
        private static T instance;
        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = Load();
                    // Init runs only here, on first access; objects returned straight from Load
                    // are not initialized.
                    instance.Init();
                }
                return instance;
            }
        }

        public static T Load()
        {
            T instance = LoadFromResources();
            if (instance == null)
            {
                instance = Create();
            }
            return instance;
        }

        public static bool Exists()
        {
            T instance = LoadFromResources();
            return (instance != null);
        }

        private static T LoadFromResources()
        {
            string path = GetResourcesPath();
            return Resources.Load(path, typeof(T)) as T;
        }

        private static string GetResourcesPath()
        {
            // For a type named AudioSettings this gives Settings joined with AudioSettings, the
            // path Resources.Load searches.
            return Path.Combine(SettingsDirectory, typeof(T).Name);
        }

        private static T Create()
        {
            return ScriptableObjectCreator.CreateInstance<T>();
        }
    }
}
