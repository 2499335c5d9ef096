/*
 * Splits a world rectangle into a grid of AreaSearchRect cells and finds shortest paths between
 * ground cells with Dijkstra's algorithm. Setup rebuilds the cells and links each ground cell to
 * nearby ground cells. It runs on Awake, OnEnable and every inspector change, including edit mode
 * through ExecuteAlways. A caller sets the start and goal by grid coordinates, fills InvalidLists
 * with cells to avoid and calls StartDijkstra. The result is a chain of ToRect links from
 * LatestStartRect toward LatestGoalRect. TryGetRect maps a column and row to a cell, and
 * TryGetRectFromPosition maps a world position to one.
 */
using System.Collections.Generic;
using System.Linq;
using Sirenix.OdinInspector;
using UnityEngine;

namespace AreaSearch
{
    [ExecuteAlways]
    public class AreaSearchManager : MonoBehaviour
    {
        /// <summary>
        /// Grid coordinates read by StartDijkstra; SetStartRect and SetGoalRect overwrite them at
        /// runtime.
        /// </summary>
        [HorizontalGroup("Start")]
        [SerializeField, OnValueChanged(nameof(Setup))]
        private int m_StartPosX = 7;
        [HorizontalGroup("Start")]
        [SerializeField, OnValueChanged(nameof(Setup))]
        private int m_StartPosY = 2;
        [HorizontalGroup("Goal")]
        [SerializeField, OnValueChanged(nameof(Setup))]
        private int m_GoalPosX = 2;
        [HorizontalGroup("Goal")]
        [SerializeField, OnValueChanged(nameof(Setup))]
        private int m_GoalPosY = 0;

        /// <summary>
        /// Area in this object's local space; its position is treated as the centre, as
        /// LeftDownPosition and the cell layout show.
        /// </summary>
        [LabelText("計算空間")]
        [OnValueChanged(nameof(Setup))]
        public Rect m_Rect;

        /// <summary>
        /// Rows, with row 0 at the bottom. A cell's index is row * m_DivideNumH + column.
        /// </summary>
        [OnValueChanged(nameof(Setup))]
        [LabelText("縦分割数")]
        public int m_DivideNumV;

        [OnValueChanged(nameof(Setup))]
        [LabelText("横分割数")]
        public int m_DivideNumH;

        [LabelText("コリジョン有無探索深さ")]
        [OnValueChanged(nameof(Setup))]
        public float m_SearchColliderDepth;

        [LabelText("コリジョン検索レイヤ")]
        [OnValueChanged(nameof(Setup))]
        public LayerMask m_SearchColliderLayer;
        /// <summary>
        /// Ground cells up to this many rows above, and within m_UpCheckGridWidth columns either
        /// side, are linked. Example: values 3 and 1 link each ground cell to ground cells in rows
        /// +1 to +3 and columns -1 to +1.
        /// </summary>
        [LabelText("上方向にチェックするマス")]
        [OnValueChanged(nameof(Setup))]
        public int m_UpCheckGrid;
        [LabelText("上方向チェックマスから左右いくつまでチェック")]
        [OnValueChanged(nameof(Setup))]
        public int m_UpCheckGridWidth;

        /// <summary>
        /// Size of one cell in world units; a width of 20 over 10 columns gives 2.
        /// </summary>
        public float OneHeight => m_Rect.height / m_DivideNumV;
        [ShowInInspector]
        public float OneWidth => m_Rect.width / m_DivideNumH;

        public Vector2 BasePosition => (Vector2)transform.position + m_Rect.position;
        /// <summary>
        /// World-space lower-left corner of the area; positions are converted to cells relative to
        /// it.
        /// </summary>
        public Vector2 LeftDownPosition => transform.position + (Vector3)m_Rect.position + m_Rect.width * 0.5f * Vector3.left + m_Rect.height * 0.5f * Vector3.down;

        /// <summary>
        /// Cells to leave out of the next search; it is created in Awake and filled by callers.
        /// </summary>
        public List<Vector2Int> InvalidLists { get; private set; }
        /// <summary>
        /// Start and goal of the last search that got past validation; they are reused when a new
        /// start or goal is not a ground cell.
        /// </summary>
        public AreaSearchRect LatestStartRect { get; private set; }
        public AreaSearchRect LatestGoalRect { get; set; }
        public List<(Color color, AreaSearchRect rect)> DrawSearchColorList { get; set; }

        /// <summary>
        /// All cells in row-major order, rebuilt by MakeRectList.
        /// </summary>
        private AreaSearchRect[] m_RectList;

        [Button(nameof(StartDijkstra))]
        public void StartDijkstra()
        {
            if (m_RectList == null)
            {
                return;
            }

            foreach (var rect in m_RectList)
            {
                rect.ResetSubParam();
            }

            // Marks this search's invalid cells after the per-cell reset; entries outside the grid
            // are skipped.
            foreach (var invalid in InvalidLists)
            {
                if (TryGetRect(invalid.x, invalid.y, out var invalidRect))
                {
                    invalidRect.IsInvalid = true;
                }
            }

            if (TryGetRect(m_StartPosX, m_StartPosY, out var startRect) == false)
            {
                return;
            }

            if (TryGetRect(m_GoalPosX, m_GoalPosY, out var goalRect) == false)
            {
                return;
            }

            // A start or goal that is not ground falls back to the previous search's cell. If
            // there is none, the search ends without changing any results.
            if (startRect.IsGroundPoint == false)
            {
                startRect = LatestStartRect;
            }

            if (goalRect.IsGroundPoint == false)
            {
                goalRect = LatestGoalRect;
            }

            if (startRect == null || goalRect == null)
            {
                return;
            }

            LatestStartRect = startRect;
            LatestGoalRect = goalRect;

            foreach (var rect in m_RectList)
            {
                rect.Cost = float.MaxValue;
            }

            startRect.Cost = 0.0f;

            AreaSearchRect minimumRect = null;
            while (true)
            {
                // Each pass picks the unfinished, non-invalid cell with the lowest cost by
                // scanning and sorting every cell. Unreachable cells keep float.MaxValue, so they
                // are picked last and cannot lower any neighbour's cost.
                minimumRect = m_RectList
                    .Where(rect =>
                    {
                        return IsEnableRect(null, rect);
                    })
                    .OrderBy(rect => rect.Cost)
                    .FirstOrDefault();

                if (minimumRect == null)
                {
                    break;
                }

                minimumRect.IsEndCalc = true;

                foreach (var relativeRect in minimumRect.RelativeRectList)
                {
                    if (IsEnableRect(minimumRect, relativeRect) == false)
                    {
                        continue;
                    }

                    // Edge cost is the squared distance between cell positions, so one long hop
                    // costs more than several short ones over the same span. Example: a 2-unit hop
                    // costs 4, while two 1-unit hops cost 2.
                    var cost = minimumRect.Cost + (relativeRect.Position - minimumRect.Position).sqrMagnitude;
                    if (cost < relativeRect.Cost)
                    {
                        relativeRect.Cost = cost;
                        relativeRect.FromRect = minimumRect;
                    }
                }

                if (m_RectList.FirstOrDefault(rect => rect.IsEndCalc == false) == null)
                {
                    break;
                }
            }

            // Walks FromRect links back from the goal and writes forward ToRect links, so
            // LatestStartRect.ToRect becomes the first step when the goal was reached.
            var destRect = LatestGoalRect;
            var fromRect = destRect.FromRect;

            while (fromRect != null)
            {
                fromRect.ToRect = destRect;
                destRect = fromRect;
                fromRect = destRect.FromRect;
            }
        }

        /// <summary>
        /// Accepts only columns 0 to m_DivideNumH-1 and rows 0 to m_DivideNumV-1. Example: with 10
        /// columns, column 3 row 2 gives index 23.
        /// </summary>
        public bool TryGetRect(int x, int y, out AreaSearchRect areaSearchRect)
        {
            areaSearchRect = null;
            var gridX = x;
            var gridY = y;

            if (gridX < 0 || m_DivideNumH <= gridX)
            {
                return false;
            }

            if (gridY < 0 || m_DivideNumV <= gridY)
            {
                return false;
            }

            var index = gridY * m_DivideNumH + gridX;
            if (index < 0 || m_RectList.Length <= index)
            {
                Debug.LogError("ここには来ない方がいいよ");
                return false;
            }

            areaSearchRect = m_RectList[index];
            return true;
        }

        /// <summary>
        /// A cell is usable if it is neither finalized nor invalid; with no source cell, nothing
        /// more is checked. A move to a lower row is refused when it goes straight down, or when
        /// the cell two rows above the destination is ground. Example: (5,4) to (6,2) is refused if
        /// (6,4) is ground.
        /// </summary>
        private bool IsEnableRect(AreaSearchRect minimumRect, AreaSearchRect relativeRect)
        {
            if (relativeRect.IsEndCalc)
            {
                return false;
            }

            if (relativeRect.IsInvalid)
            {
                return false;
            }

            if (minimumRect == null)
            {
                return true;
            }

            var minimamY = minimumRect.GridY;
            var relativeY = relativeRect.GridY;
            if (minimamY > relativeY)
            {
                var minimamX = minimumRect.GridX;
                var relativeX = relativeRect.GridX;

                if (minimamX == relativeX)
                {
                    return false;
                }

                if (TryGetRect(relativeX, relativeY + 2, out var outRect))
                {
                    if (outRect.IsGroundPoint)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Stores only grid coordinates; StartDijkstra resolves the cell again.
        /// </summary>
        public void SetStartRect(AreaSearchRect startRect)
        {
            m_StartPosX = startRect.GridX;
            m_StartPosY = startRect.GridY;
        }

        public void SetGoalRect(AreaSearchRect goalRect)
        {
            m_GoalPosX = goalRect.GridX;
            m_GoalPosY = goalRect.GridY;
        }

        [Button("ManualSetup")]
        private void Setup()
        {
            DrawSearchColorList = new List<(Color color, AreaSearchRect rect)>();
            MakeRectList();
        }

        private void MakeRectList()
        {
            // The array is sized by the absolute product, but nothing is filled when either count
            // is negative.
            m_RectList = new AreaSearchRect[Mathf.Abs(m_DivideNumH * m_DivideNumV)];

            if (m_DivideNumH < 0 || m_DivideNumV < 0)
            {
                return;
            }

            var baseRect = GetBaseRect();
            for (int v = 0; v < m_DivideNumV; ++v)
            {
                for (int h = 0; h < m_DivideNumH; ++h)
                {
                    var index = v * m_DivideNumH + h;
                    // Cell positions are centres relative to the area centre. With width 10 and 5
                    // columns, column 0 is at 0 - 5 + 1 = -4.
                    m_RectList[index] = new AreaSearchRect(
                        index,
                        this,
                        new Rect(
                            OneWidth * h - m_Rect.width / 2.0f + OneWidth * 0.5f,
                            OneHeight * v - m_Rect.height / 2.0f + OneHeight * 0.5f,
                            OneWidth,
                            OneHeight
                        ),
                        baseRect.position,
                        m_SearchColliderDepth,
                        m_SearchColliderLayer);
                }
            }

            // Links are added in both directions, so scanning only rightward and upward covers
            // every pair without duplicates. Cells that are not ground get no links.
            foreach (var rect in m_RectList)
            {
                if (rect.IsGroundPoint == false)
                {
                    continue;
                }
                var gridX = rect.GridX;
                var gridY = rect.GridY;

                if (TryGetRect(gridX + 1, gridY, out var nextRect))
                {
                    if (nextRect.IsGroundPoint)
                    {
                        rect.RelativeRectList.Add(nextRect);
                        nextRect.RelativeRectList.Add(rect);
                    }
                }

                for (int i = 1; i <= m_UpCheckGrid; ++i)
                {
                    for (int j = -m_UpCheckGridWidth; j <= m_UpCheckGridWidth; ++j)
                    {
                        if (TryGetRect(gridX + j, gridY + i, out nextRect))
                        {
                            if (nextRect.IsGroundPoint)
                            {
                                rect.RelativeRectList.Add(nextRect);
                                nextRect.RelativeRectList.Add(rect);
                            }
                        }
                    }
                }
            }
        }

        private Rect GetBaseRect()
        {
            var rect = m_Rect;
            rect.position += (Vector2)transform.position;
            return rect;
        }

        void Awake()
        {
            InvalidLists = new List<Vector2Int>();
            Setup();
        }

        void OnEnable()
        {
            Setup();
        }
    }

    public static class AreaSearchUtil
    {
        /// <summary>
        /// Converts a world position to a cell from its offset to LeftDownPosition. The int cast
        /// truncates toward zero, so points less than one cell left of or below the corner still
        /// map to column or row 0. Example: an x offset of 3.5 with cell width 2 gives column 1.
        /// </summary>
        public static bool TryGetRectFromPosition(this AreaSearchManager manager, Vector3 position, out AreaSearchRect outRect)
        {
            outRect = null;

            var fromLD = (Vector2)position - manager.LeftDownPosition;
            var gridX = (int)(fromLD.x / manager.OneWidth);
            var gridY = (int)(fromLD.y / manager.OneHeight);

            return manager.TryGetRect(gridX, gridY, out outRect);
        }
    }
}
