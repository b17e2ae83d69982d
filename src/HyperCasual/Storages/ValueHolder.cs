/*
 * Serializable wrapper around one public field of any type. The parameterless constructor leaves
 * that field at the default for T.
 */
using System;

namespace HyperCasual.Storages
{
    [Serializable]
    public class ValueHolder<T>
    {
        #region Public Properties

        public T value;

        #endregion

        #region Public Constructors

        public ValueHolder(T value)
        {
            this.value = value;
        }

        public ValueHolder()
        {
        }

        #endregion
    }
}
