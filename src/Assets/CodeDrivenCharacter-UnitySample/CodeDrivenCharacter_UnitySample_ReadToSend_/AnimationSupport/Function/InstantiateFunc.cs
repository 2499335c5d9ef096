/*
 * Spawns a copy of the given effect as a child of this object, placed at positionObject, with a
 * WeaponEffect component added.
 */
using UnityEngine;

namespace NORROVIO.AnimationSupport.Function
{
    public class InstantiateFunc : MonoBehaviour
    {
        public GameObject positionObject;

        public void Func_Instantiate(GameObject inEffect)
        {
            var tmpEffect = Instantiate(inEffect).gameObject.AddComponent<WeaponEffect>();
            tmpEffect.transform.parent = transform;
            tmpEffect.transform.position = positionObject.transform.position;
        }
    }
}
