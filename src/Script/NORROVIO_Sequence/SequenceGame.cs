using UnityEngine;
using NORROVIO;
using Sirenix.OdinInspector;
using InputSystem;

namespace NORROVIO_Sequence {
    /// <summary> 
    /// ゲーム変身前のシーケンス
    /// </summary> 
    public class SequenceGame : MonoBehaviour
    {
    }
}
