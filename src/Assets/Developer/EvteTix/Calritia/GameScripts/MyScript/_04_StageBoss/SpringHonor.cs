/*
 * Runs the boss as a coroutine state machine: _SetState stops every coroutine on this component
 * and starts the one for the new state, and most states end by calling _SetState again. The first
 * cycle is guarded with reduced damage and ends with guard_end; later cycles loop through Wait,
 * Tentacle and GuardMode. Tentacles report through isAchieveEatingProp, which switches to
 * TentacleEating, and StartEatingDead turns that into an instant kill when a tentacle holds the
 * player. Death stops the seed generator and the tentacles before the shared clear sequence.
 */
using System.Collections;
using UnityEngine;
using UniRx;
using Sirenix.OdinInspector;

/// <summary>
/// ボスギミック
/// </summary>
public class SpringHonor : EnemyBase
{
	public enum State
	{
		Wait,					//	棘をガードしてるときの待機
		Tentacle,				//	ガードしていないときのトリガーエリア化、または棘
		TentacleEating,			//	食われた
		EatingDead,				//	触手に喰われた時殺す
		GuardMode,				//	ガードしている時
		Dead,					//	死亡時にいろいろ
	}

	[LabelText("待機時間")]
	public float m_WaitTime;
	[LabelText("触手達")]
	public SpringTenta[] m_SpringTentaArray;
	[LabelText("触手間隔")]
	public float m_TentacleInterval;
	[LabelText("触手中心最小")]
	public Transform		m_SearchRangeMin;
	[LabelText("触手中心最大")]
	public Transform		m_SearchRangeMax;
	[LabelText("食事ポイント")]
	public Transform		m_EatingPoint;
	[LabelText("触手死亡時の立ち絵")]
	public Sprite m_TentaSprite;
	[LabelText("ガードする前の待ち時間")]
	public float m_BeforeGuardWait;
	[LabelText("種発生器")]
	public SeedGenerator m_SeedGenerator;
	[LabelText("ガード時間")]
	public float m_GuardTime;
	[LabelText("ガード終了後待ち時間")]
	public float m_GuardEndTime;
	[LabelText("ガード中のダメージ軽減率")]
	public float m_DamageRate;
	[LabelText("BGM")]
	public AudioClip m_BGM;


	private State m_State;
	/// <summary>
	/// Set while the weak-point animation plays; Wait and Tentacle wait on it before moving on.
	/// </summary>
	private bool m_IsDamaged;
	/// <summary>
	/// True until the opening guarded tentacle attack finishes; while set, it blocks damage
	/// reactions and skips tentacle positioning.
	/// </summary>
	private	bool m_IsFirstAttack;



	protected override void SetupAll()
	{
		base.SetupAll();

		Finder.GetManager<SoundManager>().PlaySE(SOUND_TYPE.BGM, m_BGM);

		for (int i = 0; i < m_SpringTentaArray.Length; ++i)
		{
			m_SpringTentaArray[i].EatingPosX = m_EatingPoint.position.x;
			m_SpringTentaArray[i].isAchieveEatingProp.Subscribe(_ => {
				_SetState(State.TentacleEating);
			});
		}

		m_DeadAction.isDiedUxProp
			.Where(isDead => isDead)
			.Subscribe(_ => {
				_SetState(State.Dead);
			});

		// Reacts only after the opening attack and only in Wait or Tentacle, so hits during guard,
		// eating or death play no weak-point animation.
		m_DamagedAction
			.isDamagedUxProp
			.Where(isDamaged => isDamaged)
			.Where(_ => !m_IsFirstAttack)
			.Where(_ => m_State == State.Wait || m_State == State.Tentacle)
			.Subscribe(_ => {
				StartCoroutine(_DamagedAnimation());
				m_IsDamaged = true;
			});

		// Disabled so that no seeds fall until GuardMode enables it.
		m_SeedGenerator.enabled = false;
		m_IsFirstAttack = true;

		_SetState(State.Wait);
	}

	public override void Update()
	{
		base.Update();

		if (!IsSetupComplete)
		{
			return;
		}
	}
	
	private void _SetState(State inState)
	{
		// This also cancels a running _DamagedAnimation, since that is a coroutine on the same
		// component.
		StopAllCoroutines();

		m_State = inState;
		switch (inState)
		{
		case State.Wait:
			StartCoroutine(_Wait());
			break;
		case State.Tentacle:
			StartCoroutine(_Tentacle());
			break;
		case State.TentacleEating:
			StartCoroutine(_TentacleEating());
			break;
		case State.EatingDead:
			StartCoroutine(_EatingDead());
			break;
		case State.GuardMode:
			StartCoroutine(_GuardMode());
			break;
		case State.Dead:
			StartCoroutine(_Dead());
			break;
		}
	}

	private IEnumerator _DamagedAnimation()
	{
		m_Animator.Play("week_point", 0, 0);
		yield return null;
		yield return new WaitWhile(() => m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f);
		m_Animator.Play("stay", 0, 0);
		m_IsDamaged = false;
	}

	private IEnumerator _Wait()
	{
		// On the first attack the boss guards with reduced damage. On a stage's first entry it
		// also waits until the UI background animation is half done before the tentacles start.
		if (m_IsFirstAttack)
		{
			var uiManager = Finder.GetManager<UIManager>();
			var sequenceManager = Finder.GetManager<SequenceManager>();
			m_Animator.Play("guard", 0, 0);
			m_DamagedAction.damageRate = m_DamageRate;
			if (sequenceManager.firstInStage)
			{
				yield return new WaitWhile(() => uiManager.AnimatorBg.GetCurrentAnimatorStateInfo(0).normalizedTime < 0.5f);
			}
		}
		else
		{
			m_Animator.Play("stay", 0, 0);
			yield return new WaitForSeconds(m_WaitTime);
			yield return new WaitWhile(() => m_IsDamaged);
		}

		_SetState(State.Tentacle);
	}

	private IEnumerator _Tentacle()
	{
		if (!m_IsFirstAttack)
		{
			// Lines the tentacles up around the player, centred on the middle index. Example: 5
			// tentacles, interval 2 and the player at 10 give base_index 2 and positions 6, 8, 10,
			// 12, 14. A slot left of m_SearchRangeMin moves to 10 + 3×2 = 16, and one right of
			// m_SearchRangeMax moves to 10 − 6 = 4.
			var playerX = m_PlayerBody.transform.position.x;
			var startX = playerX;
			var base_index = m_SpringTentaArray.Length / 2;
			startX -= (base_index) * m_TentacleInterval;
			for (int i = 0; i < m_SpringTentaArray.Length; ++i)
			{
				var newX = startX;
				if (startX < m_SearchRangeMin.position.x)
				{
					newX = playerX;
					newX += (base_index + 1) * m_TentacleInterval;
				}
				else if (m_SearchRangeMax.position.x < startX)
				{
					newX = playerX;
					newX -= (base_index + 1) * m_TentacleInterval;
				}

				m_SpringTentaArray[i].SetX(newX);

				startX += m_TentacleInterval;
			}
		}
		// One frame passes before the tentacles start, then the loop waits until every tentacle
		// reports IsWait again.
		yield return null;
		for (int i = 0; i < m_SpringTentaArray.Length; ++i)
		{
			m_SpringTentaArray[i].StartTenta();
		}
		while (true)
		{
			var breakFlag = true;
			for (int i = 0; i < m_SpringTentaArray.Length; ++i)
			{
				if (!m_SpringTentaArray[i].IsWait)
				{
					breakFlag = false;
				}
			}
			if (breakFlag)
			{
				break;
			}
			yield return null;
		}
		// The first attack ends by dropping the guard and restoring full damage, then returns to
		// Wait without entering GuardMode.
		if (m_IsFirstAttack)
		{
			m_Animator.Play("guard_end", 0, 0);
			yield return null;
			yield return new WaitWhile(() => m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f);
			m_IsFirstAttack = false;
			m_DamagedAction.damageRate = 1.0f;
			_SetState(State.Wait);
		}
		else
		{
			yield return new WaitForSeconds(m_BeforeGuardWait);
			yield return new WaitWhile(() => m_IsDamaged);
			_SetState(State.GuardMode);
		}
	}

	private IEnumerator _TentacleEating()
	{
		m_Animator.Play("melee_attack", 0, 0);
		yield return null;
		yield return new WaitWhile(() => m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f);
		_SetState(State.GuardMode);
	}

	//	食われた場合は即死
	private IEnumerator _EatingDead()
	{
		// Fades out the BGM, marks the death as definite and releases every holding tentacle.
		// After the eating animations it sets the dead-screen sprite and raises game over one
		// second later.
		var playerManager = Finder.GetManager<PlayerManager>();
		var damageManager = Finder.GetManager<DamageManager>();
		Finder.GetManager<SoundManager>().FadeOutBGM(2.0f);

		Finder.GetManager<SequenceManager>().SetDefiniteDead();

		m_Animator.Play("melee_attack_hit", 0, 0);
		for (int i = 0; i < m_SpringTentaArray.Length; ++i)
		{
			if (m_SpringTentaArray[i].IsHold)
			{
				m_SpringTentaArray[i].EndTenta();
			}
		}
		yield return null;
		yield return new WaitWhile(() => m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f);

		damageManager.MustDie().deadUI_Sprite = m_TentaSprite;
		playerManager.deadUI_Sprite = m_TentaSprite;
		Finder.GetManager<UIManager>().SetDeadUI(true);
		m_Animator.Play("melee_attack_hit2", 0, 0);
		yield return new WaitForSeconds(1.0f);

		playerManager.RiseGameOver();
	}

	private IEnumerator _GuardMode()
	{
		// Damage is reduced for the whole guard. Seeds fall only for m_GuardTime, then the boss
		// waits m_GuardEndTime before dropping the guard and restoring damage rate 1.
		m_DamagedAction.damageRate = m_DamageRate;
		m_Animator.Play("guard_start", 0, 0);
		yield return null;
		yield return new WaitWhile(() => m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f);

		m_SeedGenerator.enabled = true;
		yield return new WaitForSeconds(m_GuardTime);
		m_SeedGenerator.enabled = false;

		yield return new WaitForSeconds(m_GuardEndTime);

		m_Animator.Play("guard_end", 0, 0);
		yield return null;
		yield return new WaitWhile(() => m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f);

		m_DamagedAction.damageRate = 1.0f;
		_SetState(State.Wait);
	}

	private IEnumerator _Dead()
	{
		m_SeedGenerator.enabled = false;
		for (int i = 0; i < m_SpringTentaArray.Length; ++i)
		{
			m_SpringTentaArray[i].ForceEndTenta();
		}
		yield return StartCoroutine(CommonClear(m_Animator, "dead", FlagID.ClearDeepForest));
	}

	//	SendMessage
	public void StartEatingDead()
	{
		// Acts only while in TentacleEating and when at least one tentacle is in Hold; otherwise
		// the call is ignored.
		if (m_State != State.TentacleEating)
		{
			return;
		}
		var isHold = false;
		for (int i = 0; i < m_SpringTentaArray.Length; ++i)
		{
			if (m_SpringTentaArray[i].IsHold)
			{
				isHold = true;
			}
		}

		if (isHold)
		{
			_SetState(State.EatingDead);
		}
	}
}
