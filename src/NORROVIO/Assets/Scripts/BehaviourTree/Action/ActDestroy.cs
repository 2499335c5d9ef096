/*
 * Destroys a GameObject in a single update and reports Success. With useLabel set, the target is
 * looked up by label once in OnStart and destroyed only if it was found. Without useLabel, the
 * object that owns this tree (objectMaster) is destroyed.
 */
using System;
using UnityEngine;

namespace NORROVIO.BehaviourTree
{
    public class ActDestroy : Action
    {
        [Serializable]
        public struct Data
        {
			// false : 自オブジェクトを削除
            public bool useLabel;
            public string label;
        };

        public Data data;

        GameObject _targetObject;

		public ActDestroy()
		{
			data = new Data();
		}
		#region 通常オーバーライド
		protected override void OnStart()
        {
			// When useLabel is false the lookup is skipped, _targetObject stays null, and OnUpdate
			// takes the objectMaster branch.
			if (data.useLabel)
			{
				_targetObject = paramsControler.GetObject<GameObject>(data.label);
			}
		}

		protected override void OnSetReady()
        {

        }
		#endregion

		protected override TypeStatus OnUpdate()
        {
            if( data.useLabel)
            {
                if( _targetObject != null)
                    UnityEngine.Object.Destroy(_targetObject);
                return TypeStatus.Success;
            }

            UnityEngine.Object.Destroy(objectMaster);
            return TypeStatus.Success;
        }
    }
}
