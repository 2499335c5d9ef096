// Stand-in for UniRx: the component behind OnCollisionEnter2DAsObservable.
using System;
using UnityEngine;

namespace UniRx.Triggers
{
    /// <summary>
    /// Only collision enter is streamed here, unlike UniRx's trigger, which also streams stay and
    /// exit.
    /// </summary>
    public class ObservableCollision2DTrigger : MonoBehaviour
    {
        [NonSerialized] System.Reactive.Subjects.Subject<Collision2D> enter;

        private void OnCollisionEnter2D(Collision2D collision) => enter?.OnNext(collision);

        public IObservable<Collision2D> OnCollisionEnter2DAsObservable() =>
            enter ??= new System.Reactive.Subjects.Subject<Collision2D>();

        private void OnDestroy() => enter?.OnCompleted();
    }
}
