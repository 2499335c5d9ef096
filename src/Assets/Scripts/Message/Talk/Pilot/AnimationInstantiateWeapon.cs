/*
 * Spawns a weapon effect when an animation event names a child WeaponEffectPosition. The marker's
 * effect is instantiated, given a WeaponEffect component, parented here and placed at the marker.
 */
using UnityEngine;

/*
	AnimationInstantiateWeapon.cs
*/
public class AnimationInstantiateWeapon : MonoBehaviour {

	/* -------------------------
	 * Called from an AnimationEvent
	*/
	public void AnimationInstantiateWeapon_Exec(string name) {

		WeaponEffectPosition effectPosition = null;

		foreach(var item in this.GetComponentsInChildren<WeaponEffectPosition>()) {
			if( item.name == name ) {
				effectPosition = item;
			}
		}

		if( effectPosition == null ) {
			return;
		}

		var spawnitem = Object.Instantiate(effectPosition.effect);
		spawnitem.gameObject.AddComponent<WeaponEffect>();
		spawnitem.transform.parent = this.transform;
		spawnitem.transform.position = effectPosition.transform.position;
	}
}
