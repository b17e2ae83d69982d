// Stand-in for UnityEngine.Events (Unity engine): UnityAction delegates and UnityEvent with 0-2 arguments.
// Listeners run in the order added; Invoke runs the listeners present when it starts.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public abstract class UnityEventBase
    {
        private List<Delegate> calls = new List<Delegate>();

        protected void AddCall(Delegate call) => calls.Add(call);

        protected Delegate[] PrepareInvoke() => calls.ToArray();

        /// <summary>
        /// Unity keeps persistent listeners set in the Inspector and removes only those added by
        /// code; this stub has no persistent listeners, so the whole list is emptied.
        /// </summary>
        public void RemoveAllListeners() => calls.Clear();
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => AddCall(call);

        public void Invoke()
        {
            foreach (UnityAction call in PrepareInvoke()) call();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => AddCall(call);

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in PrepareInvoke()) call(arg0);
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => AddCall(call);

        public void Invoke(T0 arg0, T1 arg1)
        {
            foreach (UnityAction<T0, T1> call in PrepareInvoke()) call(arg0, arg1);
        }
    }
}
