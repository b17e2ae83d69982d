/*
 * Singleton DataPath that returns Unity's persistent data folder. The private constructor leaves
 * the static Instance as the only object of this type.
 */
using UnityEngine;

namespace HyperCasual.Storages
{
    public class UnityPersistentDataPath : DataPath
    {
        #region Public Properties

        public static readonly UnityPersistentDataPath Instance = new UnityPersistentDataPath();

        #endregion

        #region NonPublic Properties

        private static string path;

        #endregion

        #region NonPublic Constructors

        private UnityPersistentDataPath()
        {
        }

        #endregion

        #region Public Methods

        public string Path
        {
            get
            {
                // Read on first access and kept in a static field, so later reads reuse the same
                // string.
                if (path == null) path = Application.persistentDataPath;

                return path;
            }
        }

        #endregion
    }
}
