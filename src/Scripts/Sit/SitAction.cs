/*
 * Treats sitting as a per-frame request. Sit records a request only when SitRestriction permits,
 * and Update turns it into isSitting for that frame and clears it, so Sit must be called every
 * frame to stay seated.
 */
using UnityEngine;

[RequireComponent(typeof(GroundChecker))]
[RequireComponent(typeof(Rigidbody2D))]
public class SitAction : MonoBehaviour {
    public bool isSitting { get; private set; }
    public SitRestriction sitRestriction { get; private set; }

    private bool _callSit;
    public void Sit() {
        if (!sitRestriction.Permit()) {
            return;
        }
        _callSit = true;
    }

    private void Awake() {
        sitRestriction = GetComponent<SitRestriction>();
    }

    private void Update() {
        isSitting = _callSit;
        _callSit = false;
    }
}
