// Stand-in for UniRx: Subject<T>, handing on to System.Reactive's subject.
using System;

namespace UniRx
{
    public sealed class Subject<T> : IObservable<T>, IObserver<T>, IDisposable
    {
        // Not serialized: a copy of the owner starts with no subscribers.
        [NonSerialized] System.Reactive.Subjects.Subject<T> inner;

        System.Reactive.Subjects.Subject<T> Inner => inner ??= new System.Reactive.Subjects.Subject<T>();

        public void OnNext(T value) => Inner.OnNext(value);
        public void OnError(Exception error) => Inner.OnError(error);
        public void OnCompleted() => Inner.OnCompleted();
        public IDisposable Subscribe(IObserver<T> observer) => Inner.Subscribe(observer);
        public void Dispose() => Inner.Dispose();
    }
}
