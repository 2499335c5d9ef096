/*
 * Three-state check for a death sequence: Failure while not dead or when no DeadAction was found,
 * Running while dead and the death animation continues, and Success once the animation reports
 * actionEnd or the PlayerManager's applyEatAnimation flag is set.
 */
using UnityEngine;

namespace Conditional.Status
{
    public class DeadAnimationCheck : StatusCheckerBase
    {
        //■変数
        public DeadAnimation deadAnimation { get; private set; }
        public DeadAction deadAction { get; private set; }

        public override string explain {
            get { return "死亡アニメ再生中にR, 死亡してないとF, アニメ終了でS"; }
        }
        //■メソッド
        /// <summary>初期化</summary>
        public override void Init()
        {
            deadAnimation = paramsControler.GetObject<DeadAnimation>(data.label);
            // Both components are looked up under the same label.
            deadAction = paramsControler.GetObject<DeadAction>(data.label);
        }
        public override NORROVIO.BehaviourTree.TypeStatus OnUpdate()
        {
            if (deadAction == null) {
                return NORROVIO.BehaviourTree.TypeStatus.Failure;
            }

            if (!deadAction.isDied) {
                return NORROVIO.BehaviourTree.TypeStatus.Failure;
            }
            // A missing DeadAnimation skips this test, leaving only the eat flag to end the
            // Running result.
            if(deadAnimation != null && deadAnimation.actionEnd) {
                return NORROVIO.BehaviourTree.TypeStatus.Success;
            }
            if(Finder.GetManager<PlayerManager>().applyEatAnimation) {
                return NORROVIO.BehaviourTree.TypeStatus.Success;
            }
            return NORROVIO.BehaviourTree.TypeStatus.Running;
        }
    }
}
