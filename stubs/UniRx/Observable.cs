// Stand-in for UniRx: the Observable factories and operators the game calls, handing on
// to System.Reactive.Linq. Time-based ones run on game time (GameClock.Scheduler).
using System;
using UniRx.InternalUtil;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
    public static class Observable
    {
        public static IObservable<long> Interval(TimeSpan period) =>
            Rx.Defer(() => Rx.Interval(period, GameClock.Scheduler));

        public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate) =>
            Rx.Where(source, predicate);

        public static IObservable<T> Delay<T>(this IObservable<T> source, TimeSpan dueTime) =>
            Rx.Defer(() => Rx.Delay(source, dueTime, GameClock.Scheduler));
    }
}
