/*
 * Status check that reads a bool parameter named by data.label on every update and maps true to
 * Success and false to Failure.
 */
using UnityEngine;

namespace Conditional.Status
{
    /// <summary>パラメータがBool値であるときの判定</summary>
    public class BoolLabelCheck : StatusCheckerBase
    {
        public bool retVal;

        public override string explain {
            get { return "BT_ParamのタイプがBoolのものの値を返します"; }
        }
        /// <summary>初期化</summary>
        public override void Init() 
        {
        }
        /// <summary>更新</summary>
        public override NORROVIO.BehaviourTree.TypeStatus OnUpdate()
        {
            // Read here rather than in Init, so a parameter change takes effect on the next
            // update; retVal keeps the last value read.
            retVal = paramsControler.GetObject<bool>(data.label);

            if (retVal) {
                return NORROVIO.BehaviourTree.TypeStatus.Success;
            }
            return NORROVIO.BehaviourTree.TypeStatus.Failure;
        }
    }
}
