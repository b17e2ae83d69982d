/*
 * Turns any bool delegate into a Condition. Each IsSatisfied call invokes the delegate again, so
 * the result is never cached.
 */
using System;

namespace HyperCasual.Conditions
{
    public class WrappedCondition : Condition
    {
        #region NonPublic Properties

        private Func<bool> func;

        #endregion

        #region Public Methods

        public WrappedCondition(Func<bool> func)
        {
            this.func = func;
        }

        public override bool IsSatisfied()
        {
            return func.Invoke();
        }

        #endregion
    }
}
