/*
 * Status check that succeeds while the PlayerManager's applyEatAnimation flag is set; the manager
 * is looked up once in Init, and neither the label nor the parameters are used.
 */
using UnityEngine;

namespace Conditional.Status
{
    /// <summary>
    /// 食べるチェック用
    /// </summary>
    public class EnableEatCheck : StatusCheckerBase
    {
        private PlayerManager _playerManager;
        /// <summary>初期化</summary>
        public override void Init()
        {
            _playerManager = Finder.GetManager<PlayerManager>();
        }
        /// <summary>更新</summary>
        public override NORROVIO.BehaviourTree.TypeStatus OnUpdate()
        {
            if(_playerManager.applyEatAnimation) {
                return NORROVIO.BehaviourTree.TypeStatus.Success;
            }
            return NORROVIO.BehaviourTree.TypeStatus.Failure;
        }
    }
}
