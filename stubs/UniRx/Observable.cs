// Stand-in for UniRx: the Observable factories and operators the game calls, handing on
// to System.Reactive.Linq. Time-based ones run on game time (GameClock.Scheduler).
using System;
using UniRx.InternalUtil;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
    public static class Observable
    {
        /// <summary>Emits 0, 1, 2… once per frame, counted from the subscription.</summary>
        public static IObservable<long> EveryUpdate() =>
            Rx.Defer(() =>
            {
                long frame = 0;
                return Rx.Select(GameClock.Frames, _ => frame++);
            });

        public static IObservable<long> Interval(TimeSpan period) =>
            Rx.Defer(() => Rx.Interval(period, GameClock.Scheduler));

        public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate) =>
            Rx.Where(source, predicate);

        public static IObservable<T> Delay<T>(this IObservable<T> source, TimeSpan dueTime) =>
            Rx.Defer(() => Rx.Delay(source, dueTime, GameClock.Scheduler));
    }
}
