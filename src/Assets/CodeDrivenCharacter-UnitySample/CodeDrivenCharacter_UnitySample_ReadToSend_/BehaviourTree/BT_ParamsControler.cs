/*
 * A node-level parameter table that can also see the stage's parameters. Start builds this node's
 * dictionary, then takes the dictionary from the Stage on the Root-tagged object. Lookups try this
 * node's labels first and then the stage's, so a node label hides a stage label of the same name.
 */
using System.Collections.Generic;
using UnityEngine;

namespace NORROVIO.BehaviourTree
{
    /// <summary>
    /// レベルやステージのデータを管理するクラス
    /// </summary>
    /// 
    public class BT_ParamsControler : ParamsControler_Base
    {
        public Stage stage { get; private set; }
        /// <summary>
        /// Starts empty so that stage lookups simply miss when there is no Root object or Stage.
        /// </summary>
        public Dictionary<string, BT_Object> dictBtParamStage { get; private set; } = new Dictionary<string, BT_Object>();
        public void Start(Node inNodeParent)
        {
            // nodeParent is set before CreateDict because ThisObject params are resolved through
            // it.
            nodeParent = inNodeParent;
            CreateDict();
            _SetStageParam();
        }

        private void _SetStageParam()
        {
            GameObject rootObject = GameObject.FindGameObjectWithTag("Root");
            if (rootObject == null) {
                return;
            }
            stage = rootObject.GetComponent<Stage>();
            if (stage == null) {
                return;
            }
            dictBtParamStage = stage.paramsControler.dictBtParam;
        }

        protected override bool _ContainsKey(string inLabel)
        {
            if (base._ContainsKey(inLabel)) {
                return true;
            }
            if (dictBtParamStage.ContainsKey(inLabel)) {
                return true;
            }
            return false;
        }
        protected override BT_Object _GetBtObject(string inLabel)
        {
            BT_Object btObject = base._GetBtObject(inLabel);
            if (btObject == null && dictBtParamStage.ContainsKey(inLabel)) {
                return dictBtParamStage[inLabel];
            }
            return btObject;
        }

        protected override bool _SetBtObject(string inLabel, BT_Object inObject)
        {
            // A label known to this node is written here. Otherwise the stage's dictionary is
            // written if it holds the label, and unknown labels are dropped.
            if (!base._SetBtObject(inLabel, inObject) && dictBtParamStage.ContainsKey(inLabel)) {
                dictBtParamStage[inLabel] = inObject;
            }
            return false;
        }
    }
}
