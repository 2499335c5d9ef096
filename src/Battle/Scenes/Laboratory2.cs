/*
 * Runs the priest battle in the second laboratory and the elevator ride after it. On first entry,
 * ExecBossStartEvent takes player control while the priests enter one by one, then sets
 * END_BOSS_EVENT. On later entries the intro is skipped: the scene fades in by hand once the
 * player has landed, and the priests go straight to their wait state. Each priest death lowers
 * RemainPriestNum and respawns that priest while the count stays above zero, and heads the priests
 * spawn are tracked in InsHeadCounter. When every priest reports IsEndOrder and no head is alive
 * on two frames in a row, the elevator starts and LateUpdate carries the player as in Laboratory1.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

using UniRx;
using Sirenix.OdinInspector;

using Enemy.Laboratory;

/// <summary>研究所2の演出制御</summary>
public class Laboratory2 : MonoBehaviour, ISequenceObserver, IPriestInsCounter
{
	#region Inner Types
        /// <summary>
        /// Shared Odin box group name, so the start-event fields are drawn together in the
        /// inspector.
        /// </summary>
        private const string StartEventGroupBox = "開始イベント";

	#endregion
	#region Fields

	[SerializeField, LabelText("司祭達")]
	[FormerlySerializedAs("m_PriestInseArray")]
	public PriestIns[] m_PriestInsArray = null;
	[SerializeField, LabelText("バトル開始前待ち時間")]
	[BoxGroup(StartEventGroupBox)]
	public float m_WaitBeforeBattle = 5f;
	[SerializeField, LabelText("初回攻撃の待機時間")]
	public float[] m_InitWaitTimeArray;
	[SerializeField, LabelText("登場神官数")]
	[BoxGroup("戦闘情報")]
	public int m_PriestNum = 10;
	[LabelText("イベント開始前時間")]
	[BoxGroup(StartEventGroupBox)]
	public float m_BeforeEventTime;
	[LabelText("各司祭登場の間の待ち時間")]
	[BoxGroup(StartEventGroupBox)]
	public float m_WaitNextPriest;
	[LabelText("エレベータ起動待ち")]
	[BoxGroup("戦闘後")]
	public float m_EndWaitTime = 1f;

	[LabelText("再生アニメータ")]
	[BoxGroup("戦闘後")]
	public Animator m_ElevatorAnim;
	[LabelText("再生アニメーション")]
	[BoxGroup("戦闘後")]
	public string m_ElevatorAnimState = "elevator_boss_end";

	/// <summary>
	/// Set in ExecCoroutine and used by the elevator code; m_PlayerController further down holds
	/// the same tagged object, set in NotifyManagerSetupEnded and used by the start events.
	/// </summary>
	private PlayerControler m_PlayerControler;
	private float m_AnimatorPositionY;
	private bool m_IsStartFollowElevator;

	private float m_JumpSpeedInit;
	private float m_JumpSpeedSustain;

	private PlayerControler m_PlayerController;
	private DataManager m_DataManager;
	#endregion
	#region Properties

        /// <summary>
        /// 残存している敵
        /// </summary>
        public int RemainPriestNum { get; private set; }
        /// <summary>
        /// 生成済みで生存中のヘッド数
        /// </summary>
        int InsHeadCounter { get; set; } = 0;

        #endregion
        #region Methods

        /// <summary>
        /// 初期化処理
        /// </summary>
        public void NotifyManagerSetupEnded()
	{
            m_PlayerController = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerControler>();
            m_DataManager = Finder.GetManager<DataManager>();

            // The count is reset before the coroutine starts, so the death subscriptions always
            // count down from m_PriestNum.
            RemainPriestNum = m_PriestNum;
            StartCoroutine(ExecCoroutine());
	}

	/// <summary>コルーチンで実行する処理</summary>
	private IEnumerator ExecCoroutine()
	{
            var player = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerControler>();
            m_PlayerControler = player;

            // The flag is set only at the end of ExecBossStartEvent, so later runs of this scene
            // with the flag still set take the skip branch.
            if (!this.m_DataManager.StageHash.GetBool(HashConst.StageBoolConst.ID.END_BOSS_EVENT))
            {
                //ボスとの対戦を実行
                yield return StartCoroutine(this.ExecBossStartEvent());
            }
            else
            {
                // The fade-in is issued further down by this code, only after the player has
                // landed and the priests have been put into their wait state.
                Finder.GetManager<SequenceManager>().manualFadeIn = true;
                var checker = this.m_PlayerController.GetComponent<GroundChecker>();
                yield return null;
                yield return new WaitUntil(() => checker.isGround);

                var cameraDelegateController = this.m_PlayerController.GetComponent<DelegatableControl>();
                // Control is delegated and released within one frame, since no yield lies between
                // them, and only the priest setup and FadeIn call run in between.
                cameraDelegateController.delegated = true;

                foreach (var priest in this.m_PriestInsArray)
                {
                    priest.StartEventWait();
                }

                Finder.GetManager<TransitionManager>().FadeIn();
                cameraDelegateController.delegated = false;
            }

        // AddTo ties each subscription to this GameObject, so they are disposed when it is
        // destroyed.
        foreach (var priestIns in m_PriestInsArray)
		{
                    priestIns.SetCounter(this);

                    priestIns.GetComponent<DeadAction>().isDiedUxProp
                             .Where(isDead => isDead)
                             .Subscribe(_ =>
                             {
                                 // Mathf.Max keeps the count at 0 when priests respawned earlier
                                 // die after it reached 0; only while the count stays above 0 is
                                 // the dying priest respawned.
                                 RemainPriestNum = Mathf.Max(RemainPriestNum - 1, 0);
                                 if (RemainPriestNum > 0)
                                 {
                                     priestIns.Respawn();
                                 }
                             }).AddTo(this.gameObject);

                    // Heads are counted up when created and down when they die, so the end check
                    // keeps waiting for live heads even after every priest is done.
                    priestIns.m_OnGenerateInsHead.Subscribe(head =>
                    {
                        ++InsHeadCounter;
                        head.GetComponent<DeadAction>().isDiedUxProp
                            .Where(isDead => isDead)
                            .Subscribe(_ => { --InsHeadCounter; })
                            .AddTo(this.gameObject);
                    }).AddTo(this.gameObject);
        }

		StartAllPriest();
                // The end test must pass on two consecutive frames. Any failing frame resets
                // frameCount to 2, so the loop exits only after two frames in a row with all
                // priests done and no live heads.
                int frameCount = 2;
                do
                {
                    yield return null;
                    --frameCount;

                    bool allEnd = true;
                    int index = 0;
                    while(index < m_PriestInsArray.Length)
                    {
                        if(!m_PriestInsArray[index].IsEndOrder)
                        {
                            allEnd = false;
                            break;
                        }
                        ++index;
                    }
                    if (InsHeadCounter > 0) allEnd = false;

                    if (!allEnd) frameCount = 2;
                } while (frameCount > 0);//最低2フレームは待つ
                Debug.Log("全て死んだ");

                // Jump speeds are stored at 80% of their values at this moment, and LateUpdate
                // applies them only once the elevator moves down.
                yield return new WaitForSeconds(this.m_EndWaitTime);
                this.m_ElevatorAnim.Play(this.m_ElevatorAnimState);
                this.m_AnimatorPositionY = this.m_ElevatorAnim.transform.position.y;
                this.m_IsStartFollowElevator = true;
                this.m_JumpSpeedInit = this.m_PlayerControler.jumpSpeedInit * 0.8f;
                this.m_JumpSpeedSustain = this.m_PlayerControler.jumpSpeedSustain * 0.8f;
        }

        /// <summary>ボスバトル開始イベント実行</summary>
        private IEnumerator ExecBossStartEvent()
        {
            var plyDelegate = m_PlayerController.GetComponent<DelegatableControl>();
            plyDelegate.delegated = true;
            yield return new WaitForSeconds(this.m_BeforeEventTime);
            for (int index = 0; index < this.m_PriestInsArray.Length; index++)
            {
                if (index != 0)
                {
                    yield return new WaitForSeconds(this.m_WaitNextPriest);
                }
                this.m_PriestInsArray[index].EnterForEvent();
            }

            //全員が入場し終わるまで待つ
            yield return new WaitUntil(()=>{
                // Waits until no priest is still entering; an empty array passes at once.
                return this.m_PriestInsArray.Count(priest=>!priest.IsEndEnterEvent)==0;
            });

            yield return new WaitForSeconds(this.m_WaitBeforeBattle);
            // The flag is written only after the whole intro and the pre-battle wait, so leaving
            // the scene earlier replays the intro next time.
            Finder.GetManager<DataManager>().StageHash.SetBool(HashConst.StageBoolConst.ID.END_BOSS_EVENT, true);
            plyDelegate.delegated = false;
        }


        /// <summary>
        /// Same carrying rule as Laboratory1: a grounded player moves by the elevator's height
        /// change since the last frame.
        /// </summary>
        private void LateUpdate()
	{
		if (!m_IsStartFollowElevator)
		{
			return;
		}

		var moveY = m_ElevatorAnim.transform.position.y - m_AnimatorPositionY;
		if (moveY < 0f)
		{
			m_PlayerControler.jumpSpeedInit = m_JumpSpeedInit;
			m_PlayerControler.jumpSpeedSustain = m_JumpSpeedSustain;
		}
		if (!m_PlayerControler.GetComponent<JumpAction>().isJumping)
		{
			m_PlayerControler.transform.Translate(0f, moveY, 0f);
		}

		m_AnimatorPositionY = m_ElevatorAnim.transform.position.y;
	}

	/// <summary>
	/// Sorting by hashes of fresh GUIDs shuffles the wait times on each run. For example, times {1,
	/// 2, 3} with four priests give the first three a shuffled time each and the fourth 0.
	/// </summary>
	private void StartAllPriest()
	{
		// 開始時間をシャッフルして割り当てる
		var waitTimes = m_InitWaitTimeArray.OrderBy(_ => System.Guid.NewGuid().GetHashCode()).ToArray();
		for (int i = 0; i < m_PriestInsArray.Length; i++)
		{
			float waitTime = 0f;
			if (i < waitTimes.Length)
			{
				waitTime = waitTimes[i];
			}
			m_PriestInsArray[i].StartBattle(waitTime);
		}
	}

	#endregion
}
