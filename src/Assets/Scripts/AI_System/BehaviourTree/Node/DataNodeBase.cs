/*
 * Serializable data class that holds one Rect, rectGuiDraw.
 */
using System;
using UnityEngine;

namespace NORROVIO.BehaviourTree {
    [Serializable]
    public class DataNodeBase
    {
        public Rect rectGuiDraw;

        public void AddBaseData(Node inNode)
        {
        }
    }
}
