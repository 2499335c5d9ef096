/*
 * Marker that Weapon finds among its children; it holds one effect reference.
 */
using UnityEngine;

public class WeaponEffectPosition : MonoBehaviour
{
    public GameObject effect;
}
