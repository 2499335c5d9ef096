/*
 * Status check that succeeds while the DamagedAction found under data.label reports isDamaged, and
 * on success hands the damaging weapon's GameObject to the parent node through retGameObject.
 */
using UnityEngine;

namespace Conditional.Status
{
    public class DamagedCheck : StatusCheckerBase
    {
        public DamagedAction damagedAction { get; private set; }

        public override string explain {
            get { return "ダメージを受けている間はtrueになります"; }
        }
        /// <summary>初期化</summary>
        public override void Init()
        {
            damagedAction = paramsControler.GetObject<DamagedAction>(data.label);
        }
        /// <summary>更新</summary>
        public override NORROVIO.BehaviourTree.TypeStatus OnUpdate()
        {
            if (damagedAction == null) {
                return NORROVIO.BehaviourTree.TypeStatus.Failure; 
            }

            if(damagedAction.isDamaged) {
                if(damagedAction.weapon != null) {
                    parent.retGameObject = damagedAction.weapon.gameObject;
                } else {
                    // Clearing it when no weapon is set keeps a GameObject left from an earlier
                    // hit from being reported for this one.
                    parent.retGameObject = null;
                }
                return NORROVIO.BehaviourTree.TypeStatus.Success;
            }
            return NORROVIO.BehaviourTree.TypeStatus.Failure; 
        }

    }
}
