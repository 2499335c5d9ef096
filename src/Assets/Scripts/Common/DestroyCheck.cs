/*
 * Records that Unity has destroyed this component, so holders can query isDestroyed.
 */
using UnityEngine;

public class DestroyCheck : MonoBehaviour
{
    public bool isDestroyed { get; private set; }

    private void OnDestroy()
    {
        isDestroyed = true;
    }
}
