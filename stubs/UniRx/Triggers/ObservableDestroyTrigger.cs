// Stand-in for UniRx: the component that AddTo puts on a GameObject; its OnDestroy
// disposes what was added.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx.Triggers
{
    /// <summary>
    /// Unlike UniRx's trigger, this one offers no OnDestroyAsObservable stream; destruction only
    /// disposes what AddDisposableOnDestroy collected.
    /// </summary>
    public class ObservableDestroyTrigger : MonoBehaviour
    {
        [NonSerialized] List<IDisposable> disposables;
        [NonSerialized] bool isDestroyed;
        [NonSerialized] internal bool watched;

        public void AddDisposableOnDestroy(IDisposable disposable)
        {
            if (isDestroyed) { disposable.Dispose(); return; }
            (disposables ??= new List<IDisposable>()).Add(disposable);
        }

        private void OnDestroy()
        {
            if (isDestroyed) return;
            isDestroyed = true;
            DisposeAll();
        }

        internal void DisposeAll()
        {
            isDestroyed = true;
            var list = disposables;
            disposables = null;
            if (list == null) return;
            foreach (var d in list)
            {
                try { d.Dispose(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }
}
