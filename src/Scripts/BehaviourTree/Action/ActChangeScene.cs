/*
 * Asks the SequenceManager, looked up once in OnStart, to change to the scene named in
 * data.sceneName, and succeeds in the same update. If no manager was found, every update returns
 * Failure without requesting anything.
 */
using System;
using UnityEngine;

namespace NORROVIO.BehaviourTree
{
    public class ActChangeScene : Action
    {
        [Serializable]
		public struct Data
        {
            public string sceneName;
        };

        public Data data;

        SequenceManager sequenceManager;

		/// <summary>
		/// Startのオーバーライド実装用
		/// </summary>
		protected override void OnStart()
		{
			sequenceManager = Finder.GetManager<SequenceManager>();
		}

		protected override TypeStatus OnUpdate()
        {
            if( sequenceManager == null)
            {
                return TypeStatus.Failure;
            }

            sequenceManager.ChangeScene(data.sceneName);

            return TypeStatus.Success;
        }

		
    }

}
