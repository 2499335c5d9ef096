/*
 * Enables or disables the MoveInpassible components on a labelled object and its children. OnStart
 * takes the GameObject of the MonoBehaviour found by label. Each update searches that hierarchy
 * again, so components added later are included, then writes data.enabled into each one found and
 * succeeds.
 */
using System;
using UnityEngine;

namespace NORROVIO.BehaviourTree
{
    /// <summary>
    /// Label で指定したスクリプトを 有効/無効化する
    /// </summary>
    public class ActMoveInpassible : Action
    {
        [Serializable]
		public struct Data
        {
            public string label;
            public bool enabled;
        };

        public Data data;

        GameObject _target;

		/// <summary>
		/// Startのオーバーライド実装用
		/// </summary>
		protected override void OnStart()
		{
            _target = paramsControler.GetObject<MonoBehaviour>(data.label).gameObject;
		}

		protected override TypeStatus OnUpdate()
        {
            // GetComponentsInChildren without includeInactive skips inactive GameObjects, so
            // MoveInpassible components on inactive objects are left untouched.
            MoveInpassible[] moveInpassibles = _target.GetComponentsInChildren<MoveInpassible>();

            foreach(MoveInpassible mi in moveInpassibles)
            {
                mi.enabled = data.enabled;
            }
            
            return TypeStatus.Success;
        }
    }

}
