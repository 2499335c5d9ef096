/*
 * Turns an object's DirectionHandler left, right or around, or sets it from another labelled
 * object, finishing in one update with Success. OnStart resolves the handler from labelTarget and,
 * in Label mode, the reference object from labelObjectTo. OnUpdate dispatches on typeActDirection.
 * In Label mode the facing is worked out as a bool, optionally inverted, and applied while the
 * handler's bindDireciton flag is cleared, then restored.
 */
using System;
using UnityEngine;

namespace NORROVIO.BehaviourTree
{

	/// <summary>
	/// オブジェクトの向きを変更させる
	/// </summary>
	public class ActDirection : Action
	{
		[Serializable]
		public struct Data
		{
			public TypeActDirection typeActDirection;

			// *1: ターゲットのラベル
			public string labelTarget;

			// :2 : リファレンスのラベル
			public string labelObjectTo;
			public TypeHow typeHow;
			
			// ラベル指定時の向きを反転する
			public bool inverseLabel;
		}

		public enum TypeActDirection
		{
			// ターゲットを左向きにする
			Left,

			// ターゲットを右向きにする
			Right,

			// ターゲットを逆向きにする
			Inverse,

			// 指定した方向を向く
			Label,
		}

		public enum TypeHow
		{
			// 相対方向を計算する ( 自身の向きは無視する )
			Relative,

			// 同じ向きを向く ( リファレンスを左とすれば自身のdirection も 左を向く )
			Same,

		}
		public Data data;

		DirectionHandler directionHandler;
		GameObject _objectTo;

		/// <summary>
		/// Display strings for the two TypeHow values, in enum order.
		/// </summary>
		public readonly string[] _arrayTypeHow = new string[]
		{
			"ターゲットの方向を向く",
			"ターゲットと同じ方向を向く",
		};

		public ActDirection()
		{
			data = new Data();
		}
		#region 通常のオーバーライド

		/// <summary>
		/// Startのオーバーライド実装用
		/// </summary>
		protected override void OnStart()
		{
			// ActDirection の呼出し先を取得
			directionHandler = paramsControler.GetObject<DirectionHandler>(data.labelTarget);
			if (data.typeActDirection == TypeActDirection.Label) { 
				// リファレンスを取得
				_objectTo = paramsControler.GetObject<GameObject>(data.labelObjectTo);
			}
		}

		public override string GetDispText()
		{
			return base.GetDispText();
		}

		protected override TypeStatus OnUpdate()
		{
			switch (data.typeActDirection)
			{
				// 左向き
				case TypeActDirection.Left:
					directionHandler.Left();
					break;

				// 右向き
				case TypeActDirection.Right:
					directionHandler.Right();
					break;

				// 逆向き
				case TypeActDirection.Inverse:
					directionHandler.Inverse();
					break;

				// ラベル指定
				case TypeActDirection.Label:
					// Defaults to true, so a typeHow outside the two cases faces right, or left
					// when inverseLabel is set.
					bool isRight = true;
					switch (data.typeHow)
					{
						case TypeHow.Relative:
							// Relative re-reads the reference as a Transform on every update, so
							// it uses the reference's current position. The handler faces left
							// when it is at or to the right of the reference. For example, self
							// x=5 and reference x=3 give 2 >= 0, so it faces left. Equal x also
							// faces left.
							Transform t = paramsControler.GetObject<Transform>(data.labelObjectTo);
							_objectTo = t.gameObject;
							if (directionHandler.transform.position.x - _objectTo.transform.position.x >= 0)
							{
								isRight = false;
							}
							break;
						case TypeHow.Same:
							// Same copies the reference's own DirectionHandler.isRight, so the
							// reference object must carry that component.
							isRight = _objectTo.GetComponent<DirectionHandler>().isRight;
							break;
					}
					// 向きを反転
					if (data.inverseLabel)
					{
						isRight = !isRight;
					}
					// 一時的にバインドを解除
					var temp = directionHandler.bindDireciton;
					directionHandler.bindDireciton = false;

					if (isRight)
					{
						directionHandler.Right();
					}
					else
					{
						directionHandler.Left();
					}

					// バインドを戻す
					directionHandler.bindDireciton = temp;
					break;
			}
			return TypeStatus.Success;
		}

		protected override void OnSetReady()
		{
			
		}
		#endregion
	}
}
