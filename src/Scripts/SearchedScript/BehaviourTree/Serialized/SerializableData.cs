/*
 * Saves a behaviour tree's nodes in a form Unity can serialize, and builds them back afterwards.
 * When writing, SetWriteData passes each node and an integer index to _SetWriteData. That method
 * tests the node's runtime type and appends the index, the node's data and its dataGUI to the one
 * DataList field for that class. When reading, CreateDictionaryIndex2Node walks each DataList's
 * GenerateAll, which creates a fresh node per stored entry, restores its data, dataGUI and
 * indexSeriealized, and calls OnAfterDataLoad; the nodes are then collected into a dictionary
 * keyed by that index. The index is the only link between a stored entry and its node, so it must
 * be unique across all lists or the rebuild throws.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace NORROVIO.BehaviourTree
{
	/// <summary>
	/// Holds one DataList per node class, so each list holds entries of a single Data type. Unity's
	/// serializer stores plain [Serializable] fields by their declared type, so one mixed list of
	/// nodes would not come back as the right subclasses. That is why each node class gets its own
	/// field, its own branch in _SetWriteData and its own loop in CreateDictionaryIndex2Node. A new
	/// node class needs all three, or its nodes are either not saved or not rebuilt.
	/// </summary>
	[Serializable]
	public class SerializableData
	{
        /// <summary>
        /// Sends one node to its list by testing its runtime type against each node class in turn
        /// and calling that list's AddData with the same index. Only the first matching test runs.
        /// A null node matches nothing, because `is` is false for null. A node whose class is not
        /// named here is not stored at all and will be missing from CreateDictionaryIndex2Node's
        /// result. Nothing here checks whether the index was used before.
        /// </summary>
        void _SetWriteData(int inIndex, Node inNode)
        {
                // Because `is` is also true for derived classes, the test order decides where a
                // node lands if one tested class inherits from another: the earlier test wins and
                // the later list never sees that node. Selector is tested before Selector_From1,
                // ActInstantiate before ActManyInstantiate, and Conditional_Collision before
                // Conditional_ManyCollision, so any reordering or insertion must keep a subclass
                // ahead of its base. Each `as` cast follows a matching `is` test, so it never
                // yields null here.
                if (inNode is ActAnimation)
                        dataListActAnimation.AddData(inIndex, inNode as ActAnimation);
else if (inNode is ActBTObj_SetRandom)
                        dataListActBTObj_SetRandom.AddData(inIndex, inNode as ActBTObj_SetRandom);
else if (inNode is ActBind)
                        dataListActBind.AddData(inIndex, inNode as ActBind);
else if (inNode is ActBody)
                        dataListActBody.AddData(inIndex, inNode as ActBody);
else if (inNode is ActCatapult)
                        dataListActCatapult.AddData(inIndex, inNode as ActCatapult);
else if (inNode is ActChangeScene)
                        dataListActChangeScene.AddData(inIndex, inNode as ActChangeScene);
else if (inNode is ActChangeSortingLayer)
                        dataListActChangeSortingLayer.AddData(inIndex, inNode as ActChangeSortingLayer);
else if (inNode is ActCollider)
                        dataListActCollider.AddData(inIndex, inNode as ActCollider);
else if (inNode is ActCombatEat)
                        dataListActCombatEat.AddData(inIndex, inNode as ActCombatEat);
else if (inNode is ActDamaged)
                        dataListActDamaged.AddData(inIndex, inNode as ActDamaged);
else if (inNode is ActDeadSprite)
                        dataListActDeadSprite.AddData(inIndex, inNode as ActDeadSprite);
else if (inNode is ActDelegate)
                        dataListActDelegate.AddData(inIndex, inNode as ActDelegate);
else if (inNode is ActDestroy)
                        dataListActDestroy.AddData(inIndex, inNode as ActDestroy);
else if (inNode is ActDirectWeapon)
                        dataListActDirectWeapon.AddData(inIndex, inNode as ActDirectWeapon);
else if (inNode is ActDirection)
                        dataListActDirection.AddData(inIndex, inNode as ActDirection);
else if (inNode is ActEat)
                        dataListActEat.AddData(inIndex, inNode as ActEat);
else if (inNode is ActFader)
                        dataListActFader.AddData(inIndex, inNode as ActFader);
else if (inNode is ActGameOver)
                        dataListActGameOver.AddData(inIndex, inNode as ActGameOver);
else if (inNode is ActGetObject)
                        dataListActGetObject.AddData(inIndex, inNode as ActGetObject);
else if (inNode is ActGet_FromCollision)
                        dataListActGet_FromCollision.AddData(inIndex, inNode as ActGet_FromCollision);
else if (inNode is ActInputForBind)
                        dataListActInputForBind.AddData(inIndex, inNode as ActInputForBind);
else if (inNode is ActInstantiate)
                        dataListActInstantiate.AddData(inIndex, inNode as ActInstantiate);
else if (inNode is ActInvalidDamageFlag)
                        dataListActInvalidDamageFlag.AddData(inIndex, inNode as ActInvalidDamageFlag);
else if (inNode is ActJointDistance)
                        dataListActJointDistance.AddData(inIndex, inNode as ActJointDistance);
else if (inNode is ActJump)
                        dataListActJump.AddData(inIndex, inNode as ActJump);
else if (inNode is ActKinematic)
                        dataListActKinematic.AddData(inIndex, inNode as ActKinematic);
else if (inNode is ActManyInstantiate)
                        dataListActManyInstantiate.AddData(inIndex, inNode as ActManyInstantiate);
else if (inNode is ActMove)
                        dataListActMove.AddData(inIndex, inNode as ActMove);
else if (inNode is ActMoveInpassible)
                        dataListActMoveInpassible.AddData(inIndex, inNode as ActMoveInpassible);
else if (inNode is ActMoveObject)
                        dataListActMoveObject.AddData(inIndex, inNode as ActMoveObject);
else if (inNode is ActPlaySound)
                        dataListActPlaySound.AddData(inIndex, inNode as ActPlaySound);
else if (inNode is ActRenderer)
                        dataListActRenderer.AddData(inIndex, inNode as ActRenderer);
else if (inNode is ActSetActive)
                        dataListActSetActive.AddData(inIndex, inNode as ActSetActive);
else if (inNode is ActSetParameter)
                        dataListActSetParameter.AddData(inIndex, inNode as ActSetParameter);
else if (inNode is ActSetSaveFlag)
                        dataListActSetSaveFlag.AddData(inIndex, inNode as ActSetSaveFlag);
else if (inNode is ActSetVariousState)
                        dataListActSetVariousState.AddData(inIndex, inNode as ActSetVariousState);
else if (inNode is ActShakeCamera)
                        dataListActShakeCamera.AddData(inIndex, inNode as ActShakeCamera);
else if (inNode is ActSortingLayer)
                        dataListActSortingLayer.AddData(inIndex, inNode as ActSortingLayer);
else if (inNode is ActSoundFadeout)
                        dataListActSoundFadeout.AddData(inIndex, inNode as ActSoundFadeout);
else if (inNode is ActTimer)
                        dataListActTimer.AddData(inIndex, inNode as ActTimer);
else if (inNode is ActUpdateValue)
                        dataListActUpdateValue.AddData(inIndex, inNode as ActUpdateValue);
else if (inNode is ActWaitAnimTag)
                        dataListActWaitAnimTag.AddData(inIndex, inNode as ActWaitAnimTag);
else if (inNode is CheckAndExection)
                        dataListCheckAndExection.AddData(inIndex, inNode as CheckAndExection);
else if (inNode is MultiExection)
                        dataListMultiExection.AddData(inIndex, inNode as MultiExection);
else if (inNode is RandomSelector)
                        dataListRandomSelector.AddData(inIndex, inNode as RandomSelector);
else if (inNode is Selector)
                        dataListSelector.AddData(inIndex, inNode as Selector);
else if (inNode is Selector_From1)
                        dataListSelector_From1.AddData(inIndex, inNode as Selector_From1);
else if (inNode is Sequence)
                        dataListSequence.AddData(inIndex, inNode as Sequence);
else if (inNode is Conditional_AdditiveStatus)
                        dataListConditional_AdditiveStatus.AddData(inIndex, inNode as Conditional_AdditiveStatus);
else if (inNode is Conditional_AnimationName)
                        dataListConditional_AnimationName.AddData(inIndex, inNode as Conditional_AnimationName);
else if (inNode is Conditional_Collision)
                        dataListConditional_Collision.AddData(inIndex, inNode as Conditional_Collision);
else if (inNode is Conditional_Distance)
                        dataListConditional_Distance.AddData(inIndex, inNode as Conditional_Distance);
else if (inNode is Conditional_Getter)
                        dataListConditional_Getter.AddData(inIndex, inNode as Conditional_Getter);
else if (inNode is Conditional_GroundChekcer)
                        dataListConditional_GroundChekcer.AddData(inIndex, inNode as Conditional_GroundChekcer);
else if (inNode is Conditional_HP)
                        dataListConditional_HP.AddData(inIndex, inNode as Conditional_HP);
else if (inNode is Conditional_Input)
                        dataListConditional_Input.AddData(inIndex, inNode as Conditional_Input);
else if (inNode is Conditional_Label)
                        dataListConditional_Label.AddData(inIndex, inNode as Conditional_Label);
else if (inNode is Conditional_ManyCollision)
                        dataListConditional_ManyCollision.AddData(inIndex, inNode as Conditional_ManyCollision);
else if (inNode is Conditional_NumericLabelCheck)
                        dataListConditional_NumericLabelCheck.AddData(inIndex, inNode as Conditional_NumericLabelCheck);
else if (inNode is Conditional_ObjectDistance)
                        dataListConditional_ObjectDistance.AddData(inIndex, inNode as Conditional_ObjectDistance);
else if (inNode is Conditional_Random)
                        dataListConditional_Random.AddData(inIndex, inNode as Conditional_Random);
else if (inNode is Conditional_SaveFlag)
                        dataListConditional_SaveFlag.AddData(inIndex, inNode as Conditional_SaveFlag);
else if (inNode is Conditional_SimpleReturn)
                        dataListConditional_SimpleReturn.AddData(inIndex, inNode as Conditional_SimpleReturn);
else if (inNode is Conditional_Status)
                        dataListConditional_Status.AddData(inIndex, inNode as Conditional_Status);
else if (inNode is Conditional_Value)
                        dataListConditional_Value.AddData(inIndex, inNode as Conditional_Value);
else if (inNode is Decorator_ChangeReturnValue)
                        dataListDecorator_ChangeReturnValue.AddData(inIndex, inNode as Decorator_ChangeReturnValue);
else if (inNode is Decorator_Limit)
                        dataListDecorator_Limit.AddData(inIndex, inNode as Decorator_Limit);
else if (inNode is Decorator_Repeater)
                        dataListDecorator_Repeater.AddData(inIndex, inNode as Decorator_Repeater);
else if (inNode is Decorator_ReturnGate)
                        dataListDecorator_ReturnGate.AddData(inIndex, inNode as Decorator_ReturnGate);
else if (inNode is Decorator_ReturnValue)
                        dataListDecorator_ReturnValue.AddData(inIndex, inNode as Decorator_ReturnValue);
else if (inNode is Root)
                        dataListRoot.AddData(inIndex, inNode as Root);
else if (inNode is Special_AutoMove)
                        dataListSpecial_AutoMove.AddData(inIndex, inNode as Special_AutoMove);
else if (inNode is Special_ManyActive)
                        dataListSpecial_ManyActive.AddData(inIndex, inNode as Special_ManyActive);
else if (inNode is Special_ManyInstantiate)
                        dataListSpecial_ManyInstantiate.AddData(inIndex, inNode as Special_ManyInstantiate);
else if (inNode is Utility_TreeContainer)
                        dataListUtility_TreeContainer.AddData(inIndex, inNode as Utility_TreeContainer);

        
        }
        /// <summary>
        /// Rebuilds every stored node and keys it by indexSeriealized, which GenerateAll copies
        /// from the index given to AddData. Dictionary.Add throws ArgumentException on a key that
        /// is already present, so two entries with the same index, in one list or in two, stop the
        /// whole rebuild. For example, SetWriteData(0, a Root) then SetWriteData(1, a Sequence)
        /// leave one entry in dataListRoot and one in dataListSequence, and this returns {0: new
        /// Root, 1: new Sequence}. With nothing stored, the result is an empty dictionary.
        /// </summary>
        public Dictionary<int, Node> CreateDictionaryIndex2Node()
        {
                // A new dictionary is built on every call, and every node in it is newly
                // constructed, so two calls never share node objects.
                var result = new Dictionary<int, Node>();

                // GenerateAll is an iterator, so each node is created, filled and passed through
                // OnAfterDataLoad only when this loop asks for the next one. An exception from
                // OnAfterDataLoad therefore surfaces here, with the dictionary only partly built.
                foreach (var item in dataListActAnimation.GenerateAll())
                        result.Add(item.indexSeriealized, item);

                // The loops follow the test order of _SetWriteData, not the field declaration
                // order. Lookups are by key, so the order matters only for which repeated index
                // triggers the exception first.
                foreach (var item in dataListActBTObj_SetRandom.GenerateAll())
                        result.Add(item.indexSeriealized, item);

                foreach (var item in dataListActBind.GenerateAll())
                        result.Add(item.indexSeriealized, item);

                foreach (var item in dataListActBody.GenerateAll())
                        result.Add(item.indexSeriealized, item);

                foreach (var item in dataListActCatapult.GenerateAll())
                        result.Add(item.indexSeriealized, item);

                foreach (var item in dataListActChangeScene.GenerateAll())
                        result.Add(item.indexSeriealized, item);

                foreach (var item in dataListActChangeSortingLayer.GenerateAll())
                        result.Add(item.indexSeriealized, item);

                foreach (var item in dataListActCollider.GenerateAll())
                        result.Add(item.indexSeriealized, item);

                foreach (var item in dataListActCombatEat.GenerateAll())
                        result.Add(item.indexSeriealized, item);

                foreach (var item in dataListActDamaged.GenerateAll())
                        result.Add(item.indexSeriealized, item);

                foreach (var item in dataListActDeadSprite.GenerateAll())
                        result.Add(item.indexSeriealized, item);

                foreach (var item in dataListActDelegate.GenerateAll())
                        result.Add(item.indexSeriealized, item);

                foreach (var item in dataListActDestroy.GenerateAll())
                        result.Add(item.indexSeriealized, item);

                foreach (var item in dataListActDirectWeapon.GenerateAll())
                        result.Add(item.indexSeriealized, item);

                foreach (var item in dataListActDirection.GenerateAll())
                        result.Add(item.indexSeriealized, item);

                foreach (var item in dataListActEat.GenerateAll())
                        result.Add(item.indexSeriealized, item);

                foreach (var item in dataListActFader.GenerateAll())
                        result.Add(item.indexSeriealized, item);

                foreach (var item in dataListActGameOver.GenerateAll())
                        result.Add(item.indexSeriealized, item);

                foreach (var item in dataListActGetObject.GenerateAll())
                        result.Add(item.indexSeriealized, item);

                foreach (var item in dataListActGet_FromCollision.GenerateAll())
                        result.Add(item.indexSeriealized, item);

                foreach (var item in dataListActInputForBind.GenerateAll())
                        result.Add(item.indexSeriealized, item);

                foreach (var item in dataListActInstantiate.GenerateAll())
                        result.Add(item.indexSeriealized, item);

                foreach (var item in dataListActInvalidDamageFlag.GenerateAll())
                        result.Add(item.indexSeriealized, item);

                foreach (var item in dataListActJointDistance.GenerateAll())
                        result.Add(item.indexSeriealized, item);

                foreach (var item in dataListActJump.GenerateAll())
                        result.Add(item.indexSeriealized, item);

                foreach (var item in dataListActKinematic.GenerateAll())
                        result.Add(item.indexSeriealized, item);

                foreach (var item in dataListActManyInstantiate.GenerateAll())
                        result.Add(item.indexSeriealized, item);

                foreach (var item in dataListActMove.GenerateAll())
                        result.Add(item.indexSeriealized, item);

                foreach (var item in dataListActMoveInpassible.GenerateAll())
                        result.Add(item.indexSeriealized, item);

                foreach (var item in dataListActMoveObject.GenerateAll())
                        result.Add(item.indexSeriealized, item);

                foreach (var item in dataListActPlaySound.GenerateAll())
                        result.Add(item.indexSeriealized, item);

                foreach (var item in dataListActRenderer.GenerateAll())
                        result.Add(item.indexSeriealized, item);

                foreach (var item in dataListActSetActive.GenerateAll())
                        result.Add(item.indexSeriealized, item);

                foreach (var item in dataListActSetParameter.GenerateAll())
                        result.Add(item.indexSeriealized, item);

                foreach (var item in dataListActSetSaveFlag.GenerateAll())
                        result.Add(item.indexSeriealized, item);

                foreach (var item in dataListActSetVariousState.GenerateAll())
                        result.Add(item.indexSeriealized, item);

                foreach (var item in dataListActShakeCamera.GenerateAll())
                        result.Add(item.indexSeriealized, item);

                foreach (var item in dataListActSortingLayer.GenerateAll())
                        result.Add(item.indexSeriealized, item);

                foreach (var item in dataListActSoundFadeout.GenerateAll())
                        result.Add(item.indexSeriealized, item);

                foreach (var item in dataListActTimer.GenerateAll())
                        result.Add(item.indexSeriealized, item);

                foreach (var item in dataListActUpdateValue.GenerateAll())
                        result.Add(item.indexSeriealized, item);

                foreach (var item in dataListActWaitAnimTag.GenerateAll())
                        result.Add(item.indexSeriealized, item);

                // The composite node lists (CheckAndExection, MultiExection, the two selectors,
                // RandomSelector and Sequence) are read here. Each loop must pair a DataList with
                // its own GenerateAll, since the item's type comes from that list.
                foreach (var item in dataListCheckAndExection.GenerateAll())
                        result.Add(item.indexSeriealized, item);

                foreach (var item in dataListMultiExection.GenerateAll())
                        result.Add(item.indexSeriealized, item);

                foreach (var item in dataListRandomSelector.GenerateAll())
                        result.Add(item.indexSeriealized, item);

                foreach (var item in dataListSelector.GenerateAll())
                        result.Add(item.indexSeriealized, item);

                foreach (var item in dataListSelector_From1.GenerateAll())
                        result.Add(item.indexSeriealized, item);

                foreach (var item in dataListSequence.GenerateAll())
                        result.Add(item.indexSeriealized, item);

                // The Conditional_ lists follow. Their nodes enter the dictionary typed only as
                // Node, so a caller that needs the concrete class has to cast the value it looks
                // up.
                foreach (var item in dataListConditional_AdditiveStatus.GenerateAll())
                        result.Add(item.indexSeriealized, item);

                foreach (var item in dataListConditional_AnimationName.GenerateAll())
                        result.Add(item.indexSeriealized, item);

                foreach (var item in dataListConditional_Collision.GenerateAll())
                        result.Add(item.indexSeriealized, item);

                foreach (var item in dataListConditional_Distance.GenerateAll())
                        result.Add(item.indexSeriealized, item);

                foreach (var item in dataListConditional_Getter.GenerateAll())
                        result.Add(item.indexSeriealized, item);

                foreach (var item in dataListConditional_GroundChekcer.GenerateAll())
                        result.Add(item.indexSeriealized, item);

                foreach (var item in dataListConditional_HP.GenerateAll())
                        result.Add(item.indexSeriealized, item);

                foreach (var item in dataListConditional_Input.GenerateAll())
                        result.Add(item.indexSeriealized, item);

                foreach (var item in dataListConditional_Label.GenerateAll())
                        result.Add(item.indexSeriealized, item);

                foreach (var item in dataListConditional_ManyCollision.GenerateAll())
                        result.Add(item.indexSeriealized, item);

                foreach (var item in dataListConditional_NumericLabelCheck.GenerateAll())
                        result.Add(item.indexSeriealized, item);

                foreach (var item in dataListConditional_ObjectDistance.GenerateAll())
                        result.Add(item.indexSeriealized, item);

                foreach (var item in dataListConditional_Random.GenerateAll())
                        result.Add(item.indexSeriealized, item);

                foreach (var item in dataListConditional_SaveFlag.GenerateAll())
                        result.Add(item.indexSeriealized, item);

                foreach (var item in dataListConditional_SimpleReturn.GenerateAll())
                        result.Add(item.indexSeriealized, item);

                foreach (var item in dataListConditional_Status.GenerateAll())
                        result.Add(item.indexSeriealized, item);

                foreach (var item in dataListConditional_Value.GenerateAll())
                        result.Add(item.indexSeriealized, item);

                // Decorator lists come next. A decorator entry is added like any leaf, and nothing
                // in this method reads or checks what it decorates.
                foreach (var item in dataListDecorator_ChangeReturnValue.GenerateAll())
                        result.Add(item.indexSeriealized, item);

                foreach (var item in dataListDecorator_Limit.GenerateAll())
                        result.Add(item.indexSeriealized, item);

                foreach (var item in dataListDecorator_Repeater.GenerateAll())
                        result.Add(item.indexSeriealized, item);

                foreach (var item in dataListDecorator_ReturnGate.GenerateAll())
                        result.Add(item.indexSeriealized, item);

                foreach (var item in dataListDecorator_ReturnValue.GenerateAll())
                        result.Add(item.indexSeriealized, item);

                // Root entries are added like any other node. This method neither requires exactly
                // one Root nor places it first, so a caller must find the root among the values
                // itself.
                foreach (var item in dataListRoot.GenerateAll())
                        result.Add(item.indexSeriealized, item);

                foreach (var item in dataListSpecial_AutoMove.GenerateAll())
                        result.Add(item.indexSeriealized, item);

                foreach (var item in dataListSpecial_ManyActive.GenerateAll())
                        result.Add(item.indexSeriealized, item);

                foreach (var item in dataListSpecial_ManyInstantiate.GenerateAll())
                        result.Add(item.indexSeriealized, item);

                // A DataList declared as a field but left out of this sequence would still be
                // serialized, yet its nodes would never reach the result. Each new list therefore
                // needs a loop here too.
                foreach (var item in dataListUtility_TreeContainer.GenerateAll())
                        result.Add(item.indexSeriealized, item);


                // Keys are the stored indices; the values are typed as Node but are instances of
                // the concrete classes created by each GenerateAll.
                return result;
        }
        /// <summary>
        /// Public entry point for storing one node; it forwards unchanged to _SetWriteData. Calling
        /// it twice with the same node appends two entries. Reusing an index for different nodes is
        /// accepted here but makes CreateDictionaryIndex2Node throw later, so callers must hand out
        /// distinct indices. Nothing in this class clears the lists, so saving a new set of nodes
        /// needs a new SerializableData or lists emptied from outside.
        /// </summary>
        public void SetWriteData(int index, Node inNode)
        {
                _SetWriteData(index, inNode);
        }
		/// <summary>
		/// A plain instance string with an initial value. Unlike the const name in each DataList,
		/// Unity serializes this field with the object, so a saved value can replace the
		/// initializer.
		/// </summary>
		public string name = "SerializableData";
        /// <summary>
        /// Each list is created at declaration, so a new SerializableData never holds a null list.
        /// Unity serializes these fields both because they are public and because of
        /// [SerializeField]. The declaration order differs from the order in _SetWriteData and
        /// CreateDictionaryIndex2Node, which does not matter because each type is reached through
        /// its own field.
        /// </summary>
        [SerializeField] public DataList_ActAnimation dataListActAnimation = new DataList_ActAnimation();
[SerializeField] public DataList_ActBind dataListActBind = new DataList_ActBind();
[SerializeField] public DataList_ActBody dataListActBody = new DataList_ActBody();
/// <summary>
/// Declared fourth but tested second in _SetWriteData; its place among the fields has no effect on
/// which nodes it receives.
/// </summary>
[SerializeField] public DataList_ActBTObj_SetRandom dataListActBTObj_SetRandom = new DataList_ActBTObj_SetRandom();
[SerializeField] public DataList_ActCatapult dataListActCatapult = new DataList_ActCatapult();
[SerializeField] public DataList_ActChangeScene dataListActChangeScene = new DataList_ActChangeScene();
[SerializeField] public DataList_ActChangeSortingLayer dataListActChangeSortingLayer = new DataList_ActChangeSortingLayer();
[SerializeField] public DataList_ActCollider dataListActCollider = new DataList_ActCollider();
[SerializeField] public DataList_ActCombatEat dataListActCombatEat = new DataList_ActCombatEat();
[SerializeField] public DataList_ActDamaged dataListActDamaged = new DataList_ActDamaged();
[SerializeField] public DataList_ActDeadSprite dataListActDeadSprite = new DataList_ActDeadSprite();
[SerializeField] public DataList_ActDelegate dataListActDelegate = new DataList_ActDelegate();
[SerializeField] public DataList_ActDestroy dataListActDestroy = new DataList_ActDestroy();
[SerializeField] public DataList_ActDirection dataListActDirection = new DataList_ActDirection();
[SerializeField] public DataList_ActDirectWeapon dataListActDirectWeapon = new DataList_ActDirectWeapon();
[SerializeField] public DataList_ActEat dataListActEat = new DataList_ActEat();
[SerializeField] public DataList_ActFader dataListActFader = new DataList_ActFader();
[SerializeField] public DataList_ActGameOver dataListActGameOver = new DataList_ActGameOver();
[SerializeField] public DataList_ActGet_FromCollision dataListActGet_FromCollision = new DataList_ActGet_FromCollision();
[SerializeField] public DataList_ActGetObject dataListActGetObject = new DataList_ActGetObject();
[SerializeField] public DataList_ActInputForBind dataListActInputForBind = new DataList_ActInputForBind();
[SerializeField] public DataList_ActInstantiate dataListActInstantiate = new DataList_ActInstantiate();
[SerializeField] public DataList_ActInvalidDamageFlag dataListActInvalidDamageFlag = new DataList_ActInvalidDamageFlag();
[SerializeField] public DataList_ActJointDistance dataListActJointDistance = new DataList_ActJointDistance();
[SerializeField] public DataList_ActJump dataListActJump = new DataList_ActJump();
[SerializeField] public DataList_ActKinematic dataListActKinematic = new DataList_ActKinematic();
[SerializeField] public DataList_ActManyInstantiate dataListActManyInstantiate = new DataList_ActManyInstantiate();
[SerializeField] public DataList_ActMove dataListActMove = new DataList_ActMove();
[SerializeField] public DataList_ActMoveInpassible dataListActMoveInpassible = new DataList_ActMoveInpassible();
[SerializeField] public DataList_ActMoveObject dataListActMoveObject = new DataList_ActMoveObject();
[SerializeField] public DataList_ActPlaySound dataListActPlaySound = new DataList_ActPlaySound();
[SerializeField] public DataList_ActRenderer dataListActRenderer = new DataList_ActRenderer();
[SerializeField] public DataList_ActSetActive dataListActSetActive = new DataList_ActSetActive();
[SerializeField] public DataList_ActSetParameter dataListActSetParameter = new DataList_ActSetParameter();
[SerializeField] public DataList_ActSetSaveFlag dataListActSetSaveFlag = new DataList_ActSetSaveFlag();
[SerializeField] public DataList_ActSetVariousState dataListActSetVariousState = new DataList_ActSetVariousState();
[SerializeField] public DataList_ActShakeCamera dataListActShakeCamera = new DataList_ActShakeCamera();
[SerializeField] public DataList_ActSortingLayer dataListActSortingLayer = new DataList_ActSortingLayer();
[SerializeField] public DataList_ActSoundFadeout dataListActSoundFadeout = new DataList_ActSoundFadeout();
[SerializeField] public DataList_ActTimer dataListActTimer = new DataList_ActTimer();
[SerializeField] public DataList_ActUpdateValue dataListActUpdateValue = new DataList_ActUpdateValue();
[SerializeField] public DataList_ActWaitAnimTag dataListActWaitAnimTag = new DataList_ActWaitAnimTag();
/// <summary>
/// The first list for a node class without the Act prefix. Composite, conditional, decorator, root,
/// special and utility lists share the same DataList shape as the Act lists above.
/// </summary>
[SerializeField] public DataList_CheckAndExection dataListCheckAndExection = new DataList_CheckAndExection();
[SerializeField] public DataList_Conditional_AdditiveStatus dataListConditional_AdditiveStatus = new DataList_Conditional_AdditiveStatus();
[SerializeField] public DataList_Conditional_AnimationName dataListConditional_AnimationName = new DataList_Conditional_AnimationName();
[SerializeField] public DataList_Conditional_Collision dataListConditional_Collision = new DataList_Conditional_Collision();
[SerializeField] public DataList_Conditional_Distance dataListConditional_Distance = new DataList_Conditional_Distance();
[SerializeField] public DataList_Conditional_Getter dataListConditional_Getter = new DataList_Conditional_Getter();
[SerializeField] public DataList_Conditional_GroundChekcer dataListConditional_GroundChekcer = new DataList_Conditional_GroundChekcer();
[SerializeField] public DataList_Conditional_HP dataListConditional_HP = new DataList_Conditional_HP();
[SerializeField] public DataList_Conditional_Input dataListConditional_Input = new DataList_Conditional_Input();
[SerializeField] public DataList_Conditional_Label dataListConditional_Label = new DataList_Conditional_Label();
[SerializeField] public DataList_Conditional_ManyCollision dataListConditional_ManyCollision = new DataList_Conditional_ManyCollision();
[SerializeField] public DataList_Conditional_NumericLabelCheck dataListConditional_NumericLabelCheck = new DataList_Conditional_NumericLabelCheck();
[SerializeField] public DataList_Conditional_ObjectDistance dataListConditional_ObjectDistance = new DataList_Conditional_ObjectDistance();
[SerializeField] public DataList_Conditional_Random dataListConditional_Random = new DataList_Conditional_Random();
[SerializeField] public DataList_Conditional_SaveFlag dataListConditional_SaveFlag = new DataList_Conditional_SaveFlag();
[SerializeField] public DataList_Conditional_SimpleReturn dataListConditional_SimpleReturn = new DataList_Conditional_SimpleReturn();
[SerializeField] public DataList_Conditional_Status dataListConditional_Status = new DataList_Conditional_Status();
[SerializeField] public DataList_Conditional_Value dataListConditional_Value = new DataList_Conditional_Value();
[SerializeField] public DataList_Decorator_ChangeReturnValue dataListDecorator_ChangeReturnValue = new DataList_Decorator_ChangeReturnValue();
[SerializeField] public DataList_Decorator_Limit dataListDecorator_Limit = new DataList_Decorator_Limit();
[SerializeField] public DataList_Decorator_Repeater dataListDecorator_Repeater = new DataList_Decorator_Repeater();
[SerializeField] public DataList_Decorator_ReturnGate dataListDecorator_ReturnGate = new DataList_Decorator_ReturnGate();
[SerializeField] public DataList_Decorator_ReturnValue dataListDecorator_ReturnValue = new DataList_Decorator_ReturnValue();
[SerializeField] public DataList_MultiExection dataListMultiExection = new DataList_MultiExection();
[SerializeField] public DataList_RandomSelector dataListRandomSelector = new DataList_RandomSelector();
/// <summary>
/// The list for Root nodes; this code puts no limit on how many Root entries it may hold.
/// </summary>
[SerializeField] public DataList_Root dataListRoot = new DataList_Root();
[SerializeField] public DataList_Selector dataListSelector = new DataList_Selector();
[SerializeField] public DataList_Selector_From1 dataListSelector_From1 = new DataList_Selector_From1();
[SerializeField] public DataList_Sequence dataListSequence = new DataList_Sequence();
[SerializeField] public DataList_Special_AutoMove dataListSpecial_AutoMove = new DataList_Special_AutoMove();
[SerializeField] public DataList_Special_ManyActive dataListSpecial_ManyActive = new DataList_Special_ManyActive();
[SerializeField] public DataList_Special_ManyInstantiate dataListSpecial_ManyInstantiate = new DataList_Special_ManyInstantiate();
/// <summary>
/// The last list field. Utility_TreeContainer is also the last type tested in _SetWriteData and the
/// last list read in CreateDictionaryIndex2Node.
/// </summary>
[SerializeField] public DataList_Utility_TreeContainer dataListUtility_TreeContainer = new DataList_Utility_TreeContainer();
 	
		/// <summary>
		/// Holds the saved form of each ActAnimation node, one Data entry per AddData call, in call
		/// order. Every DataList below repeats this shape for its own node class. A change to how
		/// entries are saved or restored therefore has to be made in each of them, or the node
		/// classes will round-trip differently.
		/// </summary>
		[Serializable]
		public class DataList_ActAnimation
		{
			/// <summary>
			/// A compile-time constant equal to the node class name. Being const, it is not part of
			/// the serialized data and is the same in every instance.
			/// </summary>
			public const string name = "ActAnimation";
			/// <summary>
			/// The serialized payload, created at declaration so AddData can append at once.
			/// Entries are never removed here, and the same index may appear more than once.
			/// </summary>
			public List<Data> dataList = new List<Data>();
			/// <summary>
			/// Records the node's data and dataGUI under the given index. inData must not be null,
			/// because its fields are read directly. The index is stored as given, with no check
			/// against other entries.
			/// </summary>
			public void AddData(int index, ActAnimation inData)
			{
				var	newData = new Data();
				newData.index = index;
                newData.data = inData.data;
newData.dataGUI = inData.dataGUI;

				// Appending keeps entries in write order, which is also the order GenerateAll
				// yields them.
				dataList.Add( newData );
			}
			/// <summary>
			/// Lazily yields one new ActAnimation per stored entry. Nothing is built until the
			/// sequence is enumerated, and enumerating twice builds two separate sets of nodes.
			/// </summary>
			public IEnumerable<ActAnimation> GenerateAll()
			{
				foreach (var item in dataList)
				{
					var newParam = new ActAnimation();
                    // data, indexSeriealized and dataGUI are all set before OnAfterDataLoad runs,
                    // so that hook sees a node whose saved state is already in place. Moving the
                    // call above these assignments would run it on a blank node.
                    newParam.data = item.data;
                    // Puts the index from AddData back on the node; CreateDictionaryIndex2Node
                    // uses it as the dictionary key.
                    newParam.indexSeriealized = item.index;
newParam.dataGUI = item.dataGUI;
                    newParam.OnAfterDataLoad();	
                    
                    yield return newParam;
				}
				
			}

            /// <summary>
            /// One saved entry: the index chosen by the caller of SetWriteData, the node's
            /// ActAnimation.Data and its Node.DataGUI. [Serializable] lets Unity store it inside
            /// dataList.
            /// </summary>
            [Serializable]
			public class Data{ 
                public int index;
                public ActAnimation.Data data;
public Node.DataGUI dataGUI;
 }
		}
		/// <summary>
		/// Saved ActBind entries, filled by the ActBind branch of _SetWriteData and read by the
		/// matching loop in CreateDictionaryIndex2Node. With an empty list, GenerateAll yields
		/// nothing and that loop adds no keys.
		/// </summary>
		[Serializable]
		public class DataList_ActBind
		{
			public const string name = "ActBind";
			public List<Data> dataList = new List<Data>();
			public void AddData(int index, ActBind inData)
			{
				var	newData = new Data();
				newData.index = index;
                newData.data = inData.data;
newData.dataGUI = inData.dataGUI;

				dataList.Add( newData );
			}
			public IEnumerable<ActBind> GenerateAll()
			{
				foreach (var item in dataList)
				{
					var newParam = new ActBind();
                    newParam.data = item.data;
                    newParam.indexSeriealized = item.index;
newParam.dataGUI = item.dataGUI;
                    // Runs once per node handed out. Enumerating the list twice calls it on two
                    // distinct ActBind objects built from the same entry.
                    newParam.OnAfterDataLoad();	
                    
                    yield return newParam;
				}
				
			}

            [Serializable]
			public class Data{ 
                public int index;
                public ActBind.Data data;
public Node.DataGUI dataGUI;
 }
		}
		/// <summary>
		/// Holds ActBody entries. Each AddData call appends exactly one entry, so storing the same
		/// node twice leaves two entries that GenerateAll turns into two separate nodes, whose
		/// shared index then collides in the dictionary.
		/// </summary>
		[Serializable]
		public class DataList_ActBody
		{
			public const string name = "ActBody";
			public List<Data> dataList = new List<Data>();
			/// <summary>
			/// Reads inData.data and inData.dataGUI at once, so a null ActBody raises
			/// NullReferenceException. The branch in _SetWriteData cannot pass null, because `is`
			/// rejects it.
			/// </summary>
			public void AddData(int index, ActBody inData)
			{
				var	newData = new Data();
				newData.index = index;
                newData.data = inData.data;
newData.dataGUI = inData.dataGUI;

				dataList.Add( newData );
			}
			public IEnumerable<ActBody> GenerateAll()
			{
				foreach (var item in dataList)
				{
					var newParam = new ActBody();
                    newParam.data = item.data;
                    newParam.indexSeriealized = item.index;
newParam.dataGUI = item.dataGUI;
                    newParam.OnAfterDataLoad();	
                    
                    yield return newParam;
				}
				
			}

            [Serializable]
			public class Data{ 
                public int index;
                public ActBody.Data data;
public Node.DataGUI dataGUI;
 }
		}
		/// <summary>
		/// Entries for ActBTObj_SetRandom nodes. Its test in _SetWriteData comes right after
		/// ActAnimation, though its field is declared after ActBody; only the type test decides
		/// which list a node reaches.
		/// </summary>
		[Serializable]
		public class DataList_ActBTObj_SetRandom
		{
			public const string name = "ActBTObj_SetRandom";
			public List<Data> dataList = new List<Data>();
			public void AddData(int index, ActBTObj_SetRandom inData)
			{
				var	newData = new Data();
				newData.index = index;
                newData.data = inData.data;
newData.dataGUI = inData.dataGUI;

				dataList.Add( newData );
			}
			public IEnumerable<ActBTObj_SetRandom> GenerateAll()
			{
				foreach (var item in dataList)
				{
					// A fresh node is constructed for each entry, and the stored Data value is
					// assigned to it as a whole rather than rebuilt field by field.
					var newParam = new ActBTObj_SetRandom();
                    newParam.data = item.data;
                    newParam.indexSeriealized = item.index;
newParam.dataGUI = item.dataGUI;
                    newParam.OnAfterDataLoad();	
                    
                    yield return newParam;
				}
				
			}

            [Serializable]
			public class Data{ 
                public int index;
                public ActBTObj_SetRandom.Data data;
public Node.DataGUI dataGUI;
 }
		}
		/// <summary>
		/// Stores ActCatapult nodes as index, data and dataGUI triples. The index becomes the
		/// dictionary key in CreateDictionaryIndex2Node, so it must not match any index stored in
		/// this or any other list.
		/// </summary>
		[Serializable]
		public class DataList_ActCatapult
		{
			public const string name = "ActCatapult";
			public List<Data> dataList = new List<Data>();
			public void AddData(int index, ActCatapult inData)
			{
				var	newData = new Data();
				newData.index = index;
                newData.data = inData.data;
newData.dataGUI = inData.dataGUI;

				dataList.Add( newData );
			}
			public IEnumerable<ActCatapult> GenerateAll()
			{
				foreach (var item in dataList)
				{
					var newParam = new ActCatapult();
                    newParam.data = item.data;
                    newParam.indexSeriealized = item.index;
newParam.dataGUI = item.dataGUI;
                    newParam.OnAfterDataLoad();	
                    
                    yield return newParam;
				}
				
			}

            [Serializable]
			public class Data{ 
                /// <summary>
                /// GenerateAll writes this value into indexSeriealized on the rebuilt ActCatapult.
                /// </summary>
                public int index;
                public ActCatapult.Data data;
public Node.DataGUI dataGUI;
 }
		}
		/// <summary>
		/// Keeps ActChangeScene entries in the order they were written. Nothing in the class sorts
		/// or removes repeats, so both order and repeats come straight from the calls to
		/// SetWriteData.
		/// </summary>
		[Serializable]
		public class DataList_ActChangeScene
		{
			public const string name = "ActChangeScene";
			public List<Data> dataList = new List<Data>();
			public void AddData(int index, ActChangeScene inData)
			{
				var	newData = new Data();
				newData.index = index;
                newData.data = inData.data;
newData.dataGUI = inData.dataGUI;

				dataList.Add( newData );
			}
			public IEnumerable<ActChangeScene> GenerateAll()
			{
				foreach (var item in dataList)
				{
					var newParam = new ActChangeScene();
                    newParam.data = item.data;
                    newParam.indexSeriealized = item.index;
newParam.dataGUI = item.dataGUI;
                    newParam.OnAfterDataLoad();	
                    
                    // yield return hands back one node at a time. A caller that stops enumerating
                    // early leaves the remaining entries unbuilt and their OnAfterDataLoad
                    // uncalled.
                    yield return newParam;
				}
				
			}

            [Serializable]
			public class Data{ 
                public int index;
                public ActChangeScene.Data data;
public Node.DataGUI dataGUI;
 }
		}
		/// <summary>
		/// Entry list for ActChangeSortingLayer, separate from the ActSortingLayer list further
		/// down. ActChangeSortingLayer is tested earlier in _SetWriteData, so if ActSortingLayer
		/// derived from it, those nodes would be stored here.
		/// </summary>
		[Serializable]
		public class DataList_ActChangeSortingLayer
		{
			public const string name = "ActChangeSortingLayer";
			public List<Data> dataList = new List<Data>();
			public void AddData(int index, ActChangeSortingLayer inData)
			{
				var	newData = new Data();
				newData.index = index;
                newData.data = inData.data;
newData.dataGUI = inData.dataGUI;

				dataList.Add( newData );
			}
			public IEnumerable<ActChangeSortingLayer> GenerateAll()
			{
				foreach (var item in dataList)
				{
					// The restore path is parameterless construction followed by field assignment,
					// so ActChangeSortingLayer needs an accessible parameterless constructor for
					// this to compile.
					var newParam = new ActChangeSortingLayer();
                    newParam.data = item.data;
                    newParam.indexSeriealized = item.index;
newParam.dataGUI = item.dataGUI;
                    newParam.OnAfterDataLoad();	
                    
                    yield return newParam;
				}
				
			}

            [Serializable]
			public class Data{ 
                public int index;
                public ActChangeSortingLayer.Data data;
public Node.DataGUI dataGUI;
 }
		}
		/// <summary>
		/// ActCollider entries. The const name holds the class name as text, but the entries carry
		/// no type tag; the list they sit in is what decides their class on reload.
		/// </summary>
		[Serializable]
		public class DataList_ActCollider
		{
			public const string name = "ActCollider";
			public List<Data> dataList = new List<Data>();
			public void AddData(int index, ActCollider inData)
			{
				var	newData = new Data();
				newData.index = index;
                // Only data and dataGUI are taken from the node. Any other state on the
                // ActCollider instance is not saved and is at its constructed value after
                // GenerateAll.
                newData.data = inData.data;
newData.dataGUI = inData.dataGUI;

				dataList.Add( newData );
			}
			public IEnumerable<ActCollider> GenerateAll()
			{
				foreach (var item in dataList)
				{
					var newParam = new ActCollider();
                    newParam.data = item.data;
                    newParam.indexSeriealized = item.index;
newParam.dataGUI = item.dataGUI;
                    newParam.OnAfterDataLoad();	
                    
                    yield return newParam;
				}
				
			}

            [Serializable]
			public class Data{ 
                public int index;
                public ActCollider.Data data;
public Node.DataGUI dataGUI;
 }
		}
		/// <summary>
		/// Saved form of ActCombatEat nodes. The list never holds node objects, only their Data and
		/// DataGUI; node instances exist only as GenerateAll yields them.
		/// </summary>
		[Serializable]
		public class DataList_ActCombatEat
		{
			public const string name = "ActCombatEat";
			public List<Data> dataList = new List<Data>();
			public void AddData(int index, ActCombatEat inData)
			{
				var	newData = new Data();
				newData.index = index;
                newData.data = inData.data;
newData.dataGUI = inData.dataGUI;

				dataList.Add( newData );
			}
			public IEnumerable<ActCombatEat> GenerateAll()
			{
				foreach (var item in dataList)
				{
					var newParam = new ActCombatEat();
                    newParam.data = item.data;
                    newParam.indexSeriealized = item.index;
newParam.dataGUI = item.dataGUI;
                    // OnAfterDataLoad is the only place a rebuilt ActCombatEat can react to its
                    // restored data before the caller receives it.
                    newParam.OnAfterDataLoad();	
                    
                    yield return newParam;
				}
				
			}

            [Serializable]
			public class Data{ 
                public int index;
                public ActCombatEat.Data data;
public Node.DataGUI dataGUI;
 }
		}
		/// <summary>
		/// ActDamaged entries. An empty list is valid and simply adds no keys to
		/// CreateDictionaryIndex2Node.
		/// </summary>
		[Serializable]
		public class DataList_ActDamaged
		{
			public const string name = "ActDamaged";
			public List<Data> dataList = new List<Data>();
			public void AddData(int index, ActDamaged inData)
			{
				var	newData = new Data();
				newData.index = index;
                // The node's data is stored as it is at this call. Later edits to the live node
                // show up in the saved entry only if they change the same object this field refers
                // to; otherwise a new SetWriteData is needed.
                newData.data = inData.data;
newData.dataGUI = inData.dataGUI;

				dataList.Add( newData );
			}
			public IEnumerable<ActDamaged> GenerateAll()
			{
				foreach (var item in dataList)
				{
					var newParam = new ActDamaged();
                    newParam.data = item.data;
                    newParam.indexSeriealized = item.index;
newParam.dataGUI = item.dataGUI;
                    newParam.OnAfterDataLoad();	
                    
                    yield return newParam;
				}
				
			}

            [Serializable]
			public class Data{ 
                public int index;
                public ActDamaged.Data data;
public Node.DataGUI dataGUI;
 }
		}
		/// <summary>
		/// Holds ActDeadSprite entries. Reading them back always yields ActDeadSprite instances,
		/// typed as such here and widened to Node only when put into the dictionary.
		/// </summary>
		[Serializable]
		public class DataList_ActDeadSprite
		{
			public const string name = "ActDeadSprite";
			public List<Data> dataList = new List<Data>();
			public void AddData(int index, ActDeadSprite inData)
			{
				var	newData = new Data();
				newData.index = index;
                newData.data = inData.data;
newData.dataGUI = inData.dataGUI;

				dataList.Add( newData );
			}
			public IEnumerable<ActDeadSprite> GenerateAll()
			{
				foreach (var item in dataList)
				{
					var newParam = new ActDeadSprite();
                    newParam.data = item.data;
                    newParam.indexSeriealized = item.index;
newParam.dataGUI = item.dataGUI;
                    newParam.OnAfterDataLoad();	
                    
                    yield return newParam;
				}
				
			}

            [Serializable]
			public class Data{ 
                public int index;
                public ActDeadSprite.Data data;
/// <summary>
/// The GUI part of an entry uses the shared Node.DataGUI type, the same in every list; only the
/// data field's type differs from list to list.
/// </summary>
public Node.DataGUI dataGUI;
 }
		}
		/// <summary>
		/// Saved ActDelegate nodes. As with every list, a node is rebuilt only from its data and
		/// dataGUI, so anything it needs at run time beyond those must be set up in OnAfterDataLoad
		/// or by the caller.
		/// </summary>
		[Serializable]
		public class DataList_ActDelegate
		{
			public const string name = "ActDelegate";
			public List<Data> dataList = new List<Data>();
			public void AddData(int index, ActDelegate inData)
			{
				var	newData = new Data();
				newData.index = index;
                newData.data = inData.data;
newData.dataGUI = inData.dataGUI;

				dataList.Add( newData );
			}
			public IEnumerable<ActDelegate> GenerateAll()
			{
				foreach (var item in dataList)
				{
					var newParam = new ActDelegate();
                    newParam.data = item.data;
                    newParam.indexSeriealized = item.index;
newParam.dataGUI = item.dataGUI;
                    // Last step before the node leaves GenerateAll. A rebuilt ActDelegate has had
                    // this call but nothing else from this class.
                    newParam.OnAfterDataLoad();	
                    
                    yield return newParam;
				}
				
			}

            [Serializable]
			public class Data{ 
                public int index;
                public ActDelegate.Data data;
public Node.DataGUI dataGUI;
 }
		}
		/// <summary>
		/// ActDestroy entries, appended through the ActDestroy branch of _SetWriteData. Storing the
		/// entry does not touch the source node.
		/// </summary>
		[Serializable]
		public class DataList_ActDestroy
		{
			public const string name = "ActDestroy";
			public List<Data> dataList = new List<Data>();
			public void AddData(int index, ActDestroy inData)
			{
				var	newData = new Data();
				newData.index = index;
                newData.data = inData.data;
newData.dataGUI = inData.dataGUI;

				dataList.Add( newData );
			}
			public IEnumerable<ActDestroy> GenerateAll()
			{
				foreach (var item in dataList)
				{
					// Each yielded ActDestroy is a new object, so nothing from the node passed to
					// AddData besides data and dataGUI survives the round trip.
					var newParam = new ActDestroy();
                    newParam.data = item.data;
                    newParam.indexSeriealized = item.index;
newParam.dataGUI = item.dataGUI;
                    newParam.OnAfterDataLoad();	
                    
                    yield return newParam;
				}
				
			}

            [Serializable]
			public class Data{ 
                public int index;
                public ActDestroy.Data data;
public Node.DataGUI dataGUI;
 }
		}
		/// <summary>
		/// Entries for ActDirection. _SetWriteData tests ActDirectWeapon just before ActDirection,
		/// so the two are kept apart only by their runtime types.
		/// </summary>
		[Serializable]
		public class DataList_ActDirection
		{
			public const string name = "ActDirection";
			public List<Data> dataList = new List<Data>();
			public void AddData(int index, ActDirection inData)
			{
				var	newData = new Data();
				newData.index = index;
                newData.data = inData.data;
newData.dataGUI = inData.dataGUI;

				dataList.Add( newData );
			}
			public IEnumerable<ActDirection> GenerateAll()
			{
				foreach (var item in dataList)
				{
					// New ActDirection per entry; its index comes from the stored entry, not from
					// the order in which it is yielded.
					var newParam = new ActDirection();
                    newParam.data = item.data;
                    newParam.indexSeriealized = item.index;
newParam.dataGUI = item.dataGUI;
                    newParam.OnAfterDataLoad();	
                    
                    yield return newParam;
				}
				
			}

            [Serializable]
			public class Data{ 
                public int index;
                public ActDirection.Data data;
public Node.DataGUI dataGUI;
 }
		}
		/// <summary>
		/// ActDirectWeapon entries. Its field is declared after ActDirection but tested before it
		/// in _SetWriteData, which changes nothing unless one of the two classes derives from the
		/// other.
		/// </summary>
		[Serializable]
		public class DataList_ActDirectWeapon
		{
			public const string name = "ActDirectWeapon";
			public List<Data> dataList = new List<Data>();
			public void AddData(int index, ActDirectWeapon inData)
			{
				var	newData = new Data();
				newData.index = index;
                newData.data = inData.data;
newData.dataGUI = inData.dataGUI;

				dataList.Add( newData );
			}
			public IEnumerable<ActDirectWeapon> GenerateAll()
			{
				foreach (var item in dataList)
				{
					var newParam = new ActDirectWeapon();
                    newParam.data = item.data;
                    newParam.indexSeriealized = item.index;
newParam.dataGUI = item.dataGUI;
                    newParam.OnAfterDataLoad();	
                    
                    yield return newParam;
				}
				
			}

            [Serializable]
			public class Data{ 
                public int index;
                /// <summary>
                /// Typed as ActDirectWeapon.Data, so Unity stores and restores this field as that
                /// exact type.
                /// </summary>
                public ActDirectWeapon.Data data;
public Node.DataGUI dataGUI;
 }
		}
		/// <summary>
		/// Saved ActEat nodes, separate from the ActCombatEat list; each node goes to whichever of
		/// the two lists its runtime type matches first.
		/// </summary>
		[Serializable]
		public class DataList_ActEat
		{
			public const string name = "ActEat";
			public List<Data> dataList = new List<Data>();
			public void AddData(int index, ActEat inData)
			{
				var	newData = new Data();
				newData.index = index;
                newData.data = inData.data;
newData.dataGUI = inData.dataGUI;

				dataList.Add( newData );
			}
			public IEnumerable<ActEat> GenerateAll()
			{
				foreach (var item in dataList)
				{
					// Constructed fresh here, so two ActEat entries with equal data still become
					// two distinct nodes.
					var newParam = new ActEat();
                    newParam.data = item.data;
                    newParam.indexSeriealized = item.index;
newParam.dataGUI = item.dataGUI;
                    newParam.OnAfterDataLoad();	
                    
                    yield return newParam;
				}
				
			}

            [Serializable]
			public class Data{ 
                public int index;
                public ActEat.Data data;
public Node.DataGUI dataGUI;
 }
		}
		/// <summary>
		/// Holds ActFader entries in write order, with their indices as given to SetWriteData.
		/// </summary>
		[Serializable]
		public class DataList_ActFader
		{
			public const string name = "ActFader";
			public List<Data> dataList = new List<Data>();
			public void AddData(int index, ActFader inData)
			{
				var	newData = new Data();
				newData.index = index;
                newData.data = inData.data;
newData.dataGUI = inData.dataGUI;

				dataList.Add( newData );
			}
			public IEnumerable<ActFader> GenerateAll()
			{
				foreach (var item in dataList)
				{
					var newParam = new ActFader();
                    newParam.data = item.data;
                    newParam.indexSeriealized = item.index;
newParam.dataGUI = item.dataGUI;
                    // Called after indexSeriealized is set, so the hook can already read the
                    // node's key.
                    newParam.OnAfterDataLoad();	
                    
                    yield return newParam;
				}
				
			}

            [Serializable]
			public class Data{ 
                public int index;
                public ActFader.Data data;
public Node.DataGUI dataGUI;
 }
		}
		/// <summary>
		/// ActGameOver entries. A list with several entries yields several distinct nodes, each
		/// needing its own index.
		/// </summary>
		[Serializable]
		public class DataList_ActGameOver
		{
			public const string name = "ActGameOver";
			public List<Data> dataList = new List<Data>();
			public void AddData(int index, ActGameOver inData)
			{
				var	newData = new Data();
				newData.index = index;
                newData.data = inData.data;
newData.dataGUI = inData.dataGUI;

				dataList.Add( newData );
			}
			public IEnumerable<ActGameOver> GenerateAll()
			{
				foreach (var item in dataList)
				{
					// Built from the stored entry alone; the const name is not used in restoring.
					var newParam = new ActGameOver();
                    newParam.data = item.data;
                    newParam.indexSeriealized = item.index;
newParam.dataGUI = item.dataGUI;
                    newParam.OnAfterDataLoad();	
                    
                    yield return newParam;
				}
				
			}

            [Serializable]
			public class Data{ 
                public int index;
                public ActGameOver.Data data;
public Node.DataGUI dataGUI;
 }
		}
		/// <summary>
		/// ActGet_FromCollision entries. In _SetWriteData its test comes after ActGetObject, while
		/// here its field is declared before; routing depends only on the tests.
		/// </summary>
		[Serializable]
		public class DataList_ActGet_FromCollision
		{
			public const string name = "ActGet_FromCollision";
			public List<Data> dataList = new List<Data>();
			public void AddData(int index, ActGet_FromCollision inData)
			{
				var	newData = new Data();
				newData.index = index;
                newData.data = inData.data;
newData.dataGUI = inData.dataGUI;

				dataList.Add( newData );
			}
			public IEnumerable<ActGet_FromCollision> GenerateAll()
			{
				foreach (var item in dataList)
				{
					var newParam = new ActGet_FromCollision();
                    newParam.data = item.data;
                    // The saved index goes onto the new node here; CreateDictionaryIndex2Node
                    // later keys the dictionary by it.
                    newParam.indexSeriealized = item.index;
newParam.dataGUI = item.dataGUI;
                    newParam.OnAfterDataLoad();	
                    
                    yield return newParam;
				}
				
			}

            [Serializable]
			public class Data{ 
                public int index;
                public ActGet_FromCollision.Data data;
public Node.DataGUI dataGUI;
 }
		}
		/// <summary>
		/// Saved ActGetObject nodes, one entry per SetWriteData call that matched this type.
		/// </summary>
		[Serializable]
		public class DataList_ActGetObject
		{
			public const string name = "ActGetObject";
			public List<Data> dataList = new List<Data>();
			public void AddData(int index, ActGetObject inData)
			{
				var	newData = new Data();
				newData.index = index;
                newData.data = inData.data;
newData.dataGUI = inData.dataGUI;

				// Appends without looking for an existing entry with the same index.
				dataList.Add( newData );
			}
			public IEnumerable<ActGetObject> GenerateAll()
			{
				foreach (var item in dataList)
				{
					var newParam = new ActGetObject();
                    newParam.data = item.data;
                    newParam.indexSeriealized = item.index;
newParam.dataGUI = item.dataGUI;
                    newParam.OnAfterDataLoad();	
                    
                    yield return newParam;
				}
				
			}

            [Serializable]
			public class Data{ 
                public int index;
                public ActGetObject.Data data;
public Node.DataGUI dataGUI;
 }
		}
		/// <summary>
		/// ActInputForBind entries, kept apart from the ActBind list; each node is stored only
		/// under its own matching type.
		/// </summary>
		[Serializable]
		public class DataList_ActInputForBind
		{
			public const string name = "ActInputForBind";
			public List<Data> dataList = new List<Data>();
			public void AddData(int index, ActInputForBind inData)
			{
				var	newData = new Data();
				newData.index = index;
                newData.data = inData.data;
newData.dataGUI = inData.dataGUI;

				dataList.Add( newData );
			}
			public IEnumerable<ActInputForBind> GenerateAll()
			{
				foreach (var item in dataList)
				{
					// Every stored entry becomes exactly one ActInputForBind, so the entry count
					// equals the number of nodes this list adds to the dictionary.
					var newParam = new ActInputForBind();
                    newParam.data = item.data;
                    newParam.indexSeriealized = item.index;
newParam.dataGUI = item.dataGUI;
                    newParam.OnAfterDataLoad();	
                    
                    yield return newParam;
				}
				
			}

            [Serializable]
			public class Data{ 
                public int index;
                public ActInputForBind.Data data;
public Node.DataGUI dataGUI;
 }
		}
		/// <summary>
		/// Holds ActInstantiate entries. Its test comes earlier in _SetWriteData than
		/// ActManyInstantiate, so if ActManyInstantiate derived from ActInstantiate, those nodes
		/// would be stored here instead.
		/// </summary>
		[Serializable]
		public class DataList_ActInstantiate
		{
			public const string name = "ActInstantiate";
			public List<Data> dataList = new List<Data>();
			public void AddData(int index, ActInstantiate inData)
			{
				var	newData = new Data();
				newData.index = index;
                newData.data = inData.data;
newData.dataGUI = inData.dataGUI;

				dataList.Add( newData );
			}
			public IEnumerable<ActInstantiate> GenerateAll()
			{
				foreach (var item in dataList)
				{
					// Rebuilt nodes are always exactly ActInstantiate, whatever subclass, if any,
					// was passed to AddData.
					var newParam = new ActInstantiate();
                    newParam.data = item.data;
                    newParam.indexSeriealized = item.index;
newParam.dataGUI = item.dataGUI;
                    newParam.OnAfterDataLoad();	
                    
                    yield return newParam;
				}
				
			}

            [Serializable]
			public class Data{ 
                public int index;
                public ActInstantiate.Data data;
public Node.DataGUI dataGUI;
 }
		}
		/// <summary>
		/// ActInvalidDamageFlag entries, each holding the index, data and dataGUI taken at AddData
		/// time.
		/// </summary>
		[Serializable]
		public class DataList_ActInvalidDamageFlag
		{
			public const string name = "ActInvalidDamageFlag";
			public List<Data> dataList = new List<Data>();
			public void AddData(int index, ActInvalidDamageFlag inData)
			{
				var	newData = new Data();
				newData.index = index;
                newData.data = inData.data;
newData.dataGUI = inData.dataGUI;

				dataList.Add( newData );
			}
			public IEnumerable<ActInvalidDamageFlag> GenerateAll()
			{
				foreach (var item in dataList)
				{
					var newParam = new ActInvalidDamageFlag();
                    newParam.data = item.data;
                    newParam.indexSeriealized = item.index;
newParam.dataGUI = item.dataGUI;
                    // The hook's effects belong to the new node only; the node originally passed
                    // to AddData is not involved.
                    newParam.OnAfterDataLoad();	
                    
                    yield return newParam;
				}
				
			}

            [Serializable]
			public class Data{ 
                public int index;
                public ActInvalidDamageFlag.Data data;
public Node.DataGUI dataGUI;
 }
		}
		/// <summary>
		/// Saved ActJointDistance nodes. The list grows by one per AddData call and is never
		/// shortened here.
		/// </summary>
		[Serializable]
		public class DataList_ActJointDistance
		{
			public const string name = "ActJointDistance";
			public List<Data> dataList = new List<Data>();
			public void AddData(int index, ActJointDistance inData)
			{
				var	newData = new Data();
				newData.index = index;
                newData.data = inData.data;
newData.dataGUI = inData.dataGUI;

				dataList.Add( newData );
			}
			public IEnumerable<ActJointDistance> GenerateAll()
			{
				foreach (var item in dataList)
				{
					// One new ActJointDistance per entry, built when the enumeration reaches that
					// entry.
					var newParam = new ActJointDistance();
                    newParam.data = item.data;
                    newParam.indexSeriealized = item.index;
newParam.dataGUI = item.dataGUI;
                    newParam.OnAfterDataLoad();	
                    
                    yield return newParam;
				}
				
			}

            [Serializable]
			public class Data{ 
                public int index;
                public ActJointDistance.Data data;
public Node.DataGUI dataGUI;
 }
		}
		/// <summary>
		/// ActJump entries, stored in write order and read back in the same order.
		/// </summary>
		[Serializable]
		public class DataList_ActJump
		{
			public const string name = "ActJump";
			public List<Data> dataList = new List<Data>();
			public void AddData(int index, ActJump inData)
			{
				var	newData = new Data();
				newData.index = index;
                newData.data = inData.data;
newData.dataGUI = inData.dataGUI;

				dataList.Add( newData );
			}
			public IEnumerable<ActJump> GenerateAll()
			{
				foreach (var item in dataList)
				{
					var newParam = new ActJump();
                    newParam.data = item.data;
                    // Carries the stored index back so the node can be found by key in the rebuilt
                    // dictionary.
                    newParam.indexSeriealized = item.index;
newParam.dataGUI = item.dataGUI;
                    newParam.OnAfterDataLoad();	
                    
                    yield return newParam;
				}
				
			}

            [Serializable]
			public class Data{ 
                public int index;
                public ActJump.Data data;
public Node.DataGUI dataGUI;
 }
		}
		/// <summary>
		/// Holds ActKinematic entries. An entry stores no reference to the node it came from.
		/// </summary>
		[Serializable]
		public class DataList_ActKinematic
		{
			public const string name = "ActKinematic";
			public List<Data> dataList = new List<Data>();
			public void AddData(int index, ActKinematic inData)
			{
				var	newData = new Data();
				newData.index = index;
                newData.data = inData.data;
newData.dataGUI = inData.dataGUI;

				dataList.Add( newData );
			}
			public IEnumerable<ActKinematic> GenerateAll()
			{
				foreach (var item in dataList)
				{
					// A fresh instance per entry; repeated calls to GenerateAll never return the
					// same ActKinematic.
					var newParam = new ActKinematic();
                    newParam.data = item.data;
                    newParam.indexSeriealized = item.index;
newParam.dataGUI = item.dataGUI;
                    newParam.OnAfterDataLoad();	
                    
                    yield return newParam;
				}
				
			}

            [Serializable]
			public class Data{ 
                public int index;
                public ActKinematic.Data data;
public Node.DataGUI dataGUI;
 }
		}
		/// <summary>
		/// ActManyInstantiate entries. This list receives a node only if no earlier test in
		/// _SetWriteData, such as ActInstantiate, also matches it.
		/// </summary>
		[Serializable]
		public class DataList_ActManyInstantiate
		{
			public const string name = "ActManyInstantiate";
			public List<Data> dataList = new List<Data>();
			public void AddData(int index, ActManyInstantiate inData)
			{
				var	newData = new Data();
				newData.index = index;
                newData.data = inData.data;
newData.dataGUI = inData.dataGUI;

				dataList.Add( newData );
			}
			public IEnumerable<ActManyInstantiate> GenerateAll()
			{
				foreach (var item in dataList)
				{
					var newParam = new ActManyInstantiate();
                    newParam.data = item.data;
                    newParam.indexSeriealized = item.index;
newParam.dataGUI = item.dataGUI;
                    // Runs on the rebuilt ActManyInstantiate after all three stored values are in
                    // place.
                    newParam.OnAfterDataLoad();	
                    
                    yield return newParam;
				}
				
			}

            [Serializable]
			public class Data{ 
                public int index;
                public ActManyInstantiate.Data data;
public Node.DataGUI dataGUI;
 }
		}
		/// <summary>
		/// Saved ActMove nodes. ActMove is tested before ActMoveInpassible and ActMoveObject, so
		/// those two lists receive a node only if its class does not derive from ActMove.
		/// </summary>
		[Serializable]
		public class DataList_ActMove
		{
			public const string name = "ActMove";
			public List<Data> dataList = new List<Data>();
			public void AddData(int index, ActMove inData)
			{
				var	newData = new Data();
				newData.index = index;
                newData.data = inData.data;
newData.dataGUI = inData.dataGUI;

				dataList.Add( newData );
			}
			public IEnumerable<ActMove> GenerateAll()
			{
				foreach (var item in dataList)
				{
					// New ActMove per entry, built from that entry alone.
					var newParam = new ActMove();
                    newParam.data = item.data;
                    newParam.indexSeriealized = item.index;
newParam.dataGUI = item.dataGUI;
                    newParam.OnAfterDataLoad();	
                    
                    yield return newParam;
				}
				
			}

            [Serializable]
			public class Data{ 
                public int index;
                public ActMove.Data data;
public Node.DataGUI dataGUI;
 }
		}
		/// <summary>
		/// ActMoveInpassible entries. Whether a node reaches this list depends on the ActMove test
		/// before it in _SetWriteData failing for that node.
		/// </summary>
		[Serializable]
		public class DataList_ActMoveInpassible
		{
			public const string name = "ActMoveInpassible";
			public List<Data> dataList = new List<Data>();
			public void AddData(int index, ActMoveInpassible inData)
			{
				var	newData = new Data();
				newData.index = index;
                newData.data = inData.data;
newData.dataGUI = inData.dataGUI;

				dataList.Add( newData );
			}
			public IEnumerable<ActMoveInpassible> GenerateAll()
			{
				foreach (var item in dataList)
				{
					// Restored with the stored data, dataGUI and index, then handed to
					// OnAfterDataLoad before being yielded.
					var newParam = new ActMoveInpassible();
                    newParam.data = item.data;
                    newParam.indexSeriealized = item.index;
newParam.dataGUI = item.dataGUI;
                    newParam.OnAfterDataLoad();	
                    
                    yield return newParam;
				}
				
			}

            [Serializable]
			public class Data{ 
                public int index;
                public ActMoveInpassible.Data data;
public Node.DataGUI dataGUI;
 }
		}
		/// <summary>
		/// ActMoveObject entries, reached in _SetWriteData only after the ActMove and
		/// ActMoveInpassible tests have failed.
		/// </summary>
		[Serializable]
		public class DataList_ActMoveObject
		{
			public const string name = "ActMoveObject";
			public List<Data> dataList = new List<Data>();
			public void AddData(int index, ActMoveObject inData)
			{
				var	newData = new Data();
				newData.index = index;
                newData.data = inData.data;
newData.dataGUI = inData.dataGUI;

				dataList.Add( newData );
			}
			public IEnumerable<ActMoveObject> GenerateAll()
			{
				foreach (var item in dataList)
				{
					var newParam = new ActMoveObject();
                    newParam.data = item.data;
                    newParam.indexSeriealized = item.index;
newParam.dataGUI = item.dataGUI;
                    // After this call the ActMoveObject is yielded to CreateDictionaryIndex2Node
                    // or whichever caller is enumerating.
                    newParam.OnAfterDataLoad();	
                    
                    yield return newParam;
				}
				
			}

            [Serializable]
			public class Data{ 
                public int index;
                public ActMoveObject.Data data;
public Node.DataGUI dataGUI;
 }
		}
		/// <summary>
		/// Holds ActPlaySound entries. Saving stores only data and dataGUI, so anything the node
		/// holds outside those two is not kept.
		/// </summary>
		[Serializable]
		public class DataList_ActPlaySound
		{
			public const string name = "ActPlaySound";
			public List<Data> dataList = new List<Data>();
			public void AddData(int index, ActPlaySound inData)
			{
				var	newData = new Data();
				newData.index = index;
                newData.data = inData.data;
newData.dataGUI = inData.dataGUI;

				dataList.Add( newData );
			}
			public IEnumerable<ActPlaySound> GenerateAll()
			{
				foreach (var item in dataList)
				{
					// Built anew for each entry, so nothing set up on the node passed to AddData
					// carries over unless it is inside data or dataGUI.
					var newParam = new ActPlaySound();
                    newParam.data = item.data;
                    newParam.indexSeriealized = item.index;
newParam.dataGUI = item.dataGUI;
                    newParam.OnAfterDataLoad();	
                    
                    yield return newParam;
				}
				
			}

            [Serializable]
			public class Data{ 
                public int index;
                public ActPlaySound.Data data;
public Node.DataGUI dataGUI;
 }
		}
		/// <summary>
		/// ActRenderer entries, each pairing the node's ActRenderer.Data with its Node.DataGUI
		/// under one index.
		/// </summary>
		[Serializable]
		public class DataList_ActRenderer
		{
			public const string name = "ActRenderer";
			public List<Data> dataList = new List<Data>();
			public void AddData(int index, ActRenderer inData)
			{
				var	newData = new Data();
				newData.index = index;
                newData.data = inData.data;
newData.dataGUI = inData.dataGUI;

				dataList.Add( newData );
			}
			public IEnumerable<ActRenderer> GenerateAll()
			{
				foreach (var item in dataList)
				{
					var newParam = new ActRenderer();
                    newParam.data = item.data;
                    // The key used by CreateDictionaryIndex2Node is this stored index, not the
                    // entry's position in the list.
                    newParam.indexSeriealized = item.index;
newParam.dataGUI = item.dataGUI;
                    newParam.OnAfterDataLoad();	
                    
                    yield return newParam;
				}
				
			}

            [Serializable]
			public class Data{ 
                public int index;
                public ActRenderer.Data data;
public Node.DataGUI dataGUI;
 }
		}
		/// <summary>
		/// Saved ActSetActive nodes. A list with zero entries is kept as an empty list, not null,
		/// because of the initializer.
		/// </summary>
		[Serializable]
		public class DataList_ActSetActive
		{
			public const string name = "ActSetActive";
			public List<Data> dataList = new List<Data>();
			public void AddData(int index, ActSetActive inData)
			{
				var	newData = new Data();
				newData.index = index;
                newData.data = inData.data;
newData.dataGUI = inData.dataGUI;

				dataList.Add( newData );
			}
			public IEnumerable<ActSetActive> GenerateAll()
			{
				foreach (var item in dataList)
				{
					// One ActSetActive per entry, constructed only as the enumeration advances.
					var newParam = new ActSetActive();
                    newParam.data = item.data;
                    newParam.indexSeriealized = item.index;
newParam.dataGUI = item.dataGUI;
                    newParam.OnAfterDataLoad();	
                    
                    yield return newParam;
				}
				
			}

            [Serializable]
			public class Data{ 
                public int index;
                public ActSetActive.Data data;
public Node.DataGUI dataGUI;
 }
		}
		/// <summary>
		/// ActSetParameter entries in write order; repeats are kept as separate entries.
		/// </summary>
		[Serializable]
		public class DataList_ActSetParameter
		{
			public const string name = "ActSetParameter";
			public List<Data> dataList = new List<Data>();
			public void AddData(int index, ActSetParameter inData)
			{
				var	newData = new Data();
				newData.index = index;
                newData.data = inData.data;
newData.dataGUI = inData.dataGUI;

				dataList.Add( newData );
			}
			public IEnumerable<ActSetParameter> GenerateAll()
			{
				foreach (var item in dataList)
				{
					var newParam = new ActSetParameter();
                    newParam.data = item.data;
                    newParam.indexSeriealized = item.index;
newParam.dataGUI = item.dataGUI;
                    // Called on the new node before it is yielded, once per entry per enumeration.
                    newParam.OnAfterDataLoad();	
                    
                    yield return newParam;
				}
				
			}

            [Serializable]
			public class Data{ 
                public int index;
                public ActSetParameter.Data data;
public Node.DataGUI dataGUI;
 }
		}
		/// <summary>
		/// Holds ActSetSaveFlag entries; the matching test in _SetWriteData sends every
		/// ActSetSaveFlag node here unless an earlier test matched it.
		/// </summary>
		[Serializable]
		public class DataList_ActSetSaveFlag
		{
			public const string name = "ActSetSaveFlag";
			public List<Data> dataList = new List<Data>();
			public void AddData(int index, ActSetSaveFlag inData)
			{
				var	newData = new Data();
				newData.index = index;
                newData.data = inData.data;
newData.dataGUI = inData.dataGUI;

				dataList.Add( newData );
			}
			public IEnumerable<ActSetSaveFlag> GenerateAll()
			{
				foreach (var item in dataList)
				{
					// Each entry becomes a separate ActSetSaveFlag whose data field is set from
					// the stored value.
					var newParam = new ActSetSaveFlag();
                    newParam.data = item.data;
                    newParam.indexSeriealized = item.index;
newParam.dataGUI = item.dataGUI;
                    newParam.OnAfterDataLoad();	
                    
                    yield return newParam;
				}
				
			}

            [Serializable]
			public class Data{ 
                public int index;
                public ActSetSaveFlag.Data data;
public Node.DataGUI dataGUI;
 }
		}
		/// <summary>
		/// ActSetVariousState entries, stored with the index the caller chose.
		/// </summary>
		[Serializable]
		public class DataList_ActSetVariousState
		{
			public const string name = "ActSetVariousState";
			public List<Data> dataList = new List<Data>();
			public void AddData(int index, ActSetVariousState inData)
			{
				var	newData = new Data();
				newData.index = index;
                newData.data = inData.data;
newData.dataGUI = inData.dataGUI;

				dataList.Add( newData );
			}
			public IEnumerable<ActSetVariousState> GenerateAll()
			{
				foreach (var item in dataList)
				{
					var newParam = new ActSetVariousState();
                    newParam.data = item.data;
                    // The index read back here must be unique across all lists, or
                    // CreateDictionaryIndex2Node throws when adding it.
                    newParam.indexSeriealized = item.index;
newParam.dataGUI = item.dataGUI;
                    newParam.OnAfterDataLoad();	
                    
                    yield return newParam;
				}
				
			}

            [Serializable]
			public class Data{ 
                public int index;
                public ActSetVariousState.Data data;
public Node.DataGUI dataGUI;
 }
		}
		/// <summary>
		/// Saved ActShakeCamera nodes, one entry per matching SetWriteData call.
		/// </summary>
		[Serializable]
		public class DataList_ActShakeCamera
		{
			public const string name = "ActShakeCamera";
			public List<Data> dataList = new List<Data>();
			public void AddData(int index, ActShakeCamera inData)
			{
				var	newData = new Data();
				newData.index = index;
                newData.data = inData.data;
newData.dataGUI = inData.dataGUI;

				dataList.Add( newData );
			}
			public IEnumerable<ActShakeCamera> GenerateAll()
			{
				foreach (var item in dataList)
				{
					// A new ActShakeCamera is created for every entry, so the rebuilt tree never
					// reuses a node from the write side.
					var newParam = new ActShakeCamera();
                    newParam.data = item.data;
                    newParam.indexSeriealized = item.index;
newParam.dataGUI = item.dataGUI;
                    newParam.OnAfterDataLoad();	
                    
                    yield return newParam;
				}
				
			}

            [Serializable]
			public class Data{ 
                public int index;
                public ActShakeCamera.Data data;
public Node.DataGUI dataGUI;
 }
		}
		/// <summary>
		/// ActSortingLayer entries. ActChangeSortingLayer is tested earlier in _SetWriteData, so
		/// this list receives only nodes that test did not match.
		/// </summary>
		[Serializable]
		public class DataList_ActSortingLayer
		{
			public const string name = "ActSortingLayer";
			public List<Data> dataList = new List<Data>();
			public void AddData(int index, ActSortingLayer inData)
			{
				var	newData = new Data();
				newData.index = index;
                newData.data = inData.data;
newData.dataGUI = inData.dataGUI;

				dataList.Add( newData );
			}
			public IEnumerable<ActSortingLayer> GenerateAll()
			{
				foreach (var item in dataList)
				{
					var newParam = new ActSortingLayer();
                    newParam.data = item.data;
                    newParam.indexSeriealized = item.index;
newParam.dataGUI = item.dataGUI;
                    // Runs after the three assignments, so the rebuilt ActSortingLayer's saved
                    // state is in place when the hook executes.
                    newParam.OnAfterDataLoad();	
                    
                    yield return newParam;
				}
				
			}

            [Serializable]
			public class Data{ 
                public int index;
                public ActSortingLayer.Data data;
public Node.DataGUI dataGUI;
 }
		}
		/// <summary>
		/// Holds ActSoundFadeout entries, appended in the order SetWriteData is called.
		/// </summary>
		[Serializable]
		public class DataList_ActSoundFadeout
		{
			public const string name = "ActSoundFadeout";
			public List<Data> dataList = new List<Data>();
			public void AddData(int index, ActSoundFadeout inData)
			{
				var	newData = new Data();
				newData.index = index;
                newData.data = inData.data;
newData.dataGUI = inData.dataGUI;

				dataList.Add( newData );
			}
			public IEnumerable<ActSoundFadeout> GenerateAll()
			{
				foreach (var item in dataList)
				{
					// Built fresh per entry; nothing in the list is changed by enumerating it.
					var newParam = new ActSoundFadeout();
                    newParam.data = item.data;
                    newParam.indexSeriealized = item.index;
newParam.dataGUI = item.dataGUI;
                    newParam.OnAfterDataLoad();	
                    
                    yield return newParam;
				}
				
			}

            [Serializable]
			public class Data{ 
                public int index;
                public ActSoundFadeout.Data data;
public Node.DataGUI dataGUI;
 }
		}
		/// <summary>
		/// ActTimer entries. Only data and dataGUI are saved, so state a node builds up while
		/// running is kept only if it lives in data.
		/// </summary>
		[Serializable]
		public class DataList_ActTimer
		{
			public const string name = "ActTimer";
			public List<Data> dataList = new List<Data>();
			public void AddData(int index, ActTimer inData)
			{
				var	newData = new Data();
				newData.index = index;
                newData.data = inData.data;
newData.dataGUI = inData.dataGUI;

				dataList.Add( newData );
			}
			public IEnumerable<ActTimer> GenerateAll()
			{
				foreach (var item in dataList)
				{
					var newParam = new ActTimer();
                    newParam.data = item.data;
                    newParam.indexSeriealized = item.index;
newParam.dataGUI = item.dataGUI;
                    // OnAfterDataLoad sees the restored data, so it can set up whatever the node
                    // derives from that data.
                    newParam.OnAfterDataLoad();	
                    
                    yield return newParam;
				}
				
			}

            [Serializable]
			public class Data{ 
                public int index;
                public ActTimer.Data data;
public Node.DataGUI dataGUI;
 }
		}
		/// <summary>
		/// Saved ActUpdateValue nodes, read back through GenerateAll as new instances.
		/// </summary>
		[Serializable]
		public class DataList_ActUpdateValue
		{
			public const string name = "ActUpdateValue";
			public List<Data> dataList = new List<Data>();
			public void AddData(int index, ActUpdateValue inData)
			{
				var	newData = new Data();
				newData.index = index;
                newData.data = inData.data;
newData.dataGUI = inData.dataGUI;

				dataList.Add( newData );
			}
			public IEnumerable<ActUpdateValue> GenerateAll()
			{
				foreach (var item in dataList)
				{
					var newParam = new ActUpdateValue();
                    newParam.data = item.data;
                    newParam.indexSeriealized = item.index;
newParam.dataGUI = item.dataGUI;
                    // The same post-load hook every list calls, run here on the rebuilt
                    // ActUpdateValue.
                    newParam.OnAfterDataLoad();	
                    
                    yield return newParam;
				}
				
			}

            [Serializable]
			public class Data{ 
                public int index;
                public ActUpdateValue.Data data;
public Node.DataGUI dataGUI;
 }
		}
		/// <summary>
		/// ActWaitAnimTag entries, the last Act list tested in _SetWriteData before the composite
		/// node classes.
		/// </summary>
		[Serializable]
		public class DataList_ActWaitAnimTag
		{
			public const string name = "ActWaitAnimTag";
			public List<Data> dataList = new List<Data>();
			public void AddData(int index, ActWaitAnimTag inData)
			{
				var	newData = new Data();
				newData.index = index;
                newData.data = inData.data;
newData.dataGUI = inData.dataGUI;

				dataList.Add( newData );
			}
			public IEnumerable<ActWaitAnimTag> GenerateAll()
			{
				foreach (var item in dataList)
				{
					// One new ActWaitAnimTag per stored entry, created lazily as the loop
					// advances.
					var newParam = new ActWaitAnimTag();
                    newParam.data = item.data;
                    newParam.indexSeriealized = item.index;
newParam.dataGUI = item.dataGUI;
                    newParam.OnAfterDataLoad();	
                    
                    yield return newParam;
				}
				
			}

            [Serializable]
			public class Data{ 
                public int index;
                public ActWaitAnimTag.Data data;
public Node.DataGUI dataGUI;
 }
		}
		/// <summary>
		/// Holds CheckAndExection entries. Only data and dataGUI are stored; links to other nodes
		/// are kept only as far as data holds them, with the index as the one key this class
		/// provides.
		/// </summary>
		[Serializable]
		public class DataList_CheckAndExection
		{
			public const string name = "CheckAndExection";
			public List<Data> dataList = new List<Data>();
			public void AddData(int index, CheckAndExection inData)
			{
				var	newData = new Data();
				newData.index = index;
                newData.data = inData.data;
newData.dataGUI = inData.dataGUI;

				dataList.Add( newData );
			}
			public IEnumerable<CheckAndExection> GenerateAll()
			{
				foreach (var item in dataList)
				{
					// Rebuilt CheckAndExection nodes start as new objects, so anything tying them
					// to other rebuilt nodes must come from data or be done by the caller using
					// the returned dictionary.
					var newParam = new CheckAndExection();
                    newParam.data = item.data;
                    newParam.indexSeriealized = item.index;
newParam.dataGUI = item.dataGUI;
                    newParam.OnAfterDataLoad();	
                    
                    yield return newParam;
				}
				
			}

            [Serializable]
			public class Data{ 
                public int index;
                public CheckAndExection.Data data;
public Node.DataGUI dataGUI;
 }
		}
		/// <summary>
		/// Conditional_AdditiveStatus entries. Conditional_AdditiveStatus is tested in
		/// _SetWriteData before Conditional_Status, so the Conditional_Status list receives only
		/// nodes this test did not match.
		/// </summary>
		[Serializable]
		public class DataList_Conditional_AdditiveStatus
		{
			public const string name = "Conditional_AdditiveStatus";
			public List<Data> dataList = new List<Data>();
			public void AddData(int index, Conditional_AdditiveStatus inData)
			{
				var	newData = new Data();
				newData.index = index;
                newData.data = inData.data;
newData.dataGUI = inData.dataGUI;

				dataList.Add( newData );
			}
			public IEnumerable<Conditional_AdditiveStatus> GenerateAll()
			{
				foreach (var item in dataList)
				{
					var newParam = new Conditional_AdditiveStatus();
                    newParam.data = item.data;
                    newParam.indexSeriealized = item.index;
newParam.dataGUI = item.dataGUI;
                    // Runs once per rebuilt Conditional_AdditiveStatus, after its data, index and
                    // dataGUI are assigned.
                    newParam.OnAfterDataLoad();	
                    
                    yield return newParam;
				}
				
			}

            [Serializable]
			public class Data{ 
                public int index;
                public Conditional_AdditiveStatus.Data data;
public Node.DataGUI dataGUI;
 }
		}
		/// <summary>
		/// Saved Conditional_AnimationName nodes, stored in write order under their given indices.
		/// </summary>
		[Serializable]
		public class DataList_Conditional_AnimationName
		{
			public const string name = "Conditional_AnimationName";
			public List<Data> dataList = new List<Data>();
			public void AddData(int index, Conditional_AnimationName inData)
			{
				var	newData = new Data();
				newData.index = index;
                newData.data = inData.data;
newData.dataGUI = inData.dataGUI;

				dataList.Add( newData );
			}
			public IEnumerable<Conditional_AnimationName> GenerateAll()
			{
				foreach (var item in dataList)
				{
					// A new Conditional_AnimationName is built for each entry when the enumeration
					// reaches it.
					var newParam = new Conditional_AnimationName();
                    newParam.data = item.data;
                    newParam.indexSeriealized = item.index;
newParam.dataGUI = item.dataGUI;
                    newParam.OnAfterDataLoad();	
                    
                    yield return newParam;
				}
				
			}

            [Serializable]
			public class Data{ 
                public int index;
                public Conditional_AnimationName.Data data;
public Node.DataGUI dataGUI;
 }
		}
		/// <summary>
		/// Conditional_Collision entries. This test comes before Conditional_ManyCollision in
		/// _SetWriteData, so a subclass of Conditional_Collision would be stored here, not in the
		/// ManyCollision list.
		/// </summary>
		[Serializable]
		public class DataList_Conditional_Collision
		{
			public const string name = "Conditional_Collision";
			public List<Data> dataList = new List<Data>();
			public void AddData(int index, Conditional_Collision inData)
			{
				var	newData = new Data();
				newData.index = index;
                newData.data = inData.data;
newData.dataGUI = inData.dataGUI;

				dataList.Add( newData );
			}
			public IEnumerable<Conditional_Collision> GenerateAll()
			{
				foreach (var item in dataList)
				{
					// Restored nodes are always exactly Conditional_Collision, matching the list
					// they came from.
					var newParam = new Conditional_Collision();
                    newParam.data = item.data;
                    newParam.indexSeriealized = item.index;
newParam.dataGUI = item.dataGUI;
                    newParam.OnAfterDataLoad();	
                    
                    yield return newParam;
				}
				
			}

            [Serializable]
			public class Data{ 
                public int index;
                public Conditional_Collision.Data data;
public Node.DataGUI dataGUI;
 }
		}
		/// <summary>
		/// Holds Conditional_Distance entries. Its test precedes Conditional_ObjectDistance, so a
		/// subclass of it would land here instead of in that list.
		/// </summary>
		[Serializable]
		public class DataList_Conditional_Distance
		{
			public const string name = "Conditional_Distance";
			public List<Data> dataList = new List<Data>();
			public void AddData(int index, Conditional_Distance inData)
			{
				var	newData = new Data();
				newData.index = index;
                newData.data = inData.data;
newData.dataGUI = inData.dataGUI;

				dataList.Add( newData );
			}
			public IEnumerable<Conditional_Distance> GenerateAll()
			{
				foreach (var item in dataList)
				{
					var newParam = new Conditional_Distance();
                    newParam.data = item.data;
                    // The entry's index goes back onto the node as indexSeriealized, its key in
                    // the rebuilt dictionary.
                    newParam.indexSeriealized = item.index;
newParam.dataGUI = item.dataGUI;
                    newParam.OnAfterDataLoad();	
                    
                    yield return newParam;
				}
				
			}

            [Serializable]
			public class Data{ 
                public int index;
                public Conditional_Distance.Data data;
public Node.DataGUI dataGUI;
 }
		}
		/// <summary>
		/// Conditional_Getter entries, one per matching call to SetWriteData.
		/// </summary>
		[Serializable]
		public class DataList_Conditional_Getter
		{
			public const string name = "Conditional_Getter";
			public List<Data> dataList = new List<Data>();
			public void AddData(int index, Conditional_Getter inData)
			{
				var	newData = new Data();
				newData.index = index;
                newData.data = inData.data;
newData.dataGUI = inData.dataGUI;

				dataList.Add( newData );
			}
			public IEnumerable<Conditional_Getter> GenerateAll()
			{
				foreach (var item in dataList)
				{
					// A new Conditional_Getter per entry; no entry is turned into a node until
					// GenerateAll is enumerated.
					var newParam = new Conditional_Getter();
                    newParam.data = item.data;
                    newParam.indexSeriealized = item.index;
newParam.dataGUI = item.dataGUI;
                    newParam.OnAfterDataLoad();	
                    
                    yield return newParam;
				}
				
			}

            [Serializable]
			public class Data{ 
                public int index;
                public Conditional_Getter.Data data;
public Node.DataGUI dataGUI;
 }
		}
		/// <summary>
		/// Saved Conditional_GroundChekcer nodes, named to match the node class exactly; the list,
		/// field and const all use that spelling.
		/// </summary>
		[Serializable]
		public class DataList_Conditional_GroundChekcer
		{
			public const string name = "Conditional_GroundChekcer";
			public List<Data> dataList = new List<Data>();
			public void AddData(int index, Conditional_GroundChekcer inData)
			{
				var	newData = new Data();
				newData.index = index;
                newData.data = inData.data;
newData.dataGUI = inData.dataGUI;

				dataList.Add( newData );
			}
			public IEnumerable<Conditional_GroundChekcer> GenerateAll()
			{
				foreach (var item in dataList)
				{
					// Constructed fresh, so the rebuilt Conditional_GroundChekcer shares nothing
					// with the node originally saved beyond data and dataGUI.
					var newParam = new Conditional_GroundChekcer();
                    newParam.data = item.data;
                    newParam.indexSeriealized = item.index;
newParam.dataGUI = item.dataGUI;
                    newParam.OnAfterDataLoad();	
                    
                    yield return newParam;
				}
				
			}

            [Serializable]
			public class Data{ 
                public int index;
                public Conditional_GroundChekcer.Data data;
public Node.DataGUI dataGUI;
 }
		}
		/// <summary>
		/// Conditional_HP entries, each holding the index, the node's Conditional_HP.Data and its
		/// Node.DataGUI.
		/// </summary>
		[Serializable]
		public class DataList_Conditional_HP
		{
			public const string name = "Conditional_HP";
			public List<Data> dataList = new List<Data>();
			public void AddData(int index, Conditional_HP inData)
			{
				var	newData = new Data();
				newData.index = index;
                newData.data = inData.data;
newData.dataGUI = inData.dataGUI;

				dataList.Add( newData );
			}
			public IEnumerable<Conditional_HP> GenerateAll()
			{
				foreach (var item in dataList)
				{
					var newParam = new Conditional_HP();
                    newParam.data = item.data;
                    newParam.indexSeriealized = item.index;
newParam.dataGUI = item.dataGUI;
                    // Called after the stored values are assigned; the node is yielded right after
                    // this call.
                    newParam.OnAfterDataLoad();	
                    
                    yield return newParam;
				}
				
			}

            [Serializable]
			public class Data{ 
                public int index;
                public Conditional_HP.Data data;
public Node.DataGUI dataGUI;
 }
		}
		/// <summary>
		/// Holds Conditional_Input entries in write order, repeats included.
		/// </summary>
		[Serializable]
		public class DataList_Conditional_Input
		{
			public const string name = "Conditional_Input";
			public List<Data> dataList = new List<Data>();
			public void AddData(int index, Conditional_Input inData)
			{
				var	newData = new Data();
				newData.index = index;
                newData.data = inData.data;
newData.dataGUI = inData.dataGUI;

				dataList.Add( newData );
			}
			public IEnumerable<Conditional_Input> GenerateAll()
			{
				foreach (var item in dataList)
				{
					// One Conditional_Input per entry, built on demand by the iterator.
					var newParam = new Conditional_Input();
                    newParam.data = item.data;
                    newParam.indexSeriealized = item.index;
newParam.dataGUI = item.dataGUI;
                    newParam.OnAfterDataLoad();	
                    
                    yield return newParam;
				}
				
			}

            [Serializable]
			public class Data{ 
                public int index;
                public Conditional_Input.Data data;
public Node.DataGUI dataGUI;
 }
		}
		/// <summary>
		/// Conditional_Label entries. Conditional_Label is tested in _SetWriteData before
		/// Conditional_NumericLabelCheck, so the NumericLabelCheck list receives only nodes this
		/// test did not match.
		/// </summary>
		[Serializable]
		public class DataList_Conditional_Label
		{
			public const string name = "Conditional_Label";
			public List<Data> dataList = new List<Data>();
			public void AddData(int index, Conditional_Label inData)
			{
				var	newData = new Data();
				newData.index = index;
                newData.data = inData.data;
newData.dataGUI = inData.dataGUI;

				dataList.Add( newData );
			}
			public IEnumerable<Conditional_Label> GenerateAll()
			{
				foreach (var item in dataList)
				{
					var newParam = new Conditional_Label();
                    newParam.data = item.data;
                    // Stored index copied back onto the node so the rebuilt dictionary can key it.
                    newParam.indexSeriealized = item.index;
newParam.dataGUI = item.dataGUI;
                    newParam.OnAfterDataLoad();	
                    
                    yield return newParam;
				}
				
			}

            [Serializable]
			public class Data{ 
                public int index;
                public Conditional_Label.Data data;
public Node.DataGUI dataGUI;
 }
		}
		/// <summary>
		/// Conditional_ManyCollision entries. A node reaches this list only if the earlier
		/// Conditional_Collision test did not match it.
		/// </summary>
		[Serializable]
		public class DataList_Conditional_ManyCollision
		{
			public const string name = "Conditional_ManyCollision";
			public List<Data> dataList = new List<Data>();
			public void AddData(int index, Conditional_ManyCollision inData)
			{
				var	newData = new Data();
				newData.index = index;
                newData.data = inData.data;
newData.dataGUI = inData.dataGUI;

				dataList.Add( newData );
			}
			public IEnumerable<Conditional_ManyCollision> GenerateAll()
			{
				foreach (var item in dataList)
				{
					// A new Conditional_ManyCollision per entry, regardless of which subclass, if
					// any, was saved.
					var newParam = new Conditional_ManyCollision();
                    newParam.data = item.data;
                    newParam.indexSeriealized = item.index;
newParam.dataGUI = item.dataGUI;
                    newParam.OnAfterDataLoad();	
                    
                    yield return newParam;
				}
				
			}

            [Serializable]
			public class Data{ 
                public int index;
                public Conditional_ManyCollision.Data data;
public Node.DataGUI dataGUI;
 }
		}
		/// <summary>
		/// Saved Conditional_NumericLabelCheck nodes. A node reaches this list only if the earlier
		/// Conditional_Label test did not match it.
		/// </summary>
		[Serializable]
		public class DataList_Conditional_NumericLabelCheck
		{
			public const string name = "Conditional_NumericLabelCheck";
			public List<Data> dataList = new List<Data>();
			public void AddData(int index, Conditional_NumericLabelCheck inData)
			{
				var	newData = new Data();
				newData.index = index;
                newData.data = inData.data;
newData.dataGUI = inData.dataGUI;

				dataList.Add( newData );
			}
			public IEnumerable<Conditional_NumericLabelCheck> GenerateAll()
			{
				foreach (var item in dataList)
				{
					var newParam = new Conditional_NumericLabelCheck();
                    newParam.data = item.data;
                    newParam.indexSeriealized = item.index;
newParam.dataGUI = item.dataGUI;
                    // Same post-load step as every list, applied to the rebuilt
                    // Conditional_NumericLabelCheck.
                    newParam.OnAfterDataLoad();	
                    
                    yield return newParam;
				}
				
			}

            [Serializable]
			public class Data{ 
                public int index;
                public Conditional_NumericLabelCheck.Data data;
public Node.DataGUI dataGUI;
 }
		}
		/// <summary>
		/// Conditional_ObjectDistance entries, reached in _SetWriteData only after the
		/// Conditional_Distance test has failed.
		/// </summary>
		[Serializable]
		public class DataList_Conditional_ObjectDistance
		{
			public const string name = "Conditional_ObjectDistance";
			public List<Data> dataList = new List<Data>();
			public void AddData(int index, Conditional_ObjectDistance inData)
			{
				var	newData = new Data();
				newData.index = index;
                newData.data = inData.data;
newData.dataGUI = inData.dataGUI;

				dataList.Add( newData );
			}
			public IEnumerable<Conditional_ObjectDistance> GenerateAll()
			{
				foreach (var item in dataList)
				{
					// Each entry yields a separate Conditional_ObjectDistance built from that
					// entry's stored values.
					var newParam = new Conditional_ObjectDistance();
                    newParam.data = item.data;
                    newParam.indexSeriealized = item.index;
newParam.dataGUI = item.dataGUI;
                    newParam.OnAfterDataLoad();	
                    
                    yield return newParam;
				}
				
			}

            [Serializable]
			public class Data{ 
                public int index;
                public Conditional_ObjectDistance.Data data;
public Node.DataGUI dataGUI;
 }
		}
		/// <summary>
		/// Holds Conditional_Random entries. Saving stores only data and dataGUI, so any state kept
		/// outside data is not carried across.
		/// </summary>
		[Serializable]
		public class DataList_Conditional_Random
		{
			public const string name = "Conditional_Random";
			public List<Data> dataList = new List<Data>();
			public void AddData(int index, Conditional_Random inData)
			{
				var	newData = new Data();
				newData.index = index;
                newData.data = inData.data;
newData.dataGUI = inData.dataGUI;

				dataList.Add( newData );
			}
			public IEnumerable<Conditional_Random> GenerateAll()
			{
				foreach (var item in dataList)
				{
					// Fresh instance per entry; the node's own handling of its data starts from
					// OnAfterDataLoad onward.
					var newParam = new Conditional_Random();
                    newParam.data = item.data;
                    newParam.indexSeriealized = item.index;
newParam.dataGUI = item.dataGUI;
                    newParam.OnAfterDataLoad();	
                    
                    yield return newParam;
				}
				
			}

            [Serializable]
			public class Data{ 
                public int index;
                public Conditional_Random.Data data;
public Node.DataGUI dataGUI;
 }
		}
		/// <summary>
		/// Conditional_SaveFlag entries, one per matching SetWriteData call, in call order.
		/// </summary>
		[Serializable]
		public class DataList_Conditional_SaveFlag
		{
			public const string name = "Conditional_SaveFlag";
			public List<Data> dataList = new List<Data>();
			public void AddData(int index, Conditional_SaveFlag inData)
			{
				var	newData = new Data();
				newData.index = index;
                newData.data = inData.data;
newData.dataGUI = inData.dataGUI;

				dataList.Add( newData );
			}
			public IEnumerable<Conditional_SaveFlag> GenerateAll()
			{
				foreach (var item in dataList)
				{
					// A new Conditional_SaveFlag is created each time the iterator reaches an
					// entry.
					var newParam = new Conditional_SaveFlag();
                    newParam.data = item.data;
                    newParam.indexSeriealized = item.index;
newParam.dataGUI = item.dataGUI;
                    newParam.OnAfterDataLoad();	
                    
                    yield return newParam;
				}
				
			}

            [Serializable]
			public class Data{ 
                public int index;
                public Conditional_SaveFlag.Data data;
public Node.DataGUI dataGUI;
 }
		}
		/// <summary>
		/// Saved Conditional_SimpleReturn nodes; each entry's index must stay unique across every
		/// list.
		/// </summary>
		[Serializable]
		public class DataList_Conditional_SimpleReturn
		{
			public const string name = "Conditional_SimpleReturn";
			public List<Data> dataList = new List<Data>();
			public void AddData(int index, Conditional_SimpleReturn inData)
			{
				var	newData = new Data();
				newData.index = index;
                newData.data = inData.data;
newData.dataGUI = inData.dataGUI;

				dataList.Add( newData );
			}
			public IEnumerable<Conditional_SimpleReturn> GenerateAll()
			{
				foreach (var item in dataList)
				{
					// Built from the entry's stored values alone; the entry is not changed by
					// being read.
					var newParam = new Conditional_SimpleReturn();
                    newParam.data = item.data;
                    newParam.indexSeriealized = item.index;
newParam.dataGUI = item.dataGUI;
                    newParam.OnAfterDataLoad();	
                    
                    yield return newParam;
				}
				
			}

            [Serializable]
			public class Data{ 
                public int index;
                public Conditional_SimpleReturn.Data data;
public Node.DataGUI dataGUI;
 }
		}
		/// <summary>
		/// Conditional_Status entries. A node reaches this list only if the earlier
		/// Conditional_AdditiveStatus test did not match it.
		/// </summary>
		[Serializable]
		public class DataList_Conditional_Status
		{
			public const string name = "Conditional_Status";
			public List<Data> dataList = new List<Data>();
			public void AddData(int index, Conditional_Status inData)
			{
				var	newData = new Data();
				newData.index = index;
                newData.data = inData.data;
newData.dataGUI = inData.dataGUI;

				dataList.Add( newData );
			}
			public IEnumerable<Conditional_Status> GenerateAll()
			{
				foreach (var item in dataList)
				{
					var newParam = new Conditional_Status();
                    newParam.data = item.data;
                    newParam.indexSeriealized = item.index;
newParam.dataGUI = item.dataGUI;
                    // Runs after data, indexSeriealized and dataGUI are set on the rebuilt
                    // Conditional_Status.
                    newParam.OnAfterDataLoad();	
                    
                    yield return newParam;
				}
				
			}

            [Serializable]
			public class Data{ 
                public int index;
                public Conditional_Status.Data data;
public Node.DataGUI dataGUI;
 }
		}
		/// <summary>
		/// Conditional_Value entries, the last conditional type tested in _SetWriteData before the
		/// decorators.
		/// </summary>
		[Serializable]
		public class DataList_Conditional_Value
		{
			public const string name = "Conditional_Value";
			public List<Data> dataList = new List<Data>();
			public void AddData(int index, Conditional_Value inData)
			{
				var	newData = new Data();
				newData.index = index;
                newData.data = inData.data;
newData.dataGUI = inData.dataGUI;

				dataList.Add( newData );
			}
			public IEnumerable<Conditional_Value> GenerateAll()
			{
				foreach (var item in dataList)
				{
					// One new Conditional_Value per entry, constructed lazily.
					var newParam = new Conditional_Value();
                    newParam.data = item.data;
                    newParam.indexSeriealized = item.index;
newParam.dataGUI = item.dataGUI;
                    newParam.OnAfterDataLoad();	
                    
                    yield return newParam;
				}
				
			}

            [Serializable]
			public class Data{ 
                public int index;
                public Conditional_Value.Data data;
public Node.DataGUI dataGUI;
 }
		}
		/// <summary>
		/// Holds Decorator_ChangeReturnValue entries. Decorator_ChangeReturnValue is tested before
		/// Decorator_ReturnValue, so the ReturnValue list receives only nodes this test did not
		/// match.
		/// </summary>
		[Serializable]
		public class DataList_Decorator_ChangeReturnValue
		{
			public const string name = "Decorator_ChangeReturnValue";
			public List<Data> dataList = new List<Data>();
			public void AddData(int index, Decorator_ChangeReturnValue inData)
			{
				var	newData = new Data();
				newData.index = index;
                newData.data = inData.data;
newData.dataGUI = inData.dataGUI;

				dataList.Add( newData );
			}
			public IEnumerable<Decorator_ChangeReturnValue> GenerateAll()
			{
				foreach (var item in dataList)
				{
					var newParam = new Decorator_ChangeReturnValue();
                    newParam.data = item.data;
                    // The stored index is restored here and becomes the node's dictionary key.
                    newParam.indexSeriealized = item.index;
newParam.dataGUI = item.dataGUI;
                    newParam.OnAfterDataLoad();	
                    
                    yield return newParam;
				}
				
			}

            [Serializable]
			public class Data{ 
                public int index;
                public Decorator_ChangeReturnValue.Data data;
public Node.DataGUI dataGUI;
 }
		}
		/// <summary>
		/// Decorator_Limit entries, appended in write order under the caller's indices.
		/// </summary>
		[Serializable]
		public class DataList_Decorator_Limit
		{
			public const string name = "Decorator_Limit";
			public List<Data> dataList = new List<Data>();
			public void AddData(int index, Decorator_Limit inData)
			{
				var	newData = new Data();
				newData.index = index;
                newData.data = inData.data;
newData.dataGUI = inData.dataGUI;

				dataList.Add( newData );
			}
			public IEnumerable<Decorator_Limit> GenerateAll()
			{
				foreach (var item in dataList)
				{
					// Each entry becomes a new Decorator_Limit; saving stores nothing beyond data
					// and dataGUI, such as a count built up at run time outside data.
					var newParam = new Decorator_Limit();
                    newParam.data = item.data;
                    newParam.indexSeriealized = item.index;
newParam.dataGUI = item.dataGUI;
                    newParam.OnAfterDataLoad();	
                    
                    yield return newParam;
				}
				
			}

            [Serializable]
			public class Data{ 
                public int index;
                public Decorator_Limit.Data data;
public Node.DataGUI dataGUI;
 }
		}
		/// <summary>
		/// Saved Decorator_Repeater nodes, one entry per matching SetWriteData call.
		/// </summary>
		[Serializable]
		public class DataList_Decorator_Repeater
		{
			public const string name = "Decorator_Repeater";
			public List<Data> dataList = new List<Data>();
			public void AddData(int index, Decorator_Repeater inData)
			{
				var	newData = new Data();
				newData.index = index;
                newData.data = inData.data;
newData.dataGUI = inData.dataGUI;

				dataList.Add( newData );
			}
			public IEnumerable<Decorator_Repeater> GenerateAll()
			{
				foreach (var item in dataList)
				{
					// A fresh Decorator_Repeater per entry, built only when the enumeration asks
					// for it.
					var newParam = new Decorator_Repeater();
                    newParam.data = item.data;
                    newParam.indexSeriealized = item.index;
newParam.dataGUI = item.dataGUI;
                    newParam.OnAfterDataLoad();	
                    
                    yield return newParam;
				}
				
			}

            [Serializable]
			public class Data{ 
                public int index;
                public Decorator_Repeater.Data data;
public Node.DataGUI dataGUI;
 }
		}
		/// <summary>
		/// Decorator_ReturnGate entries. Its test also comes before Decorator_ReturnValue, so the
		/// ReturnValue list receives only nodes this test did not match either.
		/// </summary>
		[Serializable]
		public class DataList_Decorator_ReturnGate
		{
			public const string name = "Decorator_ReturnGate";
			public List<Data> dataList = new List<Data>();
			public void AddData(int index, Decorator_ReturnGate inData)
			{
				var	newData = new Data();
				newData.index = index;
                newData.data = inData.data;
newData.dataGUI = inData.dataGUI;

				dataList.Add( newData );
			}
			public IEnumerable<Decorator_ReturnGate> GenerateAll()
			{
				foreach (var item in dataList)
				{
					var newParam = new Decorator_ReturnGate();
                    newParam.data = item.data;
                    newParam.indexSeriealized = item.index;
newParam.dataGUI = item.dataGUI;
                    // The post-load hook for the rebuilt Decorator_ReturnGate, called before it is
                    // yielded.
                    newParam.OnAfterDataLoad();	
                    
                    yield return newParam;
				}
				
			}

            [Serializable]
			public class Data{ 
                public int index;
                public Decorator_ReturnGate.Data data;
public Node.DataGUI dataGUI;
 }
		}
		/// <summary>
		/// Decorator_ReturnValue entries, reached in _SetWriteData only after the ChangeReturnValue
		/// and ReturnGate tests have failed.
		/// </summary>
		[Serializable]
		public class DataList_Decorator_ReturnValue
		{
			public const string name = "Decorator_ReturnValue";
			public List<Data> dataList = new List<Data>();
			public void AddData(int index, Decorator_ReturnValue inData)
			{
				var	newData = new Data();
				newData.index = index;
                newData.data = inData.data;
newData.dataGUI = inData.dataGUI;

				dataList.Add( newData );
			}
			public IEnumerable<Decorator_ReturnValue> GenerateAll()
			{
				foreach (var item in dataList)
				{
					// New Decorator_ReturnValue per entry, restored from that entry's stored
					// values.
					var newParam = new Decorator_ReturnValue();
                    newParam.data = item.data;
                    newParam.indexSeriealized = item.index;
newParam.dataGUI = item.dataGUI;
                    newParam.OnAfterDataLoad();	
                    
                    yield return newParam;
				}
				
			}

            [Serializable]
			public class Data{ 
                public int index;
                public Decorator_ReturnValue.Data data;
public Node.DataGUI dataGUI;
 }
		}
		/// <summary>
		/// Holds MultiExection entries. Its field is declared after the decorators, but its test
		/// comes early among the composite types in _SetWriteData.
		/// </summary>
		[Serializable]
		public class DataList_MultiExection
		{
			public const string name = "MultiExection";
			public List<Data> dataList = new List<Data>();
			public void AddData(int index, MultiExection inData)
			{
				var	newData = new Data();
				newData.index = index;
                newData.data = inData.data;
newData.dataGUI = inData.dataGUI;

				dataList.Add( newData );
			}
			public IEnumerable<MultiExection> GenerateAll()
			{
				foreach (var item in dataList)
				{
					// One MultiExection per entry; any link to its children comes only from the
					// restored data.
					var newParam = new MultiExection();
                    newParam.data = item.data;
                    newParam.indexSeriealized = item.index;
newParam.dataGUI = item.dataGUI;
                    newParam.OnAfterDataLoad();	
                    
                    yield return newParam;
				}
				
			}

            [Serializable]
			public class Data{ 
                public int index;
                public MultiExection.Data data;
public Node.DataGUI dataGUI;
 }
		}
		/// <summary>
		/// RandomSelector entries. RandomSelector is tested before Selector in _SetWriteData, so
		/// the Selector list receives only nodes this test did not match.
		/// </summary>
		[Serializable]
		public class DataList_RandomSelector
		{
			public const string name = "RandomSelector";
			public List<Data> dataList = new List<Data>();
			public void AddData(int index, RandomSelector inData)
			{
				var	newData = new Data();
				newData.index = index;
                newData.data = inData.data;
newData.dataGUI = inData.dataGUI;

				dataList.Add( newData );
			}
			public IEnumerable<RandomSelector> GenerateAll()
			{
				foreach (var item in dataList)
				{
					var newParam = new RandomSelector();
                    newParam.data = item.data;
                    newParam.indexSeriealized = item.index;
newParam.dataGUI = item.dataGUI;
                    // Runs once per rebuilt RandomSelector, after the stored values are assigned.
                    newParam.OnAfterDataLoad();	
                    
                    yield return newParam;
				}
				
			}

            [Serializable]
			public class Data{ 
                public int index;
                public RandomSelector.Data data;
public Node.DataGUI dataGUI;
 }
		}
		/// <summary>
		/// Saved Root entries. Like every other list it may hold any number of entries, each
		/// becoming its own Root when read back.
		/// </summary>
		[Serializable]
		public class DataList_Root
		{
			public const string name = "Root";
			public List<Data> dataList = new List<Data>();
			public void AddData(int index, Root inData)
			{
				var	newData = new Data();
				newData.index = index;
                newData.data = inData.data;
newData.dataGUI = inData.dataGUI;

				dataList.Add( newData );
			}
			public IEnumerable<Root> GenerateAll()
			{
				foreach (var item in dataList)
				{
					// A new Root per entry; CreateDictionaryIndex2Node adds it under its stored
					// index with no special handling.
					var newParam = new Root();
                    newParam.data = item.data;
                    newParam.indexSeriealized = item.index;
newParam.dataGUI = item.dataGUI;
                    newParam.OnAfterDataLoad();	
                    
                    yield return newParam;
				}
				
			}

            [Serializable]
			public class Data{ 
                public int index;
                public Root.Data data;
public Node.DataGUI dataGUI;
 }
		}
		/// <summary>
		/// Selector entries. Selector is tested after RandomSelector and before Selector_From1, so
		/// this list receives any node that the RandomSelector test did not match, including a
		/// subclass of Selector.
		/// </summary>
		[Serializable]
		public class DataList_Selector
		{
			public const string name = "Selector";
			public List<Data> dataList = new List<Data>();
			public void AddData(int index, Selector inData)
			{
				var	newData = new Data();
				newData.index = index;
                newData.data = inData.data;
newData.dataGUI = inData.dataGUI;

				dataList.Add( newData );
			}
			public IEnumerable<Selector> GenerateAll()
			{
				foreach (var item in dataList)
				{
					// Rebuilt nodes are always exactly Selector, even if the saved node was of a
					// derived class.
					var newParam = new Selector();
                    newParam.data = item.data;
                    newParam.indexSeriealized = item.index;
newParam.dataGUI = item.dataGUI;
                    newParam.OnAfterDataLoad();	
                    
                    yield return newParam;
				}
				
			}

            [Serializable]
			public class Data{ 
                public int index;
                public Selector.Data data;
public Node.DataGUI dataGUI;
 }
		}
		/// <summary>
		/// Selector_From1 entries. A node reaches this list only if no earlier test in
		/// _SetWriteData, including the Selector test, matched it.
		/// </summary>
		[Serializable]
		public class DataList_Selector_From1
		{
			public const string name = "Selector_From1";
			public List<Data> dataList = new List<Data>();
			public void AddData(int index, Selector_From1 inData)
			{
				var	newData = new Data();
				newData.index = index;
                newData.data = inData.data;
newData.dataGUI = inData.dataGUI;

				dataList.Add( newData );
			}
			public IEnumerable<Selector_From1> GenerateAll()
			{
				foreach (var item in dataList)
				{
					var newParam = new Selector_From1();
                    newParam.data = item.data;
                    newParam.indexSeriealized = item.index;
newParam.dataGUI = item.dataGUI;
                    // The same post-load hook, run on the rebuilt Selector_From1 once its saved
                    // state is in place.
                    newParam.OnAfterDataLoad();	
                    
                    yield return newParam;
				}
				
			}

            [Serializable]
			public class Data{ 
                public int index;
                public Selector_From1.Data data;
public Node.DataGUI dataGUI;
 }
		}
		/// <summary>
		/// Holds Sequence entries, the last composite type tested in _SetWriteData before the
		/// conditionals.
		/// </summary>
		[Serializable]
		public class DataList_Sequence
		{
			public const string name = "Sequence";
			public List<Data> dataList = new List<Data>();
			public void AddData(int index, Sequence inData)
			{
				var	newData = new Data();
				newData.index = index;
                newData.data = inData.data;
newData.dataGUI = inData.dataGUI;

				dataList.Add( newData );
			}
			public IEnumerable<Sequence> GenerateAll()
			{
				foreach (var item in dataList)
				{
					// One new Sequence per entry, built lazily by the iterator.
					var newParam = new Sequence();
                    newParam.data = item.data;
                    newParam.indexSeriealized = item.index;
newParam.dataGUI = item.dataGUI;
                    newParam.OnAfterDataLoad();	
                    
                    yield return newParam;
				}
				
			}

            [Serializable]
			public class Data{ 
                public int index;
                public Sequence.Data data;
public Node.DataGUI dataGUI;
 }
		}
		/// <summary>
		/// Special_AutoMove entries, appended in write order under the caller's indices.
		/// </summary>
		[Serializable]
		public class DataList_Special_AutoMove
		{
			public const string name = "Special_AutoMove";
			public List<Data> dataList = new List<Data>();
			public void AddData(int index, Special_AutoMove inData)
			{
				var	newData = new Data();
				newData.index = index;
                newData.data = inData.data;
newData.dataGUI = inData.dataGUI;

				dataList.Add( newData );
			}
			public IEnumerable<Special_AutoMove> GenerateAll()
			{
				foreach (var item in dataList)
				{
					// Each entry yields a distinct Special_AutoMove, restored only from data,
					// dataGUI and index.
					var newParam = new Special_AutoMove();
                    newParam.data = item.data;
                    newParam.indexSeriealized = item.index;
newParam.dataGUI = item.dataGUI;
                    newParam.OnAfterDataLoad();	
                    
                    yield return newParam;
				}
				
			}

            [Serializable]
			public class Data{ 
                public int index;
                public Special_AutoMove.Data data;
public Node.DataGUI dataGUI;
 }
		}
		/// <summary>
		/// Saved Special_ManyActive nodes, one per matching SetWriteData call.
		/// </summary>
		[Serializable]
		public class DataList_Special_ManyActive
		{
			public const string name = "Special_ManyActive";
			public List<Data> dataList = new List<Data>();
			public void AddData(int index, Special_ManyActive inData)
			{
				var	newData = new Data();
				newData.index = index;
                newData.data = inData.data;
newData.dataGUI = inData.dataGUI;

				dataList.Add( newData );
			}
			public IEnumerable<Special_ManyActive> GenerateAll()
			{
				foreach (var item in dataList)
				{
					var newParam = new Special_ManyActive();
                    newParam.data = item.data;
                    newParam.indexSeriealized = item.index;
newParam.dataGUI = item.dataGUI;
                    // Called after the stored values are assigned, before the rebuilt
                    // Special_ManyActive is yielded.
                    newParam.OnAfterDataLoad();	
                    
                    yield return newParam;
				}
				
			}

            [Serializable]
			public class Data{ 
                public int index;
                public Special_ManyActive.Data data;
public Node.DataGUI dataGUI;
 }
		}
		/// <summary>
		/// Special_ManyInstantiate entries. This class is tested separately from
		/// ActManyInstantiate, so nodes of the two types go to their own lists.
		/// </summary>
		[Serializable]
		public class DataList_Special_ManyInstantiate
		{
			public const string name = "Special_ManyInstantiate";
			public List<Data> dataList = new List<Data>();
			public void AddData(int index, Special_ManyInstantiate inData)
			{
				var	newData = new Data();
				newData.index = index;
                newData.data = inData.data;
newData.dataGUI = inData.dataGUI;

				dataList.Add( newData );
			}
			public IEnumerable<Special_ManyInstantiate> GenerateAll()
			{
				foreach (var item in dataList)
				{
					// New Special_ManyInstantiate per entry, built when the enumeration reaches
					// it.
					var newParam = new Special_ManyInstantiate();
                    newParam.data = item.data;
                    newParam.indexSeriealized = item.index;
newParam.dataGUI = item.dataGUI;
                    newParam.OnAfterDataLoad();	
                    
                    yield return newParam;
				}
				
			}

            [Serializable]
			public class Data{ 
                public int index;
                public Special_ManyInstantiate.Data data;
public Node.DataGUI dataGUI;
 }
		}
		/// <summary>
		/// Holds Utility_TreeContainer entries, the last type tested in _SetWriteData and the last
		/// list read in CreateDictionaryIndex2Node. Any node class added after it needs a test in
		/// _SetWriteData, a loop in CreateDictionaryIndex2Node and its own DataList field.
		/// </summary>
		[Serializable]
		public class DataList_Utility_TreeContainer
		{
			public const string name = "Utility_TreeContainer";
			public List<Data> dataList = new List<Data>();
			public void AddData(int index, Utility_TreeContainer inData)
			{
				var	newData = new Data();
				newData.index = index;
                newData.data = inData.data;
newData.dataGUI = inData.dataGUI;

				dataList.Add( newData );
			}
			public IEnumerable<Utility_TreeContainer> GenerateAll()
			{
				foreach (var item in dataList)
				{
					// A new Utility_TreeContainer per entry; like every node here, it gets only
					// its data, dataGUI and index back before OnAfterDataLoad.
					var newParam = new Utility_TreeContainer();
                    newParam.data = item.data;
                    newParam.indexSeriealized = item.index;
newParam.dataGUI = item.dataGUI;
                    newParam.OnAfterDataLoad();	
                    
                    yield return newParam;
				}
				
			}

            /// <summary>
            /// The last entry type in the class, with the same three fields as every other list's
            /// Data: index, the node's own Data and the shared Node.DataGUI.
            /// </summary>
            [Serializable]
			public class Data{ 
                public int index;
                public Utility_TreeContainer.Data data;
public Node.DataGUI dataGUI;
 }
		}

	}
}
