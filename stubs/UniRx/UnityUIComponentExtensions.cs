// Stand-in for UniRx: Toggle.OnValueChangedAsObservable(). Emits the toggle's current
// value at once, then each value its onValueChanged event sends.
using System;
using UnityEngine.Events;
using UnityEngine.UI;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
    public static class UnityUIComponentExtensions
    {
        public static IObservable<bool> OnValueChangedAsObservable(this Toggle toggle) =>
            Rx.Create<bool>(observer =>
            {
                observer.OnNext(toggle.isOn);
                UnityAction<bool> listener = observer.OnNext;
                toggle.onValueChanged.AddListener(listener);
                return System.Reactive.Disposables.Disposable.Create(() => toggle.onValueChanged.RemoveListener(listener));
            });
    }
}
