/*
 * Forwards the cook's attack animation events to the VariousAnimEvent component on the same
 * GameObject, passing a fixed event name to its vaeStringFuncProp.OnNext.
 */
using UnityEngine;

namespace GalleryDummy
{
    /// <summary>
    /// RequireComponent makes Unity add VariousAnimEvent next to this script, so the GetComponent
    /// lookup in Awake has a component to find.
    /// </summary>
    [RequireComponent(typeof(VariousAnimEvent))]
    public class GalleryDummyCook : MonoBehaviour
    {
        public VariousAnimEvent m_VariousAnimEvent;

        private void Awake()
        {
            m_VariousAnimEvent = GetComponent<VariousAnimEvent>();
        }

        /// <summary>
        /// 攻撃用アニメーションイベント 攻撃ON
        /// </summary>
        /// <param name="animEvent"></param>
        public void CookAttack_ON(AnimationEvent animEvent)
        {
            m_VariousAnimEvent.vaeStringFuncProp.OnNext("CookAttack_ON");
        }

        /// <summary>
        /// 攻撃用アニメーションイベント 攻撃OFF
        /// </summary>
        /// <param name="animEvent"></param>
        public void CookAttack_OFF(AnimationEvent animEvent)
        {
            m_VariousAnimEvent.vaeStringFuncProp.OnNext("CookAttack_OFF");
        }
    }
}
