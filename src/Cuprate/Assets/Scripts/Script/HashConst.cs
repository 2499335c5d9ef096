/*
 * Holds enum IDs for per-stage integer, string and boolean values. The integer and boolean classes
 * have a GetExplain method that returns a display label for an ID, or an empty string when no
 * label is defined.
 */
using UnityEngine;

namespace HashConst
{

    public class StageIntConst
    {
        public enum ID
        {
            DEAD_COUNT = 0,
            /// <summary>
            /// Implicitly 1. GetExplain has no case for it, so it gets an empty label.
            /// </summary>
            EYE_DEAD_COUNT
        };

        public static string GetExplain(ID inID)
        {
            switch(inID)
            {
                case ID.DEAD_COUNT:
                    return "死亡回数";
                default:
                    return string.Empty;
            }
        }
    }

    public class StageStringConst
    {
        public enum ID
        {
            GAMEOVER_NAME,
        };
    };

    public class StageBoolConst
    {
        public enum ID
        {
            FROM_UNDER_GROUND_4,
            END_BOSS_EVENT,
            END_BOSS_EVENT_2,
            END_BOSS_EVENT_3,
            END_BOSS_EVENT_4,
            LOST_WEAPON,

            /// <summary>
            /// The explicit values near int.MaxValue (2147483645 and 2147483646) keep the debug IDs
            /// far from the sequential IDs 0 to 5.
            /// </summary>
            DEBUG_SCENE_POSITION = 0x7FFFFFFD,
            DEBUG_TEST = 0x7FFFFFFE,
        };

        /// <summary>
        /// Every declared ID has a case, so the empty string appears only for values cast from
        /// other integers.
        /// </summary>
        public static string GetExplain(ID inID)
        {
            switch(inID)
            {
            case ID.FROM_UNDER_GROUND_4:
                return "UnderGround4から来たフラグ";
            case ID.END_BOSS_EVENT:
                return "ボスイベントの終了";
            case ID.END_BOSS_EVENT_2:
                return "ボスイベント2の終了";
            case ID.END_BOSS_EVENT_3:
                return "ボスイベント3の終了";
            case ID.END_BOSS_EVENT_4:
                return "ボスイベント4の終了";
            case ID.LOST_WEAPON:
                return "武器";
            case ID.DEBUG_TEST:
                return "テスト";
            case ID.DEBUG_SCENE_POSITION:
                return "デバッグ用のシーン座標使用";
            default:
                return string.Empty;
            }
        }
    };
};
