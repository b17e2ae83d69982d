// Stand-in for UnityEngine.MonoBehaviour (Unity engine): coroutines, Invoke, print; and the yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Script base. Awake, OnEnable, Start, Update... are found by name (private or public) and sent by EngineHost.</summary>
    public class MonoBehaviour : Behaviour
    {
        /// <summary>Runs to the first yield now; later steps run each frame after Update. Stops when the object goes inactive or is destroyed.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (gameObject is null || !gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{name}' is inactive!");
                return null;
            }
            var co = new Coroutine(this, routine);
            EngineHost.coroutines.Add(co);
            co.Step();
            return co;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine is not null && ReferenceEquals(routine.owner, this)) routine.done = true;
        }

        public void StopAllCoroutines()
        {
            foreach (var c in EngineHost.coroutines) if (ReferenceEquals(c.owner, this)) c.done = true;
        }

        /// <summary>Calls the method by name after time seconds (scaled time), even when disabled; Destroy cancels it.</summary>
        public void Invoke(string methodName, float time) => EngineHost.invokes.Add((this, methodName, Time.time + time));
        public void CancelInvoke() => EngineHost.invokes.RemoveAll(i => ReferenceEquals(i.mb, this));
        public void CancelInvoke(string methodName) => EngineHost.invokes.RemoveAll(i => ReferenceEquals(i.mb, this) && i.method == methodName);

        public static void print(object message) => Debug.Log(message);
    }

    public class YieldInstruction { }

    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>A nested enumerator that keeps the coroutine waiting while keepWaiting is true.</summary>
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => !predicate();
    }

    /// <summary>A running coroutine: a stack of enumerators (nested ones run inside) and what it waits for.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        object wait;
        int waitFrame;
        float resumeAt;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        /// <summary>null and other values wait one frame, WaitForSeconds its time, a Coroutine its end.</summary>
        internal bool Ready => wait is Coroutine c ? c.done
            : Time.frameCount > waitFrame && (wait is not WaitForSeconds || Time.time >= resumeAt);

        internal void Step()
        {
            while (!done && stack.Count > 0)
            {
                var e = stack.Peek();
                bool more;
                try { more = e.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex); break; }
                if (done) return;
                if (!more) { stack.Pop(); continue; }
                wait = e.Current;
                if (wait is IEnumerator inner) { stack.Push(inner); continue; }
                waitFrame = Time.frameCount;
                if (wait is WaitForSeconds w) resumeAt = Time.time + w.seconds;
                return;
            }
            done = true;
        }
    }
}
