/*
 * Status check that succeeds while the DeadAction resolved under data.label reports isDied, and
 * fails while alive or when no DeadAction was found.
 */
using UnityEngine;

namespace Conditional.Status
{
    /// <summary>
    /// 死んでいるかどうか
    /// </summary>
    public class DeadCheck : StatusCheckerBase
    {
        /// <summary>プレイヤーを死亡判定</summary>
        public DeadAction deadAction { get; private set; }

        public override string explain {
            get { return "死んでいる場合にSuccessを返します"; }
        }
        /// <summary>初期化</summary>
        public override void Init() 
        {
            // Resolved once here; each OnUpdate then reads isDied from this same reference.
            deadAction = paramsControler.GetObject<DeadAction>(data.label);
        }
        /// <summary>更新</summary>
        public override NORROVIO.BehaviourTree.TypeStatus OnUpdate()
        {
            if(deadAction == null) {
                return NORROVIO.BehaviourTree.TypeStatus.Failure;
            }

            if(deadAction.isDied) {
                return NORROVIO.BehaviourTree.TypeStatus.Success;
            }
            return NORROVIO.BehaviourTree.TypeStatus.Failure;
        }
    }
}
