// Stand-in for UniRx: ReactiveProperty<T>. A subscriber gets the current value at once,
// then each new value that differs from the previous one.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx
{
    [Serializable]
    public class ReactiveProperty<T> : IObservable<T>, IDisposable
    {
        [SerializeField] T value;
        [NonSerialized] System.Reactive.Subjects.Subject<T> changes;

        /// <summary>
        /// Only a parameterless constructor exists here, while UniRx also offers ReactiveProperty(T
        /// initialValue).
        /// </summary>
        public ReactiveProperty() { }

        System.Reactive.Subjects.Subject<T> Changes => changes ??= new System.Reactive.Subjects.Subject<T>();

        public T Value
        {
            get => value;
            set
            {
                if (EqualityComparer<T>.Default.Equals(this.value, value)) return;
                this.value = value;
                changes?.OnNext(value);
            }
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            var subscription = Changes.Subscribe(observer);
            observer.OnNext(value);
            return subscription;
        }

        public void Dispose()
        {
            changes?.OnCompleted();
            changes?.Dispose();
            changes = null;
        }

        public override string ToString() => value == null ? "(null)" : value.ToString();
    }
}
