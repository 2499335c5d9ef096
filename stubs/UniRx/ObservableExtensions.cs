// Stand-in for UniRx: Subscribe(onNext). As under Unity, an exception thrown by the
// handler is logged and the subscription stays alive; an error reaching the end of the
// chain is logged.
using System;
using UnityEngine;

namespace UniRx
{
    public static class ObservableExtensions
    {
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext)
        {
            if (onNext == null) throw new ArgumentNullException(nameof(onNext));
            return source.Subscribe(new ActionObserver<T>(onNext));
        }

        sealed class ActionObserver<T> : IObserver<T>
        {
            readonly Action<T> onNext;
            bool stopped;

            public ActionObserver(Action<T> onNext) { this.onNext = onNext; }

            public void OnNext(T value)
            {
                if (stopped) return;
                try { onNext(value); }
                catch (Exception e) { Debug.LogException(e); }
            }

            public void OnError(Exception error)
            {
                if (stopped) return;
                stopped = true;
                Debug.LogException(error);
            }

            public void OnCompleted() { stopped = true; }
        }
    }
}
