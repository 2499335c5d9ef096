// Stand-in for UniRx: the Component.On*2DAsObservable() extensions. Each puts (once) a
// small trigger component on the component's GameObject and returns its stream.
using System;
using UnityEngine;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx.Triggers
{
    public static class ObservableTriggerExtensions
    {
        /// <summary>
        /// UniRx also returns an empty stream when the component's gameObject is null; these
        /// extensions check only the component itself.
        /// </summary>
        public static IObservable<Collider2D> OnTriggerEnter2DAsObservable(this Component component) =>
            component == null ? Rx.Empty<Collider2D>() : Get<ObservableTrigger2DTrigger>(component).OnTriggerEnter2DAsObservable();

        public static IObservable<Collider2D> OnTriggerStay2DAsObservable(this Component component) =>
            component == null ? Rx.Empty<Collider2D>() : Get<ObservableTrigger2DTrigger>(component).OnTriggerStay2DAsObservable();

        public static IObservable<Collider2D> OnTriggerExit2DAsObservable(this Component component) =>
            component == null ? Rx.Empty<Collider2D>() : Get<ObservableTrigger2DTrigger>(component).OnTriggerExit2DAsObservable();

        public static IObservable<Collision2D> OnCollisionEnter2DAsObservable(this Component component) =>
            component == null ? Rx.Empty<Collision2D>() : Get<ObservableCollision2DTrigger>(component).OnCollisionEnter2DAsObservable();

        static T Get<T>(Component component) where T : Component, new()
        {
            var gameObject = component.gameObject;
            var trigger = gameObject.GetComponent<T>();
            return trigger != null ? trigger : gameObject.AddComponent<T>();
        }
    }
}
