/*
 * Succeeds when the GameObject resolved in Init compares equal to null, which with Unity's object
 * equality covers both an object never found and one destroyed after the lookup.
 */
using UnityEngine;

namespace Conditional.Status
{
    /// <summary>
    /// Destroyされているかどうか
    /// </summary>
    public class DestroyCheck : StatusCheckerBase
    {
        public GameObject targetObject { get; private set; }

        public override string explain {
            get { return "すでに破棄されているかどうか"; }
        }
        public override void Init()
        {
            targetObject = paramsControler.GetGameObject(data.label);
        }

        public override NORROVIO.BehaviourTree.TypeStatus OnUpdate()
        {
            if(targetObject == null) {
                return NORROVIO.BehaviourTree.TypeStatus.Success;
            }
            return NORROVIO.BehaviourTree.TypeStatus.Failure;
        }
    }
}
