/*
 * Draws a random float between data.min and data.max, both inclusive, stores it in a new BT_Object
 * in the tree under data.label, and succeeds on every tick.
 */
using System;
using UnityEngine;
using NORROVIO;

namespace NORROVIO.BehaviourTree {

    public class ActBTObj_SetRandom : Action
    {
        public Data data = new Data();
        private float _numResult = 0f;

        [Serializable]
        public struct Data
        {
            public string label;
            public float min;
            public float max;
        }

        protected override TypeStatus OnUpdate()
        {
            var btObj = new BT_Object();

            // Example: min 1 and max 3 give a value in [1, 3], written again on every tick.
            _numResult = UnityEngine.Random.Range(data.min, data.max);
            btObj.obj = _numResult;

            tree.SetBT_Object(data.label, btObj);

            return TypeStatus.Success;
        }
    }
}
