/*
 * Runs a village ambush. Villagers and breakable doors are prepared at setup. When the player
 * enters the start area, control is taken, the villagers start moving, the camera eases to a
 * target, pinch music plays, and control returns after a pause. Each villager that dies is
 * replaced in the same array slot by a fresh copy spawned left of the camera, unless that spawn
 * point lies left of the limit position. Doors stay invincible until the event ends and play a
 * break animation when destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using NORROVIO.Camera;
using UnityEngine;
using UniRx;
using Sirenix.OdinInspector;

/// <summary>
/// シークエンス管理クラス
/// </summary>
public class Village3 : MonoBehaviour, ISequenceObserver
{
    [LabelText("イベント開始範囲")]
    public Collider2D m_EventStartCol;

    [LabelText("カメラの移動先")]
    public Transform m_CameraMovePosition;

    [LabelText("カメラ移動時間")]
    public float m_CameraMoveTime;

    [LabelText("村人たち")]
    public  Villager[] m_VillagerArray;

    [LabelText("村人を見せる時間")]
    public float m_SeePlayerTime;

    [LabelText("ドアたち")]
    public GameObject[] m_DoorArray;

    [LabelText("補充用村人")]
    public Villager m_ObserverVillager;

    [LabelText("村人登場限界ポジション")]
    public Transform m_VillageEndTrans;
    
    [LabelText("登場時のBGM")]
    public AudioClip m_PinchClip; 

    protected PlayerControler m_PlayerControler;
    protected Collider2D m_PlayerBody;

    CameraTransform m_CameraTrans;

    SoundManager m_SoundManager;

    public void NotifyManagerSetupEnded()
    {
        GameObject cameraObject = GameObject.Find("NormalCamera");
        m_CameraTrans = cameraObject.GetComponent<CameraTransform>();

        m_PlayerControler = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerControler>();
        m_PlayerBody = m_PlayerControler.transform.Find("body").GetComponent<Collider2D>();

         // index and villager are copied into locals so each subscription keeps its own slot and
         // instance, not the loop variable's final value.
         for (var i = 0; i < m_VillagerArray.Length; i++)
        {
            m_VillagerArray[i].gameObject.SetActive(false);
            Villager villager = m_VillagerArray[i];
            int index = i;
            m_VillagerArray[i]
                .GetComponent<DeadAction>()
                .isDiedUxProp
                .Where(isDead => isDead)
                .Subscribe(_ => _SetupNewVillager(index, villager));
        }

        for(var i = 0; i < m_DoorArray.Length; i++)
        {
            GameObject door = m_DoorArray[i];
            // Doors cannot be damaged during the intro; the flag is cleared at the end of
            // ExecCoroutine.
            m_DoorArray[i].GetComponent<DamagedAction>().programableInvincibble = true;
            m_DoorArray[i].GetComponent<DeadAction>().isDiedUxProp
                .Where(isDead=>isDead).Subscribe(_=>StartCoroutine(_DoorDead(door)));
        }

        m_SoundManager = Finder.GetManager<SoundManager>();

        StartCoroutine(ExecCoroutine());
    }

    IEnumerator _DoorDead(GameObject door)
    {

        Animator animator = door.GetComponent<Animator>();
        animator.Play("door_break", 0, 0.0f);
        yield return null;
        yield return new WaitWhile(()=>animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f);

        // The door is deactivated only after its break clip has played to the end.
        door.SetActive(false);
    }

    void _SetupNewVillager(int index, Villager oldVillager)
    {
        // Example: with the camera at x = 10, the replacement goes at x = 7.7. If the limit
        // position is at x = 8, nothing spawns and the slot keeps the dead villager.
        Vector3 pos = m_CameraTrans.transform.position;
        pos.x -= 2.3f;
        pos.z = oldVillager.transform.position.z;

        if(m_VillageEndTrans.transform.position.x > pos.x)
        {
            return;
        }

        // A 10-unit vertical line centred on the spawn point finds the Ground layer, and the
        // villager is placed 0.3 above the hit point.
        RaycastHit2D hit = Physics2D.Linecast(pos + Vector3.up * 5, pos - Vector3.up * 5, 1<<LayerMask.NameToLayer("Ground"));
        pos.y = hit.point.y + 0.3f;

        Villager villager = Instantiate<Villager>(m_ObserverVillager);
        m_VillagerArray[index] = villager;
        villager.transform.parent = oldVillager.transform.parent;
        villager.transform.position = pos;

        villager.Setup();
        villager.StartMove();

        // The replacement subscribes with the same index, so each later death repeats this process
        // and the chain continues.
        villager.GetComponent<DeadAction>()
            .isDiedUxProp
            .Where(isDead => isDead)
            .Subscribe(_ => _SetupNewVillager(index, villager));
    }

    IEnumerator ExecCoroutine()
    {
        DelegatableControl plyDelegate = m_PlayerControler.GetComponent<DelegatableControl>();
        MoveAction plyMoveAction = m_PlayerControler.GetComponent<MoveAction>();

        yield return new WaitUntil(()=>m_EventStartCol.IsTouching(m_PlayerBody));
        plyDelegate.delegated = true;

        plyMoveAction.Move(0);

        yield return new WaitForSeconds(2.0f);

        for(var i = 0; i < m_VillagerArray.Length; i++)
        {
            m_VillagerArray[i].gameObject.SetActive(true);
            m_VillagerArray[i].Setup();
            m_VillagerArray[i].StartMove();
        }

        Vector2 after_pos = m_CameraMovePosition.position;
        Vector2 befor_pos = m_CameraTrans.position;
        after_pos.y = befor_pos.y;
        float time = 0;

        m_CameraTrans.GetComponent<DelegatableControl>().delegated = true;
        while(time < m_CameraMoveTime)
        {
            // The sine curve eases out: halfway through the time, the camera has covered about 71%
            // of the distance. Only x changes, because the target copies the starting y.
            float lerp_time = Mathf.Sin((time / m_CameraMoveTime) * Mathf.PI * 0.5f);
            m_CameraTrans.position = Vector2.Lerp(befor_pos, after_pos, lerp_time);
            yield return null;
            time += Time.deltaTime;
        }
        
        m_SoundManager.PlaySE(SOUND_TYPE.BGM, m_PinchClip);

        yield return new WaitForSeconds(m_SeePlayerTime);

        plyDelegate.delegated = false;
        m_CameraTrans.GetComponent<DelegatableControl>().delegated = false;

        for(var i = 0; i < m_DoorArray.Length; i++)
        {
            m_DoorArray[i].GetComponent<DamagedAction>().programableInvincibble = false;
        }


        yield return null;

    }
}
