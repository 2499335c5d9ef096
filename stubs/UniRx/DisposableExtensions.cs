// Stand-in for UniRx: AddTo(GameObject) disposes the subscription when that GameObject
// is destroyed.
using System;
using UniRx.InternalUtil;
using UniRx.Triggers;
using UnityEngine;

namespace UniRx
{
    public static class DisposableExtensions
    {
        public static T AddTo<T>(this T disposable, GameObject gameObject) where T : IDisposable
        {
            if (disposable == null) throw new ArgumentNullException(nameof(disposable));
            if (gameObject == null)
            {
                disposable.Dispose();
                return disposable;
            }

            var trigger = gameObject.GetComponent<ObservableDestroyTrigger>();
            if (trigger == null) trigger = gameObject.AddComponent<ObservableDestroyTrigger>();
            trigger.AddDisposableOnDestroy(disposable);

            // An object that never becomes active may be destroyed without OnDestroy:
            // watch it frame by frame until it is gone.
            if (!gameObject.activeInHierarchy && !trigger.watched)
            {
                trigger.watched = true;
                WatchUntilDestroyed(gameObject, trigger);
            }
            return disposable;
        }

        static void WatchUntilDestroyed(GameObject gameObject, ObservableDestroyTrigger trigger)
        {
            IDisposable watch = null;
            bool done = false;
            watch = GameClock.EveryFrame(() =>
            {
                if (done || gameObject != null) return;
                done = true;
                trigger.DisposeAll();
                watch?.Dispose();
            });
        }
    }
}
