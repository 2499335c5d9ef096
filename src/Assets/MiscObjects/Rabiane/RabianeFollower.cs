/*
 * Moves a character along a grid path toward or away from the object in m_Target, using a shared
 * AreaSearchManager for routing. In an active state, Update calls CheckNext. CheckNext has
 * UpdateRoute pick the start and goal cells, block cells at the target and run the manager's
 * Dijkstra search. It then takes the start cell's ToRect as the next step. A next step in the same
 * row selects Normal, where FixedUpdate walks sideways. A step to another row selects Restrict,
 * where FixedUpdate walks, snaps and jumps until both axis flags are set. Update and FixedUpdate
 * do nothing until NotifyManagerSetupEnded has found the player's controller.
 */
using System;
using UnityEngine;
using AreaSearch;

namespace VsRabiane
{
    /// <summary>
    /// Serializable holder for one layer mask, so it can be edited in the inspector.
    /// </summary>
    [Serializable]
    public class FollowerParameter
    {
        public LayerMask m_LayerMask;
    }

    public class RabianeFollower : MonoBehaviour, ISequenceObserver
    {
        /// <summary>
        /// Everything is planned around this object: the cell lookup uses its position, and so do
        /// the left/right side tests.
        /// </summary>
        public Transform m_Target;
        /// <summary>
        /// UpdateRoute overwrites this manager's invalid list, start and goal on every route
        /// update.
        /// </summary>
        public AreaSearch.AreaSearchManager m_AreaSearchManager;

        /// <summary>
        /// Contact plans a path to a ground cell two columns beside the target; Escape plans a path
        /// to a ground cell well to the side of it.
        /// </summary>
        public enum EMode
        {
            Contact,
            Escape,
        }

        /// <summary>
        /// Stop and Fixed hold still, but only Fixed replans each frame. Normal walks along a row.
        /// Restrict carries out a step between rows.
        /// </summary>
        private enum State
        {
            Stop,
            Fixed,
            Normal,
            Restrict,
        }

        /// <summary>
        /// Offsets used when the target is not on a ground cell, tried in order with the first hit
        /// winning. It checks the cells directly left and right, then the same pair one to five
        /// rows lower, so a target in the air maps to floor beside and beneath it. Column offset 0
        /// is never tried.
        /// </summary>
        private readonly int[,] m_SearchPlayerRectGrid =
        {
            { -1, 0 },
            { 1, 0 },
            { -1, -1 },
            { 1, -1 },
            { -1, -2 },
            { 1, -2 },
            { -1, -3 },
            { 1, -3 },
            { -1, -4 },
            { 1, -4 },
            { -1, -5 },
            { 1, -5 },
        };

        /// <summary>
        /// Escape goal offsets, tried in order. It checks ten columns out at one and two rows up,
        /// then at one and three rows down, then in the same row, and last eleven columns out. Left
        /// comes before right in each pair.
        /// </summary>
        private readonly int[,] m_SearchEscapeFromRabianeGrid =
        {
            { -10, 1 },
            { 10, 1 },
            { -10, 2 },
            { 10, 2 },

            { -10, -1 },
            { 10, -1 },
            { -10, -3 },
            { 10, -3 },

            { -10, 0 },
            { 10, 0 },

            { -11, 0 },
            { 11, 0 },
        };

        /// <summary>
        /// Starts as Stop, the default enum value, so the follower stays idle until Play is called.
        /// </summary>
        private State m_State;
        public EMode Mode { get; set; }
        private MoveAction MoveAction { get; set; }
        private JumpAction JumpAction { get; set; }
        private GroundChecker GroundChecker { get; set; }
        private DirectionHandler DirectionHandler { get; set; }
        private PlayerControler PlayerController { get; set; }
        /// <summary>
        /// Axis completion flags for a Restrict step. X is set once the follower has passed the
        /// goal x and been snapped to it. Y is set once it stands on ground in the goal row.
        /// </summary>
        private bool IsOkX { get; set; }
        private bool IsOkY { get; set; }
        /// <summary>
        /// Current cell and next path cell, copied from the manager in CheckNext; FixedUpdate uses
        /// them for direction and for the Restrict checks.
        /// </summary>
        private AreaSearch.AreaSearchRect StartRect { get; set; }
        private AreaSearch.AreaSearchRect GoalRect { get; set; }
        /// <summary>
        /// Last resolved target cell, reused when the target's current position cannot be resolved
        /// to a ground cell.
        /// </summary>
        private AreaSearch.AreaSearchRect PrevPlayerRect { get; set; }
        /// <summary>
        /// Seconds left before a Restrict step may replan even when the axis flags are not both
        /// set; CheckNext starts it at 1.
        /// </summary>
        private float RetryTimer { get; set; }
        /// <summary>
        /// True when the manager's last search used the same cell, compared by Index, as both start
        /// and goal.
        /// </summary>
        public bool IsReachDestination => m_AreaSearchManager.LatestStartRect != null
            && m_AreaSearchManager.LatestGoalRect != null
            && m_AreaSearchManager.LatestStartRect.Index == m_AreaSearchManager.LatestGoalRect.Index;

        /// <summary>
        /// Caches sibling components; if MoveAction is missing, Update and FixedUpdate stay idle.
        /// </summary>
        void Awake()
        {
            MoveAction = GetComponent<MoveAction>();
            JumpAction = GetComponent<JumpAction>();
            GroundChecker = GetComponent<GroundChecker>();
            DirectionHandler = GetComponent<DirectionHandler>();
        }

        /// <summary>
        /// Finds the controller on the object tagged "Player". Update and FixedUpdate need it, and
        /// FixedUpdate reads its jump speeds. Both axes are then marked done.
        /// </summary>
        public void NotifyManagerSetupEnded()
        {
            PlayerController = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerControler>();
            IsOkY = true;
            IsOkX = true;
        }

        // Update is called once per frame
        public void Update()
        {
            if (MoveAction == null)
            {
                return;
            }

            if (PlayerController == null)
            {
                return;
            }

            // Fixed and Normal replan every frame. Restrict replans only when both axes are done
            // or the retry timer has run out, so a change of row is not cut short by a new route.
            switch (m_State)
            {
                case State.Stop:
                    break;

                case State.Fixed:
                        CheckNext();
                    break;

                case State.Normal:
                    CheckNext();
                    break;

                case State.Restrict:
                    RetryTimer -= Time.deltaTime;
                    if ((IsOkX && IsOkY) || RetryTimer < 0.0f)
                    {
                        // Faces the target before replanning at the end of a row change.
                        DirectionHandler.TurnToTarget(m_Target.position);
                        CheckNext();
                    }

                    break;
            }
        }

        /// <summary>
        /// Halts horizontal movement, faces the target and enters Stop, where Update no longer
        /// replans.
        /// </summary>
        public void Stop()
        {
            MoveAction.Move(0);
            DirectionHandler.TurnToTarget(m_Target.position);
            m_State = State.Stop;
        }

        /// <summary>
        /// Enters Fixed; the next Update replans and picks Normal or Restrict.
        /// </summary>
        public void Play()
        {
            m_State = State.Fixed;
        }

        private void FixedUpdate()
        {
            if (MoveAction == null)
            {
                return;
            }

            if (PlayerController == null)
            {
                return;
            }

            switch (m_State)
            {
                case State.Stop:
                    MoveAction.Move(0);
                    break;

                case State.Fixed:
                    MoveAction.Move(0);
                    break;

                case State.Normal:
                    // Moves right when the next cell's column is greater, otherwise left; an equal
                    // column also gives -1.
                    MoveAction.Move(GoalRect.GridX - StartRect.GridX > 0 ? 1 : -1);
                    break;

                case State.Restrict:
                    Vector3 pos = transform.position;
                    if (IsOkX == false)
                    {
                        // The product turns negative only once the follower has passed the goal x
                        // on the side away from the start. Example: with start x 0 and goal x 2,
                        // (0-2)*(x-2) < 0 once x > 2, so x is snapped to 2 and movement stops.
                        if ((StartRect.WorldPosition.x - GoalRect.WorldPosition.x) * (transform.position.x - GoalRect.WorldPosition.x) < 0)
                        {
                            transform.position = CommonUtillity.SetXY(pos, GoalRect.WorldPosition.x, pos.y);
                            MoveAction.Move(0);
                            IsOkX = true;
                        }
                        else
                        {
                            MoveAction.Move(GoalRect.GridX - StartRect.GridX > 0 ? 1 : -1);
                        }
                    }

                    // Vertical handling begins only once the follower is at or past the start x
                    // toward the goal (for start 0 and goal 2, x >= 0) and its current cell can be
                    // resolved.
                    if (IsOkY == false
                        && (StartRect.WorldPosition.x - GoalRect.WorldPosition.x) * (transform.position.x - StartRect.WorldPosition.x) <= 0
                        && m_AreaSearchManager.TryGetRectFromPosition(pos + Vector3.up * 0.1f, out var rect))
                    {
                        // The step is done only when the follower stands on ground in the goal
                        // row. Otherwise a higher goal row triggers a jump using the player's jump
                        // speeds, with 0.3 added to the initial speed. A lower goal row needs no
                        // jump.
                        if (rect.GridY == GoalRect.GridY && this.GroundChecker.isGround)
                        {
                            IsOkY = true;
                        }
                        else
                        {
                            if (StartRect.GridY < GoalRect.GridY)
                            {
                                JumpAction.Jump(PlayerController.jumpSpeedInit + 0.3f, PlayerController.jumpSpeedSustain);
                            }
                        }
                    }

                    break;
            }
        }

        /// <summary>
        /// Replans, then takes the next step from the start cell. If there is no start cell, or it
        /// has no ToRect, the follower stays in Fixed: it stands still and replans next frame.
        /// </summary>
        private void CheckNext()
        {
            UpdateRoute();
            StartRect = m_AreaSearchManager.LatestStartRect;
            GoalRect = StartRect?.ToRect;

            // 成功
            if (GoalRect != null && StartRect != null)
            {
                // A step to another row clears both axis flags and allows one second before Update
                // may replan.
                if (GoalRect.GridY != StartRect.GridY)
                {
                    IsOkX = false;
                    IsOkY = false;
                    RetryTimer = 1.0f;
                    m_State = State.Restrict;
                    return;
                }

                m_State = State.Normal;
                return;
            }

            m_State = State.Fixed;
        }

        /// <summary>
        /// Finds the target's and follower's cells, blocks cells at the target from the search,
        /// picks a goal for the mode and runs the search. An early return leaves the manager's
        /// previous results in place, and CheckNext reads those.
        /// </summary>
        private void UpdateRoute()
        {
            // True when the follower is to the right of the target.
            var isLeft = transform.position.x > m_Target.position.x;

            if (m_AreaSearchManager.TryGetRectFromPosition(m_Target.transform.position + Vector3.up * 0.1f, out var playerRect) == false)
            {
                playerRect = PrevPlayerRect;
            }

            // A target off the ground is mapped to a nearby ground cell through the offset table;
            // failing that, the previous target cell is used.
            if (playerRect != null && playerRect.IsGroundPoint == false)
            {
                playerRect = GetSearchRectUseMultiArray(m_SearchPlayerRectGrid, playerRect);
                if (playerRect == null)
                {
                    playerRect = PrevPlayerRect;
                }
            }

            PrevPlayerRect = playerRect;
            if (playerRect == null)
            {
                return;
            }

            // Blocking the target cell keeps paths from passing through it. Contact also blocks
            // the cells on either side, which matches its goal two columns away.
            m_AreaSearchManager.InvalidLists.Clear();
            m_AreaSearchManager.InvalidLists.Add(new Vector2Int(playerRect.GridX, playerRect.GridY));

            if (Mode != EMode.Escape)
            {
                m_AreaSearchManager.InvalidLists.Add(new Vector2Int(playerRect.GridX + 1, playerRect.GridY));
                m_AreaSearchManager.InvalidLists.Add(new Vector2Int(playerRect.GridX - 1, playerRect.GridY));
            }

            if (m_AreaSearchManager.TryGetRectFromPosition(transform.position + Vector3.up * 0.1f, out var startRect) == false)
            {
                return;
            }

            // In Escape, a follower sharing the target's cell starts from a neighbouring ground
            // cell instead. When the follower is to the right, x offsets are mirrored, so the
            // right-hand cell is tried first.
            if (Mode == EMode.Escape && startRect.GridX == playerRect.GridX && startRect.GridY == playerRect.GridY)
            {
                startRect = GetSearchRectUseMultiArray(m_SearchPlayerRectGrid, startRect, isLeft);
            }

            m_AreaSearchManager.SetStartRect(startRect);

            AreaSearch.AreaSearchRect goalRect = null;
            switch (Mode)
            {
                case EMode.Contact:
                    goalRect = GetGoalRectFollowRabiane(playerRect);
                    break;

                case EMode.Escape:
                    goalRect = GetGoalRectEscapeFromRabiane(playerRect);
                    break;
            }

            if (goalRect == null)
            {
                return;
            }

            m_AreaSearchManager.SetGoalRect(goalRect);
            m_AreaSearchManager.StartDijkstra();

            // If the Escape search found no path, a second goal from a wider scan is tried.
            if (Mode == EMode.Escape && IsLostDestination())
            {
                goalRect = GetGoalRectEscapeFromRabiane2(playerRect);
                if (goalRect != null)
                {
                    m_AreaSearchManager.SetGoalRect(goalRect);
                    m_AreaSearchManager.StartDijkstra();
                }
            }
        }

        /// <summary>
        /// ラビアネが目的地を見つけられたか
        /// </summary>
        private bool IsLostDestination()
        {
            // A next step on the start cell, or a start equal to the goal, counts as found;
            // anything else counts as lost.
            if (m_AreaSearchManager.LatestStartRect.ToRect != null)
            {
                return false;
            }

            if (m_AreaSearchManager.LatestStartRect == m_AreaSearchManager.LatestGoalRect)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Aims two columns from the target on the follower's own side, then on the other side.
        /// Either cell must be an in-bounds ground cell in the target's row. Example: with the
        /// target at column 10 and the follower to its right, it tries 12, then 8.
        /// </summary>
        private AreaSearch.AreaSearchRect GetGoalRectFollowRabiane(AreaSearch.AreaSearchRect playerRect)
        {
            var isLeft = transform.position.x > m_Target.position.x;
            var grid = isLeft ? 2 : -2;
            if (m_AreaSearchManager.TryGetRect(playerRect.GridX + grid, playerRect.GridY, out var outRect) == false
                || outRect.IsGroundPoint == false)
            {
                grid *= -1;
                if (m_AreaSearchManager.TryGetRect(playerRect.GridX + grid, playerRect.GridY, out outRect) == false
                    || outRect.IsGroundPoint == false)
                {
                    return null;
                }
            }

            return outRect;
        }

        private AreaSearch.AreaSearchRect GetGoalRectEscapeFromRabiane(AreaSearch.AreaSearchRect playerRect)
        {
            return GetSearchRectUseMultiArray(m_SearchEscapeFromRabianeGrid, playerRect);
        }

        private AreaSearch.AreaSearchRect GetGoalRectEscapeFromRabiane2(AreaSearch.AreaSearchRect playerRect)
        {
            // Scans 0 to 14 columns from the target toward the follower's side, rows -3 to 3.
            // Later hits overwrite earlier ones, so the farthest ground cell wins, and within a
            // column the highest row wins. A hit in the target's own row is used only when no
            // other row had one. Example: ground at (+14, +1) and (+14, 0) returns the (+14, +1)
            // cell.
            int dir = transform.position.x > m_Target.position.x ? 1 : -1;
            AreaSearch.AreaSearchRect result1 = null;
            AreaSearch.AreaSearchRect result2 = null;
            for (int x = 0; x < 15; ++x)
            {
                for (int y = -3; y <= 3; ++y)
                {
                    if (m_AreaSearchManager.TryGetRect(playerRect.GridX + dir * x, playerRect.GridY + y, out var rect))
                    {
                        if (rect.IsGroundPoint)
                        {
                            if (y == 0)
                            {
                                result1 = rect;
                            }
                            else
                            {
                                result2 = rect;
                            }
                        }
                    }
                }
            }

            if (result2 != null)
            {
                return result2;
            }

            return result1;
        }

        /// <summary>
        /// Returns the first offset, in table order, that lands on an in-bounds ground cell, or
        /// null. isInvert mirrors the x offsets, so (-1,0) becomes (+1,0).
        /// </summary>
        private AreaSearch.AreaSearchRect GetSearchRectUseMultiArray(int[,] multiArray, AreaSearch.AreaSearchRect playerRect, bool isInvert = false)
        {
            for (int i = 0; i < multiArray.GetLength(0); ++i)
            {
                var x = multiArray[i, 0];
                var y = multiArray[i, 1];

                if (isInvert)
                {
                    x *= -1;
                }

                if (m_AreaSearchManager.TryGetRect(playerRect.GridX + x, playerRect.GridY + y, out var outRect)
                    && outRect.IsGroundPoint)
                {
                    return outRect;
                }
            }

            return null;
        }
    }
}
