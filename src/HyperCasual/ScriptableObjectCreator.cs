using UnityEngine;

namespace HyperCasual
{
    public static class ScriptableObjectCreator
    {
        /// <summary>
        /// A new, unsaved instance: what SettingsObject uses when no asset exists.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return ScriptableObject.CreateInstance<T>();
        }
    }
}
