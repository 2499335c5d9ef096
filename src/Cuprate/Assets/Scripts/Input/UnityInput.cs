/*
 * Reads keys and joystick axes through Unity's legacy Input class, splitting each analog axis into
 * two on/off directions. GetOnAxisValue maps an AxisType value to an axis name in m_AxisTypeArray
 * and accepts only movement in that entry's direction beyond the Sensitive threshold.
 */
using UnityEngine;

namespace InputSystem
{
    /// <summary>
    /// Unity標準の入力処理
    /// </summary>
    public class UnityInput : IInput
    {
        /// <summary>
        /// コード
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        public bool GetKeyCode(KeyCode code)
        {
            return Input.GetKey(code);
        }

        /// <summary>
        /// 軸入力
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public bool GetOnAxisValue(AxisType type)
        {
            // The enum value is used directly as the array index, so it must lie between 0 and 55;
            // each axis takes two consecutive slots.
            var axisIndex = (int)type;
            var axisRawValue = Input.GetAxisRaw(m_AxisTypeArray[axisIndex]);
            // An even index means the positive direction and an odd index the negative one.
            // Indexes 2 and 3 both read "Axis 2", so a raw -0.7 is rejected for 2 but accepted for
            // 3, because 0.7 exceeds 0.5.
            bool isPlus = axisIndex % 2 == 0;
            if(isPlus && axisRawValue < 0)
                return false;

            if(!isPlus && axisRawValue > 0)
                return false;

            // The comparison is strict, so a raw value of exactly ±0.5 still counts as off.
            return Mathf.Abs(axisRawValue) > Sensitive;
        }

        private readonly string[] m_AxisTypeArray = new string[]
        {
            "Axis 1",
            "Axis 1",
            "Axis 2",
            "Axis 2",
            "Axis 3",
            "Axis 3",
            "Axis 4",
            "Axis 4",
            "Axis 5",
            "Axis 5",
            "Axis 6",
            "Axis 6",
            "Axis 7",
            "Axis 7",
            "Axis 8",
            "Axis 8",
            "Axis 9",
            "Axis 9",
            "Axis 10",
            "Axis 10",
            "Axis 11",
            "Axis 11",
            "Axis 12",
            "Axis 12",
            "Axis 13",
            "Axis 13",
            "Axis 14",
            "Axis 14",
            "Axis 15",
            "Axis 15",
            "Axis 16",
            "Axis 16",
            "Axis 17",
            "Axis 17",
            "Axis 18",
            "Axis 18",
            "Axis 19",
            "Axis 19",
            "Axis 20",
            "Axis 20",
            "Axis 21",
            "Axis 21",
            "Axis 22",
            "Axis 22",
            "Axis 23",
            "Axis 23",
            "Axis 24",
            "Axis 24",
            "Axis 25",
            "Axis 25",
            "Axis 26",
            "Axis 26",
            "Axis 27",
            "Axis 27",
            "Axis 28",
            "Axis 28",
        };

        /// <summary>
        /// 感度
        /// </summary>
        private const float Sensitive = 0.5f;
    }
}
