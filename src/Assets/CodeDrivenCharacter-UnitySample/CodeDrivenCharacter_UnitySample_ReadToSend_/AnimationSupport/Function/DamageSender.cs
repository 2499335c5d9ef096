/*
 * Deals weapon damage to the player when an animation event names a weapon. After the managers
 * finish setup, and only in a game scene, it caches the Player-tagged object's AttackTarget, the
 * DamageManager and the Weapon components on this object and its children. Send then hands each
 * Weapon whose object name equals the label to DamageManager.CalcDamage.
 */
using System.Collections.Generic;
using UnityEngine;
namespace NORROVIO.AnimationSupport.Function
{
    public class DamageSender : MonoBehaviour, ISequenceObserver
    {
        public DamageManager damageManager { get; private set; }
        public AttackTarget targetPlayer { get; private set; }
        private List<Weapon> _listWeapon;

        public void NotifyManagerSetupEnded()
        {
            if (!Finder.GetManager<SequenceManager>().isGameScene) {
                return;
            }
            GameObject playerObject = GameObject.FindGameObjectWithTag("Player");
            if (playerObject == null) {
                Debug.Log("Player is null");
            }
            targetPlayer = playerObject.GetComponent<AttackTarget>();
            if (targetPlayer == null) {
                Debug.Log("targetPlayer is null");
            }

            damageManager = Finder.GetManager<DamageManager>();
            _listWeapon = new List<Weapon>();
            foreach (var weapon in GetComponentsInChildren<Weapon>()) {
                _listWeapon.Add(weapon);
            }
        }

        void Start()
        {

        }

        public void Send(string label)
        {
            // Before setup, or outside a game scene, the list is null and events do nothing.
            if(_listWeapon == null) {
                return;
            }
            foreach(var weapon in _listWeapon) {
                // Every weapon with that name is sent, so two weapons with the same name deal
                // damage twice.
                if(weapon.name == label) {
                    damageManager.CalcDamage(targetPlayer, weapon);
                }
            }
        }

        public void DamageSender_Send(string label)
        {
            Send(label);
        }
    }

}
