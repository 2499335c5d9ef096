/*
 * Drives screen transitions from a behaviour tree. UI fades and the loading screen go through
 * TransitionManager, and the Glid fades go through the Glid component under the main camera. The
 * first update after OnSetReady starts the chosen effect; for UI fades it stores the UI animator's
 * speed and replaces it with the value behind the animScale label. Later updates poll until the
 * effect ends, restoring the stored speed for UI fades, so the node stays Running for the whole
 * transition.
 */
using System;
using UnityEngine;

namespace NORROVIO.BehaviourTree
{
    /// <summary>
    /// UIのフェードインフェードアウト指定など
    /// </summary>
    public class ActFader : Action
    {
        /// <summary>
        /// 配列のアルファベット名と合わせるとよい
        /// </summary>
        public enum FadeType
        {
            FadeIn = 0,
            FadeOut = 1,
            Loading = 2,
			Glid_In=3,
			Glid_Out=4,

        }
        [Serializable]
        public struct Data
        {
            public FadeType fadeType;

			// 開始、終了アニメーションの再生速度の変更
			public string animScale;
        }
        public Data data;

        public bool _isFirst;

        TransitionManager _transitionManager;
        Animator _animator;

        float    _animScale;
        float    _defaultScale;

		NORROVIO.Camera.PostProcess.Glid _Glid;

        /// <summary>
        /// 初期化
        /// </summary>
        protected override void OnStart()
        {
            _transitionManager = Finder.GetManager<TransitionManager>();
            _animator = _transitionManager.uiTrasition.GetComponent<Animator>();
            _animScale = paramsControler.GetObject<float>(data.animScale);
            // Taken from the object tagged MainCamera or its children. This lookup runs in OnStart
            // whatever the fade type.
            _Glid =GameObject.FindWithTag("MainCamera").GetComponentInChildren<NORROVIO.Camera.PostProcess.Glid>();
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
                // The speed is captured before any change so it can be restored when a UI fade
                // ends. Glid fades and Loading never change it.
                _defaultScale = _animator.speed; 
                _isFirst = false;

                switch (data.fadeType)
                {
                    case FadeType.FadeIn:
                        _animator.speed = _animScale;
                        _transitionManager.FadeIn();
                        return TypeStatus.Running;
                    case FadeType.FadeOut:
                        _animator.speed = _animScale;
                        _transitionManager.FadeOut();
                        return TypeStatus.Running;
                    // Loading only starts the loading transition and succeeds in the same update,
                    // so it never reaches the polling switch below.
                    case FadeType.Loading:
                        _transitionManager.Loadding();
                        return TypeStatus.Success;
                    case FadeType.Glid_In:
                        _Glid.FadeIn();
                        return TypeStatus.Running;
                    case FadeType.Glid_Out:
                        _Glid.FadeOut();
                        return TypeStatus.Running;
                }
            }

            switch (data.fadeType)
            {
                case FadeType.FadeIn:
                case FadeType.FadeOut:
                    // UI fades end when TransitionManager reports no animation playing, and only
                    // then is the speed reset. For example, a default speed of 1 with animScale 2
                    // runs the fade at double speed and then returns to 1.
                    if (!_transitionManager.isPlayingAnimation)
                    {
                        _animator.speed = _defaultScale;
                        return TypeStatus.Success;
                    }
                    break;
				case FadeType.Glid_In:
				case FadeType.Glid_Out:
					// Glid fades end when their exection flag turns false.
					if(!_Glid.exection)
					{
						return TypeStatus.Success;
					}
					break;
            }

            // Any type still in progress stays Running.
            return TypeStatus.Running;
        }
    }

}
