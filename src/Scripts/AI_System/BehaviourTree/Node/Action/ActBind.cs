/*
 * Binds objectMaster to, or releases it from, a BindedAction found by label, and reports Success
 * when that call succeeds. OnStart resolves the BindedAction and, with isLayerOff set, an
 * EnemyLayerChanger; a missing BindedAction is logged and makes every tick fail. After a
 * successful release with isLayerOff, the changer's body is switched off on a timer.
 */
using System;
using UnityEngine;
using UniRx;
using NORROVIO;

namespace NORROVIO.BehaviourTree {

    public class ActBind : Action
    {
        public Data data = new Data();

        [Serializable]
        public struct Data
        {
            public string label;
            public bool isBind;
            public bool enableBody;
            public bool force;

            public bool isLayerOff;
            public string offTargetLabel;
        }

        private BindedAction bindAction = null;
        private EnemyLayerChanger layerChanger = null;

        //-------------------------------------------------------------------------------------------
        protected override void OnStart()
        {
            bindAction = paramsControler.GetObject<BindedAction>(data.label);
            if (bindAction == null)
            {
                Debug.LogWarning("bindAction is not found");
            }

            // The layer changer is fetched only when isLayerOff is set, so it stays null
            // otherwise.
            if (data.isLayerOff)
            {
                layerChanger = paramsControler.GetObject<EnemyLayerChanger>(data.offTargetLabel);
            }
        }

        protected override void OnSetReady()
        {
        }

        //-------------------------------------------------------------------------------------------
        protected override TypeStatus OnUpdate()
        {
            if (bindAction == null)
            {
                return TypeStatus.Failure;
            }

            // && binds tighter than ||, so this reads (isBind && Bind(...)) || (!isBind &&
            // Release()); only one of Bind or Release runs per tick.
            if (data.isBind && bindAction.Bind(objectMaster, data.enableBody, data.force, true, true) || !data.isBind && bindAction.Release())
            {
                // Only a release turns the body layer off; a bind never does, even with isLayerOff
                // set.
                if (!data.isBind && data.isLayerOff && layerChanger != null)
                {
                    layerChanger.OffBodyWithTimer(0.25f);
                }

                return TypeStatus.Success;
            }

            return TypeStatus.Failure;
        }
    }
}
