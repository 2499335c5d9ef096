/*
 * Holds one grid cell for path search. The constructor fixes its grid coordinates, its positions
 * and whether it is a standable ground point. The remaining properties hold per-search state,
 * which ResetSubParam clears.
 */
using System.Collections.Generic;
using UnityEngine;

namespace AreaSearch
{
    /// <summary>
    /// 経路探索の1マス (AreaSearchManager が作り、RabianeFollower がたどる)
    /// </summary>
    public class AreaSearchRect
    {
        // マス番号 (GridY * 横分割数 + GridX)
        public int Index { get; private set; }
        public int GridX { get; private set; }
        public int GridY { get; private set; }

        // 計算空間の中心からの位置
        public Vector2 Position { get; private set; }
        // ワールド座標でのマスの中心
        public Vector2 WorldPosition { get; private set; }

        // マスの中心が空いていて、下方向の探索深さ内にコリジョンがある＝立てるマス
        public bool IsGroundPoint { get; private set; }

        // つながっているマス
        public List<AreaSearchRect> RelativeRectList { get; private set; }

        // 探索用
        public bool IsInvalid { get; set; }
        public bool IsEndCalc { get; set; }
        public float Cost { get; set; }
        public AreaSearchRect FromRect { get; set; }
        public AreaSearchRect ToRect { get; set; }

        private static readonly Collider2D[] s_OverlapBuffer = new Collider2D[1];

        public AreaSearchRect(int index, AreaSearchManager owner, Rect localRect, Vector2 basePos, float searchDepth, LayerMask layer)
        {
            Index = index;
            // With m_DivideNumH of 10, index 23 gives GridX 3 and GridY 2.
            GridX = index % owner.m_DivideNumH;
            GridY = index / owner.m_DivideNumH;
            Position = localRect.position;
            WorldPosition = basePos + localRect.position;
            // A cell is ground when a 0.01-wide box at its centre overlaps nothing on the layer
            // and a line running down by searchDepth hits something. The shared one-slot buffer is
            // enough because only the count is tested.
            IsGroundPoint = Physics2D.OverlapBoxNonAlloc(WorldPosition, Vector2.one * 0.01f, 0f, s_OverlapBuffer, layer) == 0
                && Physics2D.Linecast(WorldPosition, WorldPosition + Vector2.down * searchDepth, layer).collider != null;
            RelativeRectList = new List<AreaSearchRect>();
            ResetSubParam();
        }

        public void ResetSubParam()
        {
            IsInvalid = false;
            IsEndCalc = false;
            // Cost starts at float.MaxValue, so any cost found during a search is lower.
            Cost = float.MaxValue;
            FromRect = null;
            ToRect = null;
        }
    }
}
