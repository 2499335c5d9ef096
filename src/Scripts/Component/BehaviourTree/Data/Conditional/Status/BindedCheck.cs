/*
 * Status check that succeeds while the BindedAction resolved under data.label reports isBinded,
 * and fails when it is not bound or none was found.
 */
using UnityEngine;

namespace Conditional.Status
{
    public class BindedCheck : StatusCheckerBase
    {
        /// <summary>拘束判定</summary>
        public BindedAction bindedAction { get; private set; }

        public override string explain
        {
            get { return "死んでいる場合にSuccessを返します"; }
        }
        /// <summary>初期化</summary>
        public override void Init() 
        {
            // The lookup runs only here, so OnUpdate keeps reading isBinded from this one
            // reference.
            bindedAction = paramsControler.GetObject<BindedAction>(data.label);
        }
        /// <summary>更新</summary>
        public override NORROVIO.BehaviourTree.TypeStatus OnUpdate()
        {
            if (bindedAction == null) {
                return NORROVIO.BehaviourTree.TypeStatus.Failure;
            }

            if(bindedAction.isBinded) {
                return NORROVIO.BehaviourTree.TypeStatus.Success;
            }
            return NORROVIO.BehaviourTree.TypeStatus.Failure;
        }
    }
}
