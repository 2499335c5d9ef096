/*
 * Triggers one of two game-over presentations and succeeds in the same update. OnStart looks up
 * the UI and player managers and, if deadSpriteLabel is set, the sprite behind that label. The
 * first update after OnSetReady pushes that sprite to the player manager. It then either shows the
 * dead UI, passing noUseMask to the UI as onceNoMask, or asks the player manager to run
 * RiseGameOver.
 */
using System;
using UnityEngine;

namespace NORROVIO.BehaviourTree
{
    /// <summary>
    /// ゲームオーバー指定など
    /// </summary>
    public class ActGameOver : Action
    {
        /// <summary>
        /// 配列のアルファベット名と合わせるとよい
        /// </summary>
        public enum GameOverType
        {
			// UI 表示
			UI_Dead = 0,
			// GameOver 演出
			RiseGameOver,
        }
        [Serializable]
        public struct Data
        {
            public GameOverType gameOverType;
            
            // シーン遷移時のuiマスク
            public bool noUseMask;

            public string deadSpriteLabel;
        }
        public Data data;

        public bool _isFirst;

        UIManager uiManager;
        PlayerManager playerManager;
        Animator _animator;

        float    _animScale;
        float    _defaultScale;

        Sprite _deadSprite;

        /// <summary>
        /// 初期化
        /// </summary>
        protected override void OnStart()
        {
            uiManager = Finder.GetManager<UIManager>();
            playerManager = Finder.GetManager<PlayerManager>();

            // sprite
            if (!string.IsNullOrWhiteSpace(data.deadSpriteLabel))
            {
                _deadSprite = paramsControler.GetObject<Sprite>(data.deadSpriteLabel);
            }
            else
            {
                _deadSprite = null;
            }

        }

        /// <summary>
        /// 毎回初期化
        /// </summary>
        protected override void OnSetReady()
        {
            _isFirst = true;
        }

        /// <summary>
        /// 更新
        /// </summary>
        protected override TypeStatus OnUpdate()
        {
            if (_isFirst)
            {
                // 死亡Sprite の更新
                if (_deadSprite != null)
                {
                    playerManager.deadUI_Sprite = _deadSprite;
                }

                switch (data.gameOverType)
				{
					// 暗転+dead の演出
					case GameOverType.UI_Dead:

						// マスクをしない
						uiManager.UiLabine.onceNoMask = data.noUseMask;
						// dead を有効にする

						uiManager.SetDeadUI(true);
						

						break;
					
					// GameOver の演出
					case GameOverType.RiseGameOver:
						playerManager.RiseGameOver();

						break;
				}
				return TypeStatus.Success;
            }

            // Reached only when the node is updated again without a new OnSetReady, since the
            // first update always returns Success above.
            return TypeStatus.Running;
        }
    }

}
