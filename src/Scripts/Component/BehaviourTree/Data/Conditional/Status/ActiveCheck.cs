/*
 * Status check that succeeds while the GameObject resolved from the tree parameters under
 * data.label is active; a missing object counts as Failure.
 */
using UnityEngine;
namespace Conditional.Status
{
    /// <summary>
    /// Activeかどうか
    /// </summary>
    public class ActiveCheck : StatusCheckerBase
    {
        public GameObject targetObject { get; private set; }

        public override string explain {
            get { return "そのGameObjectがActiveだったらtrue"; }
        }
        public override void Init()
        {
            targetObject = paramsControler.GetGameObject(data.label);
        }
        public override NORROVIO.BehaviourTree.TypeStatus OnUpdate()
        {
            if(targetObject == null) {
                return NORROVIO.BehaviourTree.TypeStatus.Failure;
            }

            // activeSelf reads only this object's own flag, so an inactive parent does not make
            // the check fail.
            if(targetObject.activeSelf) {
                return NORROVIO.BehaviourTree.TypeStatus.Success;
            }
            return NORROVIO.BehaviourTree.TypeStatus.Failure;
        }
    }
}
