/*
 * Base component for a death sequence started by a weapon. StartProcess is called on a template
 * and clones it under the object tagged "Root". The clone looks up its managers, removes any Arrow
 * component, stores the weapon and its owner, and copies the weapon's dead-UI animation name and
 * sprite into PlayerManager. It then calls OnStartProcess, which subclasses override to run the
 * sequence itself. Update keeps retrying the manager lookups while any of three of them is
 * missing.
 */
using NORROVIO.BehaviourTree;
using Sirenix.OdinInspector;
using UnityEngine;

namespace DeadProcess
{
    public class ProcessBase : MonoBehaviour
    {
        [LabelText("強制シーンチェンジよりも強い")]
        public bool m_SpecialDeadProccess = false;

        public TimeManager timeManager { get; private set; }
        public Weapon attackWeapon { get; private set; }
        public WeaponOwner weaponOwner { get; private set; }
        public PlayerControler playerControler { get; private set; }
        public UIManager uiManager { get; private set; }
        public PlayerManager playerManager { get; private set; }
        public BehaviourPlayer behaviourPlayer { get; private set; }
        public SoundManager soundManager { get; private set; }

        protected virtual void Awake()
        {

        }

        private void Update()
        {
            // Only these three references are checked; playerControler and soundManager are
            // fetched in the same pass but are never looked up again once all three are set.
            if (uiManager == null || timeManager == null || playerManager == null)
            {
                timeManager = Finder.GetManager<TimeManager>();
                uiManager = Finder.GetManager<UIManager>();
                playerManager = Finder.GetManager<PlayerManager>();
                // This needs an object tagged "Player" to exist when the lookup runs.
                playerControler = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerControler>();
                soundManager = Finder.GetManager<SoundManager>();
            }
        }

        protected virtual void Start()
        {

        }

        public void StartProcess(Weapon attackWeapon)
        {
            // The clone runs the sequence, so the template's own fields are not changed by it.
            ProcessBase dapObj = Instantiate(this);
            GameObject rootObj = GameObject.FindGameObjectWithTag("Root");
            dapObj.transform.parent = rootObj.transform;
            dapObj._StartProcess(attackWeapon);
        }

        private void _StartProcess(Weapon attackWeapon)
        {
            // Update is called directly because the new clone has not had a frame yet, and
            // playerManager must be set before it is used below.
            Update();
            // The Arrow component is removed from the clone before the sequence starts.
            var arrow = GetComponent<Arrow>();
            if(arrow != null)
            {
                Destroy(arrow);
            }
            this.attackWeapon = attackWeapon;
            // Needs a non-null weapon with an owner; behaviourPlayer is null if the owner has no
            // BehaviourPlayer.
            this.weaponOwner = attackWeapon.owner;
            this.behaviourPlayer = this.weaponOwner.GetComponent<BehaviourPlayer>();
            playerManager.deadUI_AnimationName = attackWeapon.deadUI_AnimationName;
            playerManager.deadUI_Sprite = attackWeapon.deadUI_Sprite;
            OnStartProcess();
        }

        /// <summary>
        /// Hook called once per clone, after the weapon, owner and managers are set.
        /// </summary>
        protected virtual void OnStartProcess()
        {

        }
    }
}
