/*
 * Assigns data.sortingLayer as the sortingLayerID of a Renderer found by label, and succeeds in
 * one update.
 */
using System;
using UnityEngine;

namespace NORROVIO.BehaviourTree
{

    public class ActChangeSortingLayer : Action
    {
        [Serializable]
		public struct Data
        {
            public string label;
            /// <summary>
            /// Written to sortingLayerID, which Unity treats as a sorting layer's unique id rather
            /// than its position in the layer list.
            /// </summary>
            public int sortingLayer;
        };

        public Data data;

        Renderer _renderer;

		/// <summary>
		/// Startのオーバーライド実装用
		/// </summary>
		protected override void OnStart()
		{
            _renderer = paramsControler.GetObject<Renderer>(data.label);
		}

		protected override TypeStatus OnUpdate()
        {
            _renderer.sortingLayerID = data.sortingLayer;
            
            return TypeStatus.Success;
        }

		
    }

}
