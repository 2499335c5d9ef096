/*
 * Wakes enemies only when they first reach an area that follows the main camera, and orders enemy
 * renderers within their sorting layers. After an in-game scene starts and SequenceManager reports
 * its setup done, Update wraps every Enemy-tagged object in a CheckTarget. That wrapper disables
 * the object's behaviour player and EnemyBase and marks it culling-invincible. Each frame the
 * manager moves to the camera position, and each CheckTarget tests whether its "body" colliders
 * touch myCollider; the first touch re-enables that enemy once. SortEnemyRenderer hands out rising
 * sortingOrder values per layer in m_RendererArray, and SortEnemyRendererByTail continues that
 * count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using NORROVIO.Global;
using NORROVIO.BehaviourTree;
using NORROVIO.StateMachine;

public class EnemyManager : ManagerBase
{
    // 全敵の親オブジェクト
    public Transform   EnemyRoot { get; private set; }

	/// <summary>
	/// Rebuilt from the Enemy-tagged objects once per scene, in Update.
	/// </summary>
	public List<CheckTarget> listCheckTarget;

	/// <summary>
	/// Area moved to the camera each frame; an enemy wakes when one of its body colliders touches
	/// it.
	/// </summary>
	public Collider2D	myCollider;

	bool				endNewSceneSetup{get;set;}
	Camera				_camera;

	/// <summary>
	/// Culling state of one enemy: shown stays false while the enemy sleeps and turns true once,
	/// after which Update does nothing for it.
	/// </summary>
	public class CheckTarget
	{
		public GameObject obj;
		public bool shown;
		public List<Collider2D>		listCollider;
		public BehaviourPlayer		_player;
		public EnemyBase			_enemyBase;
		public DamagedAction		_damagedAction;

		public CheckTarget( GameObject inObj )
		{
			obj = inObj;
			shown = false;

			listCollider = new List<Collider2D>();
			// Only colliders named exactly "body" count for the touch test, so an enemy without
			// one never wakes through Update.
			var colliderArray = inObj.GetComponentsInChildren<Collider2D>();
			foreach( var collider in colliderArray )
			{
				// "body"固定
				if( collider.name != "body" )
				{
					continue;
				}
				listCollider.Add( collider );
			}

			_player			= inObj.GetComponent<BehaviourPlayer>();
			if( _player != null )
			{
				_player.enabled = false;
			}
			_enemyBase		= inObj.GetComponent<EnemyBase>();
			if( _enemyBase != null ) 
			{
				// Enemies flagged to ignore culling are woken at once and marked shown; the early
				// return also leaves their DamagedAction without culling invincibility.
				if( _enemyBase.m_IgnoreAutoEnemyDCulling )
				{
					if( _player != null )
					{
						_player.enabled = true;
					}
					shown = true;
					return;
				}
				_enemyBase.enabled = false;
			}
			_damagedAction	= inObj.GetComponent<DamagedAction>();
			if( _damagedAction != null )
			{
				_damagedAction.cullingInvincible = true;
			}
		}

		/// <summary>
		/// On the first frame any body collider touches inCollider, this enables the player and
		/// EnemyBase, calls Setup and clears culling invincibility.
		/// </summary>
		public void Update( Collider2D inCollider )
		{
			if( shown )
			{
				return;
			}

			for( int i = 0; i < listCollider.Count; ++i )
			{
				if( !listCollider[i].IsTouching( inCollider ) )
				{
					continue;
				}
				if( _player != null )
				{
					_player.enabled = true;
				}
				if( _enemyBase != null )
				{
					_enemyBase.enabled = true;
					_enemyBase.Setup();
				}
				if( _damagedAction != null )
				{
					_damagedAction.cullingInvincible = false;
				}

				// 最初の一回だけ
				shown = true;
				return;
			}
		}
	}

	void Awake()
	{
		// Maps each sorting layer id to its index in SortingLayer.layers, so the third layer's id
		// maps to 2, which lets the sort counters live in a plain array.
		m_IdToLayerIndexDict = new Dictionary<int, int>();
		for (int i = 0; i < SortingLayer.layers.Length; i++)
		{
			m_IdToLayerIndexDict.Add(SortingLayer.layers[i].id, i);
		}
	}

	//-----------------------------------------------------
	// ManagerBase
	//-----------------------------------------------------
	protected override void OnNewSceneStart()
	{
        EnemyRoot = FindEnemyRoot();

		// Outside a game scene there are no enemies to cull, so setup is reported done at once;
		// otherwise Update finishes it.
		if( !sceneBehaviour.inGame )
		{
			endNewSceneSetup = true;
			return;
		}
		endNewSceneSetup = false;
	}

	public override bool GetEndNewSceneSetup()
	{
		return endNewSceneSetup;
	}

	void Update()
	{
		// The enemy list is built only after SequenceManager has finished its own setup; until
		// then this manager reports not ready.
		if( !endNewSceneSetup )
		{
			var seqManager = Finder.GetManager<SequenceManager>();
			if( seqManager == null )
			{
				return;
			}
			// 別のマネージャーの初期化を待つ
			if( !seqManager.endNewSceneSetup )
			{
				return;
			}


			var targetArray = GameObject.FindGameObjectsWithTag("Enemy");
			listCheckTarget = new List<CheckTarget>();
			foreach( var target in targetArray )
			{
				listCheckTarget.Add( new CheckTarget( target ) );
			}
			_camera = GameObject.FindWithTag( "MainCamera" ).GetComponent<Camera>();

			endNewSceneSetup = true;
		}
		if( !endNewSceneSetup )
		{
			return;
		}
		

		if( _camera == null )
		{
			return;
		}
		// The check area follows the camera, so enemies wake as the camera's area reaches them.
		transform.position = _camera.transform.position;
		for( int i = 0; i < listCheckTarget.Count; ++i )
		{
			listCheckTarget[i].Update( myCollider );
		}
	}
	

    private Dictionary<int, int>  m_IdToLayerIndexDict;

    private int[]       m_RendererArray;

    public void SortEnemyRenderer()
    {
        // ヒエラルキーの並び順をレイヤーの並び順にする
        var enemyObj = GameObject.FindGameObjectWithTag("Root").transform.Find( "enemy" );
        if( enemyObj == null )
        {
            return;
        }
        // Fresh zeroed counters, one per sorting layer, so every call restarts each layer at
        // sortingOrder 0.
        m_RendererArray = new int[SortingLayer.layers.Length];
        
        // SpriteRenderer同士のソート            
        var enemyBases = enemyObj.GetComponentsInChildren<EnemyBase>(true).ToArray().OrderBy( i => System.Guid.NewGuid() );
        foreach (var item in enemyBases)
        {
            if( item.m_IgnoreAutoEnemySort )
            {
                continue;
            }
            var renderers = item.GetComponentsInChildren<Renderer>(true).ToArray().OrderBy(i => System.Guid.NewGuid());
            foreach(var r in renderers)
            {
                // レイヤーが同じSpriteRenderer同士の間に入り込めるように、
                // Sprit同士はSortingOrderを加算し続ける
                var layerIndex = m_IdToLayerIndexDict[r.sortingLayerID];
                // Each renderer takes the next order in its layer, so three renderers in one layer
                // get 0, 1 and 2.
                r.sortingOrder = m_RendererArray[layerIndex]++;
            }
        }
        //　BehaviourPlayer系はSpriteRendererの後に書くようにする
        var behaviourPlayers = enemyObj.GetComponentsInChildren<BehaviourPlayer>(true).ToArray().OrderBy(i => System.Guid.NewGuid());
        // Renderers under BehaviourPlayer objects are numbered after the EnemyBase pass, so they
        // draw above it in each layer; a renderer under both gets a new number here.
        foreach (var item in behaviourPlayers)
        {
            var renderers = item.GetComponentsInChildren<Renderer>(true).ToArray().OrderBy(i => System.Guid.NewGuid());
            foreach (var r in renderers)
            {
                var layerIndex = m_IdToLayerIndexDict[r.sortingLayerID];
                r.sortingOrder = m_RendererArray[layerIndex]++;
            }
        }
    }


    /// <summary>
    /// 尻尾のレンダラだけ別で仕立て上げる。
    /// 尻尾だけ他とソートを分ける。
    /// </summary>
    /// <param name="target">仕立て上げる尻尾（マナティナ・オタマジャクシン）</param>
    public void SortEnemyRendererByTail(SpriteRenderer target)
    {
        GameObject.FindGameObjectWithTag("Root").transform.Find("enemy");
        // Continues the per-layer counter left by the last SortEnemyRenderer call, so the tail
        // gets the next order after the sorted enemies in its layer.
        var layerIndex = m_IdToLayerIndexDict[target.sortingLayerID];
        target.sortingOrder = m_RendererArray[layerIndex]++;
    }
    /// <summary>
    /// 全Enemyデータのトランスフォームの取得
    /// </summary>
    /// <returns></returns>
    private Transform FindEnemyRoot()
    {
        // Expects an object tagged Root; returns null when it has no child named "enemy".
        var enemyRoot = GameObject.FindGameObjectWithTag("Root").transform.Find( "enemy" );
        return enemyRoot;
    }
}
