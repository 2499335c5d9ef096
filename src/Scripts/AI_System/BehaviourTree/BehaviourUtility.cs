/*
 * Keeps a fixed list of behaviour tree node types and a factory that clones a node by its runtime
 * type. CopyNode tests the input against the types in the same order as s_arrayTypeNode, builds a
 * fresh instance of the first matching type with its parameterless constructor, and hands over
 * only its data field. The clone starts detached, with no children, parent, name or tree, and with
 * the GUI rect the Node constructor sets. A null input, or a type with no branch, yields null, so
 * a new node type needs an entry in both the array and the if-chain.
 */
using System;

namespace NORROVIO.BehaviourTree {

    /// <summary>
    /// Static helpers only; nothing here holds per-tree state, so the same calls work for any tree.
    /// </summary>
    public static class BehaviourUtility
    {
        /// <summary>
        /// The field is readonly but the array is not, so its elements can still be overwritten at
        /// run time. Each entry has a matching branch in CopyNode, listed in the same order:
        /// actions first, then composites, Conditional_, Decorator_, Root, Special_ and Utility_
        /// types.
        /// </summary>
        public static readonly Type[] s_arrayTypeNode = new Type[]
        {
                typeof(ActAnimation),
                typeof(ActBTObj_SetRandom),
                typeof(ActBind),
                typeof(ActBody),
                typeof(ActCatapult),
                typeof(ActChangeScene),
                typeof(ActChangeSortingLayer),
                typeof(ActCollider),
                typeof(ActCombatEat),
                typeof(ActDamaged),
                typeof(ActDeadSprite),
                typeof(ActDelegate),
                typeof(ActDestroy),
                typeof(ActDirectWeapon),
                typeof(ActDirection),
                typeof(ActEat),
                typeof(ActFader),
                typeof(ActGameOver),
                typeof(ActGetObject),
                typeof(ActGet_FromCollision),
                typeof(ActInputForBind),
                typeof(ActInstantiate),
                typeof(ActInvalidDamageFlag),
                typeof(ActJointDistance),
                typeof(ActJump),
                typeof(ActKinematic),
                typeof(ActManyInstantiate),
                typeof(ActMove),
                typeof(ActMoveInpassible),
                typeof(ActMoveObject),
                typeof(ActPlaySound),
                typeof(ActRenderer),
                typeof(ActSetActive),
                typeof(ActSetParameter),
                typeof(ActSetSaveFlag),
                typeof(ActSetVariousState),
                typeof(ActShakeCamera),
                typeof(ActSortingLayer),
                typeof(ActSoundFadeout),
                typeof(ActTimer),
                typeof(ActUpdateValue),
                typeof(ActWaitAnimTag),
                typeof(CheckAndExection),
                typeof(MultiExection),
                typeof(RandomSelector),
                typeof(Selector),
                typeof(Selector_From1),
                typeof(Sequence),
                typeof(Conditional_AdditiveStatus),
                typeof(Conditional_AnimationName),
                typeof(Conditional_Collision),
                typeof(Conditional_Distance),
                typeof(Conditional_Getter),
                typeof(Conditional_GroundChekcer),
                typeof(Conditional_HP),
                typeof(Conditional_Input),
                typeof(Conditional_Label),
                typeof(Conditional_ManyCollision),
                typeof(Conditional_NumericLabelCheck),
                typeof(Conditional_ObjectDistance),
                typeof(Conditional_Random),
                typeof(Conditional_SaveFlag),
                typeof(Conditional_SimpleReturn),
                typeof(Conditional_Status),
                typeof(Conditional_Value),
                typeof(Decorator_ChangeReturnValue),
                typeof(Decorator_Limit),
                typeof(Decorator_Repeater),
                typeof(Decorator_ReturnGate),
                typeof(Decorator_ReturnValue),
                typeof(Root),
                typeof(Special_AutoMove),
                typeof(Special_ManyActive),
                typeof(Special_ManyInstantiate),
                typeof(Utility_TreeContainer),
        };

        /// <summary>
        /// The clone's data is assigned from the source, so for a struct Data the fields are copied
        /// by value; for a class Data both nodes would share one object. Private fields of the
        /// clone keep their declared defaults, so SetReady and Start must run on it before Update.
        /// </summary>
        public static Node CopyNode(Node inNode)
        {
            // Stays null when no branch below matches, which is what the caller receives for
            // unlisted types and for null input.
            Node resultNode = null;
            // The is-test also matches subclasses, and the first matching branch wins, so a type
            // that derives from one tested earlier is copied as that earlier type; derived types
            // must sit above their bases.
            if (inNode is ActAnimation)
            {
                // The as-cast cannot yield null here because the is-test above has already
                // matched; every branch below repeats this pair.
                var prevNodeInType = inNode as ActAnimation;
                // ActAnimation.Data is a struct, so the clone gets its own copy of every field.
                // _animatorTarget, _moveAction and _damageAnimation start null and _isFirst false
                // until OnSetReady and OnStart run on the clone.
                resultNode = new ActAnimation
                {
                    data = prevNodeInType.data
                };
            }
            else if (inNode is ActBTObj_SetRandom)
            {
                var prevNodeInType = inNode as ActBTObj_SetRandom;
                // The clone gets label, min and max; its _numResult restarts at 0 until the first
                // OnUpdate draws a value.
                resultNode = new ActBTObj_SetRandom
                {
                    data = prevNodeInType.data
                };
            }
            else if (inNode is ActBind)
            {
                var prevNodeInType = inNode as ActBind;
                // The clone's bindAction stays null until OnStart resolves it through
                // paramsControler, so before Start its OnUpdate returns Failure; tree must be set
                // first, since paramsControler reads it.
                resultNode = new ActBind
                {
                    data = prevNodeInType.data
                };
            }
            else if (inNode is ActBody)
            {
                var prevNodeInType = inNode as ActBody;
                // The clone copies label and enabledCollider, but _bodyObject is only filled by
                // OnStart, and OnUpdate uses it without a null check, so Start must run before the
                // first Update.
                resultNode = new ActBody
                {
                    data = prevNodeInType.data
                };
            }
            else if (inNode is ActCatapult)
            {
                var prevNodeInType = inNode as ActCatapult;
                // As for every branch, only data moves across; name, dataGUI and any children of
                // the source are not carried into the copy.
                resultNode = new ActCatapult
                {
                    data = prevNodeInType.data
                };
            }
            else if (inNode is ActChangeScene)
            {
                var prevNodeInType = inNode as ActChangeScene;
                resultNode = new ActChangeScene
                {
                    data = prevNodeInType.data
                };
            }
            else if (inNode is ActChangeSortingLayer)
            {
                var prevNodeInType = inNode as ActChangeSortingLayer;
                resultNode = new ActChangeSortingLayer
                {
                    data = prevNodeInType.data
                };
            }
            else if (inNode is ActCollider)
            {
                var prevNodeInType = inNode as ActCollider;
                resultNode = new ActCollider
                {
                    data = prevNodeInType.data
                };
            }
            else if (inNode is ActCombatEat)
            {
                var prevNodeInType = inNode as ActCombatEat;
                resultNode = new ActCombatEat
                {
                    data = prevNodeInType.data
                };
            }
            else if (inNode is ActDamaged)
            {
                var prevNodeInType = inNode as ActDamaged;
                resultNode = new ActDamaged
                {
                    data = prevNodeInType.data
                };
            }
            else if (inNode is ActDeadSprite)
            {
                var prevNodeInType = inNode as ActDeadSprite;
                resultNode = new ActDeadSprite
                {
                    data = prevNodeInType.data
                };
            }
            else if (inNode is ActDelegate)
            {
                var prevNodeInType = inNode as ActDelegate;
                resultNode = new ActDelegate
                {
                    data = prevNodeInType.data
                };
            }
            else if (inNode is ActDestroy)
            {
                var prevNodeInType = inNode as ActDestroy;
                resultNode = new ActDestroy
                {
                    data = prevNodeInType.data
                };
            }
            else if (inNode is ActDirectWeapon)
            {
                var prevNodeInType = inNode as ActDirectWeapon;
                // ActDirectWeapon is tested before ActDirection; the two names are close, so keep
                // each branch paired with its own type when editing.
                resultNode = new ActDirectWeapon
                {
                    data = prevNodeInType.data
                };
            }
            else if (inNode is ActDirection)
            {
                var prevNodeInType = inNode as ActDirection;
                resultNode = new ActDirection
                {
                    data = prevNodeInType.data
                };
            }
            else if (inNode is ActEat)
            {
                var prevNodeInType = inNode as ActEat;
                resultNode = new ActEat
                {
                    data = prevNodeInType.data
                };
            }
            else if (inNode is ActFader)
            {
                var prevNodeInType = inNode as ActFader;
                resultNode = new ActFader
                {
                    data = prevNodeInType.data
                };
            }
            else if (inNode is ActGameOver)
            {
                var prevNodeInType = inNode as ActGameOver;
                resultNode = new ActGameOver
                {
                    data = prevNodeInType.data
                };
            }
            else if (inNode is ActGetObject)
            {
                var prevNodeInType = inNode as ActGetObject;
                resultNode = new ActGetObject
                {
                    data = prevNodeInType.data
                };
            }
            else if (inNode is ActGet_FromCollision)
            {
                var prevNodeInType = inNode as ActGet_FromCollision;
                resultNode = new ActGet_FromCollision
                {
                    data = prevNodeInType.data
                };
            }
            else if (inNode is ActInputForBind)
            {
                var prevNodeInType = inNode as ActInputForBind;
                resultNode = new ActInputForBind
                {
                    data = prevNodeInType.data
                };
            }
            else if (inNode is ActInstantiate)
            {
                var prevNodeInType = inNode as ActInstantiate;
                // ActManyInstantiate is tested later, below ActKinematic, so a subclass relation
                // between the two would decide which branch catches it.
                resultNode = new ActInstantiate
                {
                    data = prevNodeInType.data
                };
            }
            else if (inNode is ActInvalidDamageFlag)
            {
                var prevNodeInType = inNode as ActInvalidDamageFlag;
                resultNode = new ActInvalidDamageFlag
                {
                    data = prevNodeInType.data
                };
            }
            else if (inNode is ActJointDistance)
            {
                var prevNodeInType = inNode as ActJointDistance;
                resultNode = new ActJointDistance
                {
                    data = prevNodeInType.data
                };
            }
            else if (inNode is ActJump)
            {
                var prevNodeInType = inNode as ActJump;
                resultNode = new ActJump
                {
                    data = prevNodeInType.data
                };
            }
            else if (inNode is ActKinematic)
            {
                var prevNodeInType = inNode as ActKinematic;
                resultNode = new ActKinematic
                {
                    data = prevNodeInType.data
                };
            }
            else if (inNode is ActManyInstantiate)
            {
                var prevNodeInType = inNode as ActManyInstantiate;
                resultNode = new ActManyInstantiate
                {
                    data = prevNodeInType.data
                };
            }
            else if (inNode is ActMove)
            {
                var prevNodeInType = inNode as ActMove;
                // ActMove is tested before ActMoveInpassible and ActMoveObject, so those branches
                // are reached only for objects that are not also ActMove instances.
                resultNode = new ActMove
                {
                    data = prevNodeInType.data
                };
            }
            else if (inNode is ActMoveInpassible)
            {
                var prevNodeInType = inNode as ActMoveInpassible;
                resultNode = new ActMoveInpassible
                {
                    data = prevNodeInType.data
                };
            }
            else if (inNode is ActMoveObject)
            {
                var prevNodeInType = inNode as ActMoveObject;
                resultNode = new ActMoveObject
                {
                    data = prevNodeInType.data
                };
            }
            else if (inNode is ActPlaySound)
            {
                var prevNodeInType = inNode as ActPlaySound;
                resultNode = new ActPlaySound
                {
                    data = prevNodeInType.data
                };
            }
            else if (inNode is ActRenderer)
            {
                var prevNodeInType = inNode as ActRenderer;
                resultNode = new ActRenderer
                {
                    data = prevNodeInType.data
                };
            }
            else if (inNode is ActSetActive)
            {
                var prevNodeInType = inNode as ActSetActive;
                resultNode = new ActSetActive
                {
                    data = prevNodeInType.data
                };
            }
            else if (inNode is ActSetParameter)
            {
                var prevNodeInType = inNode as ActSetParameter;
                resultNode = new ActSetParameter
                {
                    data = prevNodeInType.data
                };
            }
            else if (inNode is ActSetSaveFlag)
            {
                var prevNodeInType = inNode as ActSetSaveFlag;
                resultNode = new ActSetSaveFlag
                {
                    data = prevNodeInType.data
                };
            }
            else if (inNode is ActSetVariousState)
            {
                var prevNodeInType = inNode as ActSetVariousState;
                resultNode = new ActSetVariousState
                {
                    data = prevNodeInType.data
                };
            }
            else if (inNode is ActShakeCamera)
            {
                var prevNodeInType = inNode as ActShakeCamera;
                resultNode = new ActShakeCamera
                {
                    data = prevNodeInType.data
                };
            }
            else if (inNode is ActSortingLayer)
            {
                var prevNodeInType = inNode as ActSortingLayer;
                resultNode = new ActSortingLayer
                {
                    data = prevNodeInType.data
                };
            }
            else if (inNode is ActSoundFadeout)
            {
                var prevNodeInType = inNode as ActSoundFadeout;
                resultNode = new ActSoundFadeout
                {
                    data = prevNodeInType.data
                };
            }
            else if (inNode is ActTimer)
            {
                var prevNodeInType = inNode as ActTimer;
                resultNode = new ActTimer
                {
                    data = prevNodeInType.data
                };
            }
            else if (inNode is ActUpdateValue)
            {
                var prevNodeInType = inNode as ActUpdateValue;
                resultNode = new ActUpdateValue
                {
                    data = prevNodeInType.data
                };
            }
            else if (inNode is ActWaitAnimTag)
            {
                var prevNodeInType = inNode as ActWaitAnimTag;
                resultNode = new ActWaitAnimTag
                {
                    data = prevNodeInType.data
                };
            }
            else if (inNode is CheckAndExection)
            {
                var prevNodeInType = inNode as CheckAndExection;
                // From here the chain covers nodes that run other nodes; their copies start with
                // an empty children list, so a subtree must be cloned node by node and attached
                // with AddNode.
                resultNode = new CheckAndExection
                {
                    data = prevNodeInType.data
                };
            }
            else if (inNode is MultiExection)
            {
                var prevNodeInType = inNode as MultiExection;
                resultNode = new MultiExection
                {
                    data = prevNodeInType.data
                };
            }
            else if (inNode is RandomSelector)
            {
                var prevNodeInType = inNode as RandomSelector;
                // The copy gets the source's data but no children, so nothing will be chosen from
                // until children are attached.
                resultNode = new RandomSelector
                {
                    data = prevNodeInType.data
                };
            }
            else if (inNode is Selector)
            {
                var prevNodeInType = inNode as Selector;
                // Only the data is taken; the source's children and their order are not part of
                // the copy.
                resultNode = new Selector
                {
                    data = prevNodeInType.data
                };
            }
            else if (inNode is Selector_From1)
            {
                var prevNodeInType = inNode as Selector_From1;
                // Because the Selector test above runs first, this branch is reached only for a
                // Selector_From1 that is not also a Selector.
                resultNode = new Selector_From1
                {
                    data = prevNodeInType.data
                };
            }
            else if (inNode is Sequence)
            {
                var prevNodeInType = inNode as Sequence;
                // A copied Sequence also has no children until they are added with AddNode.
                resultNode = new Sequence
                {
                    data = prevNodeInType.data
                };
            }
            else if (inNode is Conditional_AdditiveStatus)
            {
                var prevNodeInType = inNode as Conditional_AdditiveStatus;
                // The Conditional_ types start here and run in the same order as in the array.
                resultNode = new Conditional_AdditiveStatus
                {
                    data = prevNodeInType.data
                };
            }
            else if (inNode is Conditional_AnimationName)
            {
                var prevNodeInType = inNode as Conditional_AnimationName;
                resultNode = new Conditional_AnimationName
                {
                    data = prevNodeInType.data
                };
            }
            else if (inNode is Conditional_Collision)
            {
                var prevNodeInType = inNode as Conditional_Collision;
                resultNode = new Conditional_Collision
                {
                    data = prevNodeInType.data
                };
            }
            else if (inNode is Conditional_Distance)
            {
                var prevNodeInType = inNode as Conditional_Distance;
                resultNode = new Conditional_Distance
                {
                    data = prevNodeInType.data
                };
            }
            else if (inNode is Conditional_Getter)
            {
                var prevNodeInType = inNode as Conditional_Getter;
                resultNode = new Conditional_Getter
                {
                    data = prevNodeInType.data
                };
            }
            else if (inNode is Conditional_GroundChekcer)
            {
                var prevNodeInType = inNode as Conditional_GroundChekcer;
                // Conditional_GroundChekcer is matched by this exact type name; a renamed class
                // needs this branch and the array entry changed together.
                resultNode = new Conditional_GroundChekcer
                {
                    data = prevNodeInType.data
                };
            }
            else if (inNode is Conditional_HP)
            {
                var prevNodeInType = inNode as Conditional_HP;
                resultNode = new Conditional_HP
                {
                    data = prevNodeInType.data
                };
            }
            else if (inNode is Conditional_Input)
            {
                var prevNodeInType = inNode as Conditional_Input;
                resultNode = new Conditional_Input
                {
                    data = prevNodeInType.data
                };
            }
            else if (inNode is Conditional_Label)
            {
                var prevNodeInType = inNode as Conditional_Label;
                resultNode = new Conditional_Label
                {
                    data = prevNodeInType.data
                };
            }
            else if (inNode is Conditional_ManyCollision)
            {
                var prevNodeInType = inNode as Conditional_ManyCollision;
                resultNode = new Conditional_ManyCollision
                {
                    data = prevNodeInType.data
                };
            }
            else if (inNode is Conditional_NumericLabelCheck)
            {
                var prevNodeInType = inNode as Conditional_NumericLabelCheck;
                resultNode = new Conditional_NumericLabelCheck
                {
                    data = prevNodeInType.data
                };
            }
            else if (inNode is Conditional_ObjectDistance)
            {
                var prevNodeInType = inNode as Conditional_ObjectDistance;
                resultNode = new Conditional_ObjectDistance
                {
                    data = prevNodeInType.data
                };
            }
            else if (inNode is Conditional_Random)
            {
                var prevNodeInType = inNode as Conditional_Random;
                resultNode = new Conditional_Random
                {
                    data = prevNodeInType.data
                };
            }
            else if (inNode is Conditional_SaveFlag)
            {
                var prevNodeInType = inNode as Conditional_SaveFlag;
                resultNode = new Conditional_SaveFlag
                {
                    data = prevNodeInType.data
                };
            }
            else if (inNode is Conditional_SimpleReturn)
            {
                var prevNodeInType = inNode as Conditional_SimpleReturn;
                resultNode = new Conditional_SimpleReturn
                {
                    data = prevNodeInType.data
                };
            }
            else if (inNode is Conditional_Status)
            {
                var prevNodeInType = inNode as Conditional_Status;
                resultNode = new Conditional_Status
                {
                    data = prevNodeInType.data
                };
            }
            else if (inNode is Conditional_Value)
            {
                var prevNodeInType = inNode as Conditional_Value;
                resultNode = new Conditional_Value
                {
                    data = prevNodeInType.data
                };
            }
            else if (inNode is Decorator_ChangeReturnValue)
            {
                var prevNodeInType = inNode as Decorator_ChangeReturnValue;
                // The Decorator_ types start here; if one of them derives from Decorator, its copy
                // has no child and Decorator.OnUpdate returns Failure until exactly one child is
                // attached.
                resultNode = new Decorator_ChangeReturnValue
                {
                    data = prevNodeInType.data
                };
            }
            else if (inNode is Decorator_Limit)
            {
                var prevNodeInType = inNode as Decorator_Limit;
                resultNode = new Decorator_Limit
                {
                    data = prevNodeInType.data
                };
            }
            else if (inNode is Decorator_Repeater)
            {
                var prevNodeInType = inNode as Decorator_Repeater;
                resultNode = new Decorator_Repeater
                {
                    data = prevNodeInType.data
                };
            }
            else if (inNode is Decorator_ReturnGate)
            {
                var prevNodeInType = inNode as Decorator_ReturnGate;
                resultNode = new Decorator_ReturnGate
                {
                    data = prevNodeInType.data
                };
            }
            else if (inNode is Decorator_ReturnValue)
            {
                var prevNodeInType = inNode as Decorator_ReturnValue;
                resultNode = new Decorator_ReturnValue
                {
                    data = prevNodeInType.data
                };
            }
            else if (inNode is Root)
            {
                var prevNodeInType = inNode as Root;
                // Root can be cloned here even though Node.IsEnableAtachNode refuses Root as a
                // child type, so the caller decides where a copied Root may go.
                resultNode = new Root
                {
                    data = prevNodeInType.data
                };
            }
            else if (inNode is Special_AutoMove)
            {
                var prevNodeInType = inNode as Special_AutoMove;
                // The Special_ types follow; like the rest, they get only their data copied
                // across.
                resultNode = new Special_AutoMove
                {
                    data = prevNodeInType.data
                };
            }
            else if (inNode is Special_ManyActive)
            {
                var prevNodeInType = inNode as Special_ManyActive;
                resultNode = new Special_ManyActive
                {
                    data = prevNodeInType.data
                };
            }
            else if (inNode is Special_ManyInstantiate)
            {
                var prevNodeInType = inNode as Special_ManyInstantiate;
                resultNode = new Special_ManyInstantiate
                {
                    data = prevNodeInType.data
                };
            }
            else if (inNode is Utility_TreeContainer)
            {
                var prevNodeInType = inNode as Utility_TreeContainer;
                // Last branch; any type not matched by now falls through and the method returns
                // null.
                resultNode = new Utility_TreeContainer
                {
                    data = prevNodeInType.data
                };
            }

            // Null here means the input type was not recognised, not that the copy failed
            // part-way; no partial node is ever returned.
            return resultNode;
        }
    }
}
