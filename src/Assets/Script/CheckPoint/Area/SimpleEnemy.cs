/*
 * Holds an inspector list of attack entries, each with a title, an attack type, a collider and a
 * weight for a weighted draw. Its setup and per-frame update add nothing beyond the base class, so
 * the list is never read here.
 */
using Sirenix.OdinInspector;
using UnityEngine;
using UniRx;
using UniRx.Triggers;

public class SimpleEnemy : EnemyBase
{
    [System.Serializable]
    public class Data
    {
        // タイトル
        [SerializeField]
        public string title;
        // 攻撃タイプ
        [SerializeField]
        public AttackType atkType;
        // コリジョン(ON/OFF)
        [SerializeField]
        public Collider2D collider;
        // 重み付き抽選の確率
        [SerializeField]
        public float weight;
    }

    public enum AttackType
    {
        Wait,
        Move,
        Attack,
        Hold,
    }

    public Data[] m_DataArray;

    public override void Awake()
    {
        base.Awake();
    }

    public override void Update()
    {
        base.Update();
        if(IsSetupComplete == false)
        {
            return;
        }
    }

    protected override void SetupAll()
    {    
    }

}
