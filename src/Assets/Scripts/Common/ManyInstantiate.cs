/*
 * Spawns randomly chosen prefabs at child transform nodes, either once through SingleExection or
 * repeatedly through SustainExection, which keeps spawning at random intervals for sustaimTime
 * seconds. Each spawn draws a prefab by percentage rate and gets the next sorting order. It is
 * then parented here and turned to face a random side. Live spawns are tracked in _listInstance to
 * cap them at maxInstanceNum.
 */
using UnityEngine;
using System.Collections.Generic;

// publicなメンバーはオブジェクトプールの有無に関係なく変更ができるようにすること
public class ManyInstantiate : MonoBehaviour {

    public ObjectParam[] arrayParam;
    public int instantiateNum;
    public int maxInstanceNum;
    public float sustaimTime;
    public float exectionTimeMin;
    public float exectionTimeMax;
    public int sortIndexInit;

    private int _sortIndex;
    private Transform[] _arrayNode;


    private float _timer;
    private float _exectionTimer;

    //---

    [System.Serializable]
    public class ObjectParam
    {
        public string name;
        public GameObject obj;
        public float rate;
    }

    public bool isRunning
    {
        get
        {
            return this._timer > 0;
        }
    }

    void Awake()
    {
        // Includes this object's own transform, and only the children present at Awake.
        this._arrayNode = this.GetComponentsInChildren<Transform>();
        this._sortIndex = this.sortIndexInit;
        
        this._listInstance = new List<GameObject>();
    }

    public void SingleExection()
    {
        var arrayNodeIndexList = CommonUtillity.GetNums(this._arrayNode.Length, instantiateNum);

        // Destroyed spawns compare equal to null and are purged first, so maxInstanceNum counts
        // only live ones.
        this._listInstance.RemoveAll(obj => obj == null);

        foreach (var x in arrayNodeIndexList)
        {
            if (this._listInstance.Count >= this.maxInstanceNum) { break; }

            var node = this._arrayNode[x];

            var model = this._LotteryEnemy();
            if (model == null) { continue; }

            var newObj = Instantiate(model) as GameObject;
            this._listInstance.Add(newObj);

            // ソートオーダーをカウントする
            var renderer = newObj.GetComponent<Renderer>();
            if (renderer != null)
            {
                renderer.sortingOrder = this._sortIndex;
            }

            foreach (var ren in newObj.GetComponentsInChildren<Renderer>())
            {
                ren.sortingOrder = this._sortIndex;
            }
            // Every renderer in one spawn shares one order, and the next spawn gets an order one
            // higher.
            this._sortIndex++;


            // The spawn is parented first and then placed at the node's world position.
            newObj.transform.parent = base.transform;
            newObj.transform.position = node.transform.position;

            var direction = newObj.GetComponent<DirectionHandler>();
            if (direction != null)
            {
                if (Random.value > 0.5f)
                {
                    direction.Left();
                }
                else
                {
                    direction.Right();
                }
            }
        }
    }

    //-----------------------------------------------------
    // ポーリング器
    //-----------------------------------------------------
    public List<GameObject> _listInstance;

    //-----------------------------------------------------

    public void SustainExection()
    {
        this._timer = this.sustaimTime;
        this._exectionTimer = Random.Range(this.exectionTimeMin, this.exectionTimeMax);

        // シングル実行
        this.SingleExection();
    }

    void Update()
    {
        // The timers keep falling when idle and are then pinned at 0; isRunning is true only while
        // _timer is positive.
        this._timer -= Time.deltaTime;
        this._exectionTimer -= Time.deltaTime;

        if (this._timer <= 0)
        {
            this._timer = 0;
            this._exectionTimer = 0;
            return;
        }

        if (this._exectionTimer <= 0)
        {
            this.SingleExection();
            // The next interval is drawn fresh after each spawn.
            this._exectionTimer = Random.Range(this.exectionTimeMin, this.exectionTimeMax);
        }
    }

    //エネミーの抽選
    //return model (GameObject)
    GameObject _LotteryEnemy()
    {
        //ランダム
        var lotteryValue = Random.value * 100f;

        //判定の幅辺境値
        var pivotMin = 0f;
        var pivotMax = 0f;

        // Rates act as percentage bands stacked in array order. With rates 30 and 50, a roll of 20
        // picks the first entry, 60 picks the second and 90 picks nothing. A roll exactly on a
        // border goes to the earlier entry, and bands past 100 are never reached.
        for (var i = 0; i < this.arrayParam.Length; i++)
        {
            var param = this.arrayParam[i];
            pivotMax += param.rate;
            if (pivotMin <= lotteryValue && lotteryValue <= pivotMax)
            {
                return param.obj;
            }
            pivotMin = pivotMax;
        }

        return null;
    }
}
