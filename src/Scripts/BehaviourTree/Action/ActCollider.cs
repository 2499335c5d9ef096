/*
 * Enables or disables a Collider2D found by label, writing data.enabled on every update and
 * returning Success at once. The collider is resolved once in OnStart, so later changes to what
 * the label points at are not picked up.
 */
using System;
using UnityEngine;

namespace NORROVIO.BehaviourTree
{
    /// <summary>
    /// Label で指定したスクリプトを 有効/無効化する
    /// </summary>
    public class ActCollider : Action
    {
        [Serializable]
		public struct Data
        {
            public string label;
            public bool enabled;
        };

        public Data data;

        Collider2D _collider2D;

		/// <summary>
		/// Startのオーバーライド実装用
		/// </summary>
		protected override void OnStart()
		{
            _collider2D = paramsControler.GetObject<Collider2D>(data.label);
		}

		protected override TypeStatus OnUpdate()
        {
            _collider2D.enabled = data.enabled;
            
            return TypeStatus.Success;
        }

		
    }

}
