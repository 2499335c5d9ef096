/*
 * Refreshes a labelled parameter through paramsControler according to data.typeBase, then
 * succeeds. Float calls UpdateFloat with only the label. Bool first stores the current bool in
 * obj, then writes the text in data.path. Other types do nothing.
 */
using UnityEngine;


namespace NORROVIO.BehaviourTree
{
    public class ActUpdateValue : Action
    {
        [System.Serializable]
        public struct Data
        {
            public string targetLabel;
            public TypeBase typeBase;
            public string path;
        }

        public Data data;
        public object obj;

        /// <summary>
        /// targetLabel starts as an empty string rather than null.
        /// </summary>
        public ActUpdateValue()
        {
            data = new Data
            {
                targetLabel = ""
            };
        }

        protected override void OnStart()
        {
        }

        protected override TypeStatus OnUpdate()
        {
            switch (data.typeBase)
            {
                case TypeBase.Float:
                    paramsControler.UpdateFloat(data.targetLabel);
                    break;
                case TypeBase.Bool:
                    obj = paramsControler.GetObject<bool>(data.targetLabel);
                    paramsControler.UpdateBool(data.targetLabel, data.path);
                    break;

            }

            return TypeStatus.Success;
        }
    }
}
