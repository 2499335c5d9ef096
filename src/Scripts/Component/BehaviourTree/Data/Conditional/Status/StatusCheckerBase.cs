/*
 * Shared base for status checks run by a Conditional_Status node, plus a factory that picks the
 * check from data.checkType. The factory builds the checker and calls Awake, which copies the
 * node's paramsControler and data and keeps the node as parent. Subclasses then resolve what they
 * need in Init, mostly by data.label, and report a TypeStatus from OnUpdate, which reads fields
 * Init fills. A check can also write back into parent, as DamagedCheck does with retGameObject.
 */
using UnityEngine;

namespace Conditional.Status
{
    public class StatusCheckerBase
    {
        public NORROVIO.BehaviourTree.BT_ParamsControler paramsControler { get; private set; }
        public NORROVIO.BehaviourTree.Conditional_Status.Data data { get; private set; }
        public NORROVIO.BehaviourTree.Conditional_Status parent { get; private set; }
        public virtual string explain { get { return string.Empty; } }

        /// <summary>初期化</summary>
        public void Awake(NORROVIO.BehaviourTree.Conditional_Status inParent)
        {
            paramsControler = inParent.paramsControler;
            data = inParent.data;
            parent = inParent;
        }
        /// <summary>初期化</summary>
        virtual public void Init() { }
        /// <summary>更新</summary>
        virtual public NORROVIO.BehaviourTree.TypeStatus OnUpdate()
        {
            // Default result for a checker that does not override OnUpdate, so such a check never
            // succeeds.
            return NORROVIO.BehaviourTree.TypeStatus.Failure;
        }
    }
    public static class CheckerFactory
    {
        public static StatusCheckerBase CreateStatusChecker(NORROVIO.BehaviourTree.Conditional_Status parent)
        {
            var retVal = default(StatusCheckerBase);
            // Each listed CheckType maps to one concrete checker; e.g. IsDestroy builds a
            // DestroyCheck, which succeeds once its target object is gone.
            switch (parent.data.checkType) {
                case CheckType.IsDead:
                    retVal = new DeadCheck();

                    break;
                case CheckType.IsDamaged:
                    retVal = new DamagedCheck();

                    break;
                case CheckType.IsBoolLabel:
                    retVal = new BoolLabelCheck();
                    break;
                case CheckType.IsBinded:
                    retVal = new BindedCheck();
                    break;
                case CheckType.IsDeadAnimation:
                    retVal = new DeadAnimationCheck();

                    break;
                case CheckType.IsActive:
                    retVal = new ActiveCheck();

                    break;
                case CheckType.IsEnableEat:
                    retVal = new EnableEatCheck();
                    break;
                case CheckType.IsDestroy:
                    retVal = new DestroyCheck();
                    break;
                case CheckType.IsSameSceneName:
                    retVal = new SceneNameCheck();
                    break;
            }
            // Binding happens here, so each returned checker already has paramsControler, data and
            // parent set; Init is not called here and is left to the caller.
            retVal.Awake(parent);
            return retVal;
        }
    }
}
