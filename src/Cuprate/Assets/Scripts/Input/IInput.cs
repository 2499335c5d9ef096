using UnityEngine;

namespace InputSystem
{
    /// <summary>
    /// 入力の取得元
    /// (InputUtil が使う。通常は UnityInput、テストでは TestInput)
    /// </summary>
    public interface IInput
    {
        /// <summary>
        /// キーが押されているか
        /// </summary>
        bool GetKeyCode(KeyCode code);

        /// <summary>
        /// 軸がその方向に倒されているか
        /// </summary>
        bool GetOnAxisValue(AxisType type);
    }
}
