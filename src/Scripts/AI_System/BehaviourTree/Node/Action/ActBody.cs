/*
 * Turns the body colliders under a labelled GameObject on or off: each Collider2D on it or its
 * children whose layer has one of four body or ground layer names gets enabled set to
 * data.enabledCollider, and the node succeeds.
 */
using System;
using NORROVIO_Extension;
using UnityEngine;


namespace NORROVIO.BehaviourTree {

    public class ActBody : Action
    {
        public Data data;
        GameObject _bodyObject = null;

        //-------------------------------------------------------------------------------------------
        protected override void OnStart()
        {
            _bodyObject = paramsControler.GetObject<GameObject>(data.label);
        }

        //-------------------------------------------------------------------------------------------
        protected override TypeStatus OnUpdate()
        {
            // Without arguments, GetComponentsInChildren includes the object itself but skips
            // inactive children.
            var array = _bodyObject.GetComponentsInChildren<Collider2D>();
            foreach (var it in array)
            {
                string layerName = LayerMask.LayerToName(it.gameObject.layer);
                // Layers are compared by name, so a renamed layer simply stops matching and its
                // colliders are left alone.
                if (layerName == "EnemyBody" ||
                    layerName == "PlayerBody" ||
                    layerName == "BodyOnlyEnemy" ||
                    layerName == "GlideGround")
                {
                    it.enabled = data.enabledCollider;
                }
            }

            // Succeeds even when no collider matched.
            return TypeStatus.Success;
        }

        //-------------------------------------------------------------------------------------------
        [Serializable]
        public struct Data
        {
            public string label;
            public bool enabledCollider;
        }
    }
}
