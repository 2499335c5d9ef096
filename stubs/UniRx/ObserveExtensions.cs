// Stand-in for UniRx: ObserveEveryValueChanged. Emits the selected value at once, then
// checks it every frame and emits it when it changed; completes once the source (a Unity
// object) is destroyed.
using System;
using System.Collections.Generic;
using UniRx.InternalUtil;
using UnityEngine;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
    public static class ObserveExtensions
    {
        public static IObservable<TProperty> ObserveEveryValueChanged<TSource, TProperty>(
            this TSource source, Func<TSource, TProperty> propertySelector) where TSource : class
        {
            return Rx.Create<TProperty>(observer =>
            {
                var comparer = EqualityComparer<TProperty>.Default;
                var previous = default(TProperty);
                var first = true;
                var stopped = false;
                IDisposable frames = null;

                void Check()
                {
                    if (stopped) return;
                    // A plain (non-Unity) source is held strongly here, so it completes only if it
                    // was null from the start; UniRx holds such a source weakly and completes once
                    // it is collected.
                    if (source == null || (source is UnityEngine.Object unityObject && unityObject == null))
                    {
                        stopped = true;
                        frames?.Dispose();
                        observer.OnCompleted();
                        return;
                    }
                    TProperty current;
                    try { current = propertySelector(source); }
                    catch (Exception e)
                    {
                        stopped = true;
                        frames?.Dispose();
                        observer.OnError(e);
                        return;
                    }
                    if (!first && comparer.Equals(current, previous)) return;
                    first = false;
                    previous = current;
                    try { observer.OnNext(current); }
                    catch (Exception e) { Debug.LogException(e); }
                }

                Check();
                if (stopped) return System.Reactive.Disposables.Disposable.Empty;
                frames = GameClock.EveryFrame(Check);
                return System.Reactive.Disposables.Disposable.Create(() =>
                {
                    stopped = true;
                    frames.Dispose();
                });
            });
        }
    }
}
