// Stand-in for UniRx: the component behind OnTrigger*2DAsObservable. The engine sends it
// the trigger messages of its GameObject; each is pushed to whoever subscribed.
using System;
using UnityEngine;
using RxSubject = System.Reactive.Subjects.Subject<UnityEngine.Collider2D>;

namespace UniRx.Triggers
{
    public class ObservableTrigger2DTrigger : MonoBehaviour
    {
        [NonSerialized] RxSubject enter, stay, exit;

        private void OnTriggerEnter2D(Collider2D other) => enter?.OnNext(other);
        private void OnTriggerStay2D(Collider2D other) => stay?.OnNext(other);
        private void OnTriggerExit2D(Collider2D other) => exit?.OnNext(other);

        public IObservable<Collider2D> OnTriggerEnter2DAsObservable() => enter ??= new RxSubject();
        public IObservable<Collider2D> OnTriggerStay2DAsObservable() => stay ??= new RxSubject();
        public IObservable<Collider2D> OnTriggerExit2DAsObservable() => exit ??= new RxSubject();

        private void OnDestroy()
        {
            enter?.OnCompleted();
            stay?.OnCompleted();
            exit?.OnCompleted();
        }
    }
}
