/*
 * Moves a labelled object over data.time seconds from where it stood when the run began toward
 * another labelled object, plus a fixed offset, reporting Running until the time is used up.
 * OnStart resolves the objects once and OnUpdate_Init records the start point and resets the
 * timer. OnUpdate then recomputes the destination every tick, so a destination that moves is
 * followed. When the target carries a CameraTransform, its position is read from that component
 * and written to both the component and the object.
 */
using UnityEngine;



namespace NORROVIO.BehaviourTree
{
	public class ActMoveObject : Action
	{
		[System.Serializable]
		public struct Data
		{
			public bool useAnchor;		// アンカーを使うかどうか
			public float time;			// 目的地に着くまでの時間
			public string targetLabel;	// 対象オブジェクトラベル
			public string targetAnchorLabel;	// 対象オブジェクトのアンカーラベル
			public string moveToLabel;	// 目的地オブジェクトラベル
			public Vector2 offset;		// オフセット値
		}

		public Data data;

		// 対象オブジェクト
		private GameObject _objectTarget;
		// 対象オブジェクトを動かす場合のアンカーオブジェクト
		private GameObject _objectTargetAnchor;
		// 目的地オブジェクト
		private GameObject _objectAnchor;

		/// <summary>
		/// Reads from the CameraTransform when one was found, otherwise from the object. The setter
		/// writes to both when the component exists, and keeps the object's own z so only x and y
		/// change.
		/// </summary>
		private Vector2 targetPosition
		{
			get
			{
				if (_cameraTransform != null)
				{
					return _cameraTransform.position;
				}
				else
				{
					return _objectTarget.transform.position;
				}
			}

			set
			{
				if (_cameraTransform != null)
				{
					_cameraTransform.position = value;
				}

				_objectTarget.transform.position = (Vector3)value + Vector3.forward * _objectTarget.transform.position.z;
			}
		}

		private CameraTransform _cameraTransform;

		// 初期位置
		private Vector2 fromPos;

		// タイマー
		private float _timer;

		public override string GetDispText()
		{
			var s = base.GetDispText();
			return s;
		}

		protected override void OnStart()
		{
			// 対象オブジェクト設定
			_objectTarget = paramsControler.GetObject<Component>(data.targetLabel).gameObject;
			_cameraTransform = _objectTarget.GetComponent<CameraTransform>();

			// アンカー有り
			if (data.useAnchor)
			{
				// 対象オブジェクトのアンカーを設定
				_objectTargetAnchor = paramsControler.GetGameObject(data.targetAnchorLabel);
			}

			// 目的地オブジェクト設定
			_objectAnchor = paramsControler.GetGameObject(data.moveToLabel);
		}

		protected override void OnUpdate_Init()
		{
			// fromPos must be captured here, before the first OnUpdate, because every
			// interpolation step starts from it.
			_timer = 0f;

			// 開始位置を取得
			fromPos = targetPosition;
		}

		protected override TypeStatus OnUpdate()
		{
			// A time of zero snaps the target to the destination and succeeds in one tick.
			// Otherwise the first tick adds no time, and later ticks add Time.deltaTime. With time
			// 2 and _timer 0.5, the target sits 25% of the way from fromPos. Once _timer reaches
			// time, the target is placed exactly on the destination and Success is returned.
			var time = data.time;

			// 目的地
			Vector2 destination = _objectAnchor.transform.position;

			// アンカータイプ
			if (data.useAnchor)
			{
				// 補正座標
				Vector2 moveAmount = _objectTargetAnchor.transform.position;

				// 対象オブジェクトのアンカーが目的地に着くように補正
				Vector2 anchorToTargetCenter = targetPosition - moveAmount;

				// The destination is shifted by the vector from the anchor to the target, measured
				// anew each tick from the target's current position.
				destination -= anchorToTargetCenter;
			}

			// オフセット値を加算
			destination += data.offset;

			// タイムが0の場合は一瞬で終わる
			if (time == 0f)
			{
				// 対象を移動
				targetPosition = destination;
				return TypeStatus.Success;
			}

			// 初回は時間を加算しない
			if (!isUpdateFirst)
			{
				// タイマーに感知経過時間
				_timer += Time.deltaTime;
			}

			// 制限時間を過ぎた場合
			if (_timer >= time)
			{
				// 対象を移動
				targetPosition = destination;

				// 終了
				return TypeStatus.Success;
			}

			// 補完による移動処理
			targetPosition = Vector2.Lerp(fromPos, destination, _timer / time);

			return TypeStatus.Running;
		}

		protected override void OnSetReady()
		{
		}
	}
}
