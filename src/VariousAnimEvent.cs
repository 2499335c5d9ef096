/*
 * Relays animation event calls to subscribers as strings and keeps the latest event name readable.
 */
using UnityEngine;
using UniRx;

public class VariousAnimEvent : MonoBehaviour
{
    public Subject<string> vaeStringFuncProp = new Subject<string>();
    public string latestAnimEventName { get; private set; }
    public void VAE_Func(string eventName)
    {
        latestAnimEventName = eventName;
        vaeStringFuncProp.OnNext(eventName);
    }
}
