// Stand-in for UniRx (Reactive Extensions for Unity): Unit, Subject, ReactiveProperty, Merge, DelayFrame and
// Subscribe with delegates. Self-contained (no System.Reactive); DelayFrame counts the engine's frames (EngineHost.OnFrame).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx
{
    [Serializable]
    public struct Unit
    {
        public static readonly Unit Default = new Unit();
    }

    public enum FrameCountType { Update }

    /// <summary>An observable made from its subscribe function.</summary>
    internal class AnonymousObservable<T> : IObservable<T>
    {
        private readonly Func<IObserver<T>, IDisposable> subscribe;

        public AnonymousObservable(Func<IObserver<T>, IDisposable> subscribe) { this.subscribe = subscribe; }

        public IDisposable Subscribe(IObserver<T> observer) => subscribe(observer);
    }

    /// <summary>Calls onNext for each value; no source here errs or completes.</summary>
    internal class AnonymousObserver<T> : IObserver<T>
    {
        private readonly Action<T> onNext;

        public AnonymousObserver(Action<T> onNext) { this.onNext = onNext; }

        public void OnNext(T value) => onNext(value);
        public void OnError(Exception error) => throw error;
        public void OnCompleted() { }
    }

    internal class Disposable : IDisposable
    {
        private Action dispose;

        public Disposable(Action dispose) { this.dispose = dispose; }

        public void Dispose()
        {
            var d = dispose;
            dispose = null;
            d?.Invoke();
        }
    }

    /// <summary>Observers subscribed to it get each OnNext.</summary>
    public class Subject<T> : IObservable<T>
    {
        private readonly List<IObserver<T>> observers = new List<IObserver<T>>();

        public void OnNext(T value)
        {
            foreach (var o in observers.ToArray()) o.OnNext(value);
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            observers.Add(observer);
            return new Disposable(() => observers.Remove(observer));
        }
    }

    /// <summary>A value that emits itself on Subscribe and on each change to a different value.</summary>
    public class ReactiveProperty<T> : IObservable<T>
    {
        private T value;
        private readonly Subject<T> changed = new Subject<T>();

        public ReactiveProperty() { }

        public ReactiveProperty(T initialValue) { value = initialValue; }

        public T Value
        {
            get => value;
            set
            {
                if (EqualityComparer<T>.Default.Equals(this.value, value)) return;
                this.value = value;
                changed.OnNext(value);
            }
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            observer.OnNext(value);
            return changed.Subscribe(observer);
        }
    }

    public static class Observable
    {
        /// <summary>Every value of every source, as it comes.</summary>
        public static IObservable<T> Merge<T>(params IObservable<T>[] sources)
            => new AnonymousObservable<T>(observer =>
            {
                var subscriptions = new List<IDisposable>();
                foreach (var source in sources) subscriptions.Add(source.Subscribe(observer.OnNext));
                return new Disposable(() => subscriptions.ForEach(s => s.Dispose()));
            });

        /// <summary>Each value, frameCount engine frames later (at that frame's OnFrame).</summary>
        public static IObservable<T> DelayFrame<T>(this IObservable<T> source, int frameCount, FrameCountType frameCountType = FrameCountType.Update)
            => new AnonymousObservable<T>(observer =>
            {
                var alive = true;
                var subscription = source.Subscribe(
                    x => FrameDelays.Add(Time.frameCount + frameCount, () => { if (alive) observer.OnNext(x); }));
                return new Disposable(() => { alive = false; subscription.Dispose(); });
            });
    }

    /// <summary>Pending DelayFrame items, run from the engine's frame loop; dropped on EngineHost.Reset.</summary>
    internal static class FrameDelays
    {
        private static readonly List<KeyValuePair<int, Action>> pending = new List<KeyValuePair<int, Action>>();

        static FrameDelays()
        {
            EngineHost.OnFrame += Tick;
            EngineHost.OnReset += pending.Clear;
        }

        public static void Add(int frame, Action action) => pending.Add(new KeyValuePair<int, Action>(frame, action));

        private static void Tick()
        {
            var due = pending.FindAll(p => p.Key <= Time.frameCount);
            pending.RemoveAll(p => p.Key <= Time.frameCount);
            foreach (var p in due) p.Value();
        }
    }

    public static class ObservableExtensions
    {
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext)
            => source.Subscribe(new AnonymousObserver<T>(onNext));
    }
}
