// Stand-in for UniRx: the frame and game-time source behind EveryUpdate, Interval,
// Delay and ObserveEveryValueChanged. It runs on the engine stand-in's frames, on its
// one thread: each frame (EngineHost.Updated, after Update) the scheduler's clock moves
// on by Time.deltaTime, which runs the timers that fall due, then the frame is announced.
using System;
using System.Reactive.Concurrency;
using System.Runtime.CompilerServices;
using UnityEngine;
using RxUnit = System.Reactive.Unit;

namespace UniRx.InternalUtil
{
    public static class GameClock
    {
        internal static HistoricalScheduler Scheduler = new HistoricalScheduler();
        internal static System.Reactive.Subjects.Subject<RxUnit> Frames = new System.Reactive.Subjects.Subject<RxUnit>();

        [ModuleInitializer]
        internal static void Hook()
        {
            EngineHost.Updated += Tick;
            EngineHost.ResetDone += Reset;
        }

        /// <summary>Forgets every pending timer and frame watcher (for a fresh engine).</summary>
        public static void Reset()
        {
            Scheduler = new HistoricalScheduler();
            Frames = new System.Reactive.Subjects.Subject<RxUnit>();
        }

        /// <summary>Calls the action once per frame until the returned handle is disposed.</summary>
        internal static IDisposable EveryFrame(Action action) => Frames.Subscribe(new FrameObserver(action));

        sealed class FrameObserver : IObserver<RxUnit>
        {
            readonly Action onFrame;
            public FrameObserver(Action onFrame) { this.onFrame = onFrame; }
            public void OnNext(RxUnit value) => onFrame();
            public void OnError(Exception error) { }
            public void OnCompleted() { }
        }

        static void Tick(float deltaTime)
        {
            var scheduler = Scheduler;
            try { scheduler.AdvanceBy(TimeSpan.FromSeconds(Math.Max(0f, deltaTime))); }
            catch (Exception e) { Debug.LogException(e); }
            try { Frames.OnNext(RxUnit.Default); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }
}
