using UnityEngine;

namespace HyperCasual
{
    /// <summary>
    /// A MonoBehaviour with one live instance, reachable through Instance.
    /// </summary>
    public abstract class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T instance;

        /// <summary>
        /// The live instance. When none is set yet, or the kept one was destroyed with its scene
        /// (a destroyed object equals null), the scene is searched, so a newly loaded scene's
        /// instance takes over.
        /// </summary>
        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<T>();
                }
                return instance;
            }
        }

        /// <summary>
        /// The valid instance runs AwakeValidly; a second copy removes itself. A subclass that
        /// declares its own Awake hides this one, as Unity calls only the most derived Awake.
        /// </summary>
        protected virtual void Awake()
        {
            if (Instance != this)
            {
                Destroy(this);
                return;
            }

            AwakeValidly();
        }

        /// <summary>
        /// Called from Awake on the valid instance only.
        /// </summary>
        protected virtual void AwakeValidly()
        {
        }
    }
}
