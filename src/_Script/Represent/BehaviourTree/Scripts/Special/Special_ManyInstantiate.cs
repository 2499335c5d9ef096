/*
 * An action that drops copies of a prefab at the child positions of a labelled node. OnStart
 * builds one Item per child of that node and, when dontDestroy is set, creates each instance up
 * front. Each OnUpdate steps every Item: in Wait, a timer runs down, and on expiry a percent roll
 * either places the instance and switches to Active or retries one second later. In Active, the
 * Item waits for its DestroyCheck to report destruction. OnUpdate always returns Success.
 */
using UnityEngine;
using NORROVIO.BehaviourTree;

namespace NORROVIO.BehaviourTree
{
/// <summary>
/// 落下物の生成
/// </summary>
public class Special_ManyInstantiate : Action
{
	//---
	// public
	//---
	public Data	data;
	public GameObject original{ get; private set; }
	public GameObject dropNode{ get; private set; }
	
	//---
	// private
	//---
	float _fallRate;					// 落下確率
	Item[] _dropItemArray;		// 落下物情報
	float _checkTime;							// チェック時間

	//************************************************************
	// method
	//************************************************************
	protected override void OnStart()
	{
		original = paramsControler.GetObject<GameObject>(data.instantiateLabel);
		dropNode = paramsControler.GetObject<GameObject>(data.positionNode);

		int positionCount = dropNode.transform.childCount;
		_dropItemArray = new Item[positionCount];
		
		// 何より先に落下物を作ってしまう
		for( int i = 0; i < positionCount; i++ )
		{
			// Every Item starts with the check time as its first wait.
			_checkTime = paramsControler.GetObject<float>( data.checkTimeLabel );
			Item item = new Item();

			item._object = dropNode.transform.GetChild(i).gameObject;
			item._timer  = _checkTime;
			item.owner = this;
			_dropItemArray[i] = item;

			// With dontDestroy, each Item keeps one instance made here for reuse; without it, the
			// instance is made only when a drop fires.
			if( data.dontDestroy ){
				item.Instantiate();
			}
		}
	}
	protected override TypeStatus OnUpdate()
	{
		_checkTime = paramsControler.GetObject<float>( data.checkTimeLabel );
		_fallRate = paramsControler.GetObject<float>(data.fallRateLabel);
		// Clamped so the roll below treats the rate as a percent from 0 to 100.
		_fallRate = Mathf.Clamp( _fallRate, 0, 100 );

		foreach( var it in _dropItemArray )
		{
			switch( it._state )
			{
				case State.Wait:
					// Example: with check time 2 and rate 50, an Item waits 2 seconds, then each
					// roll has an even chance; a miss waits 1 more second.
					it._timer -= Time.deltaTime;

					// 一定時間経過たったら
					if( it._timer <= 0 ){
						// 確率で抽選して、落下を開始する
						if( Random.value <= (_fallRate / 100) )
						{
							// 再利用しないなら、ここで必要になる
							if( !data.dontDestroy ){
								it.Instantiate();
							}

							// 攻撃オブジェクトを、落下地点に投下
							it.Exec();

							// 再利用するなら、ここで初期状態に戻す
							if( data.dontDestroy && it._btPlayer != null ){
								// Resets the reused instance's BehaviourPlayer, since the same
								// instance drops again.
								it._btPlayer.AllReset();
							}

							// ステートをActiveに
							it._state = State.Active;
							continue;
						}

						// 落下しなかったら、1秒後にまたする
						it._timer = 1;
					}
					break;

				// 攻撃判定物の完了チェック
				case State.Active:
					// 消滅していれば、待機タイマーに戻す
					if( it.destroyCheck.isDestroyed )
					{
						// The wait restarts from the check time, which is read again on every
						// update.
						it._timer = _checkTime;
						it._state = State.Wait;
					}
					break;

			}
		}

		return TypeStatus.Success;
	}

	//************************************************************
	// sub class
	//************************************************************
	public enum State{
		Wait,
		Active,
	}
	public class Item
	{
		public GameObject _instance;	// 生成された落下物
		public GameObject _object;		// ターゲットチェック用
		public float _timer;			// タイマー
		public Animator _animator;		// アニメーター
		public BehaviourPlayer _btPlayer;		// BTPlayer

		public State _state;	// 状態

		public Special_ManyInstantiate owner{ get; set; }

		// オブジェクトの存在確認
		public DestroyCheck destroyCheck { get; private set; }

		public void Instantiate(){
			// Any previous instance is destroyed first, so an Item holds at most one instance at a
			// time.
			Destroy();


			// インスタンス
			_instance = GameObject.Instantiate( owner.original );
			_animator = _instance.GetComponent<Animator>();
			_btPlayer = _instance.GetComponent<BehaviourPlayer>();

			// 非再利用なら、親を入れとかないと、Destroy時に残骸が残ってしまうから。
			_instance.transform.parent = owner.dropNode.transform;

			// 削除即座に反応して、削除されたことを知らせる。
			destroyCheck = _instance.AddComponent<DestroyCheck>();

			// Kept inactive until Exec places and shows it.
			_instance.SetActive(false);
		}
		public void Destroy(){
			if( _instance != null ){
				GameObject.Destroy( _instance );
				_instance = null;
			}
		}
		public void Exec(){
			_instance.SetActive(true);
			// Placed at the Item's own target child, so each Item always drops at the same point.
			_instance.transform.position = _object.transform.position;

			if( _animator != null && !string.IsNullOrEmpty( owner.data.nameAnimation ) )
			{
				_animator.Play( owner.data.nameAnimation );
			}
		}

	}
	
	[System.Serializable]
	public struct Data
	{
		// Instantiateしてほしいオブジェクト
		public string instantiateLabel;

		//---
		//生成位置上のオブジェクト
		public string positionNode;

		// Animation 名
		public string nameAnimation;

		// 猶予時間
		public string checkTimeLabel;

		// 生成物を再利用するか
		public bool dontDestroy;

		// 確率
		public string fallRateLabel;
	}
}
}
