/*
 * OverwriteChecker that hands the decision to a supplied function. It passes the stored value
 * first and the new value second, and returns the function's result unchanged.
 */
using System;

namespace HyperCasual.Storages
{
    public class WithFuncOverwriteChcker<T> : OverwriteChecker<T>
    {
        #region Privates

        private Func<T, T, bool> func;

        #endregion

        #region Public Methods

        public WithFuncOverwriteChcker(Func<T, T, bool> func)
        {
            this.func = func;
        }

        public bool NeedOverwrite(T onStorage, T passed)
        {
            return func(onStorage, passed);
        }

        #endregion
    }
}
