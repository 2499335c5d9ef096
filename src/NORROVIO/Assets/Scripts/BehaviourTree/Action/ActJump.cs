/*
 * Makes an object jump with horizontal drift in its facing direction, then waits for the jump to
 * end. OnStart resolves the jump, move and direction components from one label. OnSetReady
 * re-reads the axis and both speeds on each run. Every update calls Jump and Move again. The node
 * returns Running on the first update and while isJumping is true, and on landing zeroes movement
 * before returning Success.
 */
using System;
using UnityEngine;
using UniRx;

namespace NORROVIO.BehaviourTree
{

	/// <summary>
	/// ジャンプ処理
	/// </summary>
	public class ActJump : Action
	{
		#region Parameter
		[Serializable]
		public struct Data
		{
			public string label;
			public string axis;
			public string initSpeed;
			public string sustainSpeed;
			public bool force;
		}
		public Data data;
		public bool _isFirst;

		JumpAction _jump;
		MoveAction _move;
		DirectionHandler _directionHandler;

		float _axis;

		float _initSpeed;
		float _sustainSpeed;

		#endregion


		protected override void OnStart()
		{
			_jump = paramsControler.GetObject<JumpAction>(data.label);
			_move = paramsControler.GetObject<MoveAction>(data.label);
			_directionHandler = paramsControler.GetObject<DirectionHandler>(data.label);
		}
		
		protected override void OnSetReady()
		{
			_isFirst = true;
			_axis = paramsControler.GetObject<float>(data.axis);
			_initSpeed = paramsControler.GetObject<float>(data.initSpeed);
			_sustainSpeed = paramsControler.GetObject<float>(data.sustainSpeed);
		}
		
		protected override TypeStatus OnUpdate()
		{
			float axis = 0;
			// The axis sign follows the facing: _axis 2 gives 2 when facing right and -2 when
			// facing left.
			if (_directionHandler.isRight)
			{
				axis = _axis;
			}
			else
			{
				axis = _axis * -1;
			}
			_jump.Jump(_initSpeed, _sustainSpeed, data.force); _move.Move(axis);

			// 初期化が呼ばれたらループ
			if (_isFirst)
			{
				_isFirst = false;
				return TypeStatus.Running;
			}
			if (_jump.isJumping)
			{
				return TypeStatus.Running;
			}

			_move.Move(0);
			return TypeStatus.Success;
		}
	}

}
