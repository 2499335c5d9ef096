/*
 * Moves an object along x by calling MoveAction.Move with a signed axis value, and reports the
 * result in one update. OnStart reads the axis from its label. It resolves the MoveAction and
 * DirectionHandler from data.label, or, when useLabel is false, from the node's own GetObject with
 * an empty key. OnUpdate takes the sign from the facing unless useAbsoluteDirection is set. It
 * succeeds if Move returns true or the axis is zero, and fails otherwise.
 */
using System;
using UnityEngine;

namespace NORROVIO.BehaviourTree
{
    /// <summary>
    /// オブジェクトを動かす
    /// </summary>
    public class ActMove : Action
    {
        [Serializable]
        public struct Data
        {
            // ラベルでスクリプトを指定するか
            public bool useLabel;

			// スクリプトはラベルを指定
			public string label;


            public string axis;

			// 方向を無視するかを
			public bool useAbsoluteDirection;
        }

        public Data data;

        MoveAction _move;
        DirectionHandler _directionHandler;

        float _axis;

        public ActMove()
        {
            // New instances default to the axis string "3.0" and to direction-relative movement.
            data = new Data()
            {
                axis = "3.0",
                useAbsoluteDirection = false,
            };
        }
		#region 通常のオーバーライド
		public override string GetDispText()
		{
			// Appends the raw axis string and a newline to the base display text.
			return base.GetDispText() +
				"axis: " + data.axis + "\n"
				;

		}

		/// <summary>
		/// Startのオーバーライド実装用
		/// </summary>
		protected override void OnStart()
        {
            _axis = paramsControler.GetObject<float>(data.axis);
			if (data.useLabel)
			{
				// ActMove の呼出し先を取得
				_move = paramsControler.GetObject<MoveAction>(data.label);
                // 呼出し先の方向を取得
                _directionHandler = paramsControler.GetObject<DirectionHandler>(data.label);
			}
			else
			{
				_move = GetObject<MoveAction>("");
                _directionHandler = GetObject<DirectionHandler>(""); 
			}

			// ターゲットのスクリプトが無いなら
			if (_move == null)
			{
				Debug.LogWarning("移動スクリプトが設定されていません");
			}

		}
		#endregion

        protected override TypeStatus OnUpdate()
        {
            // true : 判定をしない。
            // Move の特定オブジェクト方向を見て動かす場合。
            // AIなどや、直接動かす場合はtrue にするとよい。
            float axis = 0;
            if (data.useAbsoluteDirection )
            {
                axis = _axis;
            }
            else if (_directionHandler == null || _directionHandler.isRight)
            {
                axis = _axis;
            }
            else
            {
                axis = _axis * -1;
            }
            
            // 移動
            if( _move.Move(axis))
            {
                return TypeStatus.Success;
            }
            
            // A zero axis counts as Success even when Move returns false, so a stop request is not
            // reported as Failure.
            if(axis == 0)
            {
                return TypeStatus.Success;
            }
            
			return TypeStatus.Failure;
        }

        

        
    }
}
