/*
 * Stages the ivy event. At setup the ivy is made invincible and the seed is disabled. The first
 * time the player body enters the start collider, the seed is enabled, and the ivy's invincibility
 * is lifted once IvyStart returns true. Separately, whenever the seed collider touches the ivy
 * collider, the ivy turns from zombie to ivy and the seed is destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using Sirenix.OdinInspector;

public class DeepForest2 :  MonoBehaviour, ISequenceObserver
{
    [LabelText("種")]
    public IvySeed m_IvySeed = default;
    [LabelText("種体")]
    public Collider2D m_IvySeedBody = default;
    [LabelText("Ivy")]
    public Ivy m_Ivy = default;
    [LabelText("種当たり判定")]
    public Collider2D m_SeedCollider = default;
    [LabelText("Ivy当たり判定")]
    public Collider2D m_IvyCollider = default;
    [LabelText("開始コライダ")]
    public Collider2D m_EventStart = default;
    protected Collider2D m_PlayerBody = default;
    private DamagedAction m_IvyDamagedAction = default;
    /// <summary>
    /// Cleared at the start of _Event, so re-entering the start trigger does not start the event a
    /// second time.
    /// </summary>
    private bool m_BeforeEvent = true;

    public void NotifyManagerSetupEnded()
    {
        //Ivy開始に割り込むとやばいので無敵
        m_IvyDamagedAction = m_Ivy.GetComponent<DamagedAction>();
        m_IvyDamagedAction.programableInvincibble = true;

        m_IvySeed.enabled = false;
        m_IvySeedBody.enabled = false;

        var player = GameObject.FindGameObjectWithTag("Player");
        var playerControler = player.GetComponent<PlayerControler>();
        m_PlayerBody = playerControler.transform.Find("body").GetComponent<Collider2D>();

        m_PlayerBody.OnTriggerEnter2DAsObservable()
            .Where((Collider2D col) => { return col == m_EventStart; })
            .Where((Collider2D _) => { return m_BeforeEvent; })
            .Subscribe((Collider2D col) =>
            {
                StartCoroutine(_Event());
            });
        m_SeedCollider.OnTriggerEnter2DAsObservable()
            .Where((Collider2D col) => { return col == m_IvyCollider; })
            .Subscribe((Collider2D _) =>
            {
                m_Ivy.ZombieToIvy();
                m_IvySeed.SetDestroy();
            });
    }

    private IEnumerator _Event()
    {   
        m_BeforeEvent = false;
        m_IvySeed.enabled = true;
        // IvyStart is polled every frame until it returns true, and invincibility stays on until
        // then.
        yield return new WaitUntil(() => { return m_Ivy.IvyStart(); });
        m_IvyDamagedAction.programableInvincibble = false;
    }     

    void Update()
    {
    }
}
