/*
 * Scene-spanning manager that exposes the player's HP, stamina, death, damage and bind state by
 * caching components from the object tagged Player at each in-game scene start. Just before a
 * scene load, OnBeforeLoadScene records current HP and stamina unless a game over was raised. The
 * following OnNewSceneStart clears the game-over flags, re-finds the player and writes those
 * recorded values into the new HP and stamina components. GetEndNewSceneSetup reports false from
 * the start of in-game setup until the player is found, and while a component is not cached the
 * getters return fixed defaults.
 */
using UnityEngine;
using Sirenix.OdinInspector;

public class PlayerManager : ManagerBase
{
    #region 変数

	/// <summary>
	/// プレイヤのゲームオブジェクト(　used only deviceLayout  )
	/// </summary>
	private PlayerControler _playerControler = null;
    /// <summary>
    /// Components cached from the player object by _Reset; null until an in-game scene has found
    /// them, which the private getters check before use.
    /// </summary>
    private DeadAction _deadAction = null;
    private DamagedAction _damagedAction = null;
	private BindedAction _bindedAction = null;
    private HP_Status _hpStatus = null;
    private Stamina_Status _staminaStatus = null;

    /// <summary>
    /// Carry-over state set by OnBeforeLoadScene and consumed once by _Reset; -1 in the HP or
    /// stamina slot means no component existed, so that value is left as the new scene sets it.
    /// </summary>
    private bool _takeoverStatus;
    private int _trasitionTmpHP;
    private int _trasitionTmpStamina;

    [SerializeField]
    [LabelText("プレイヤーのアニメ参照(読み込み後さし変わります)")]
    public RuntimeAnimatorController m_PlayerAnimationController;
    #endregion 変数


    #region プロパティ

    /// <summary>
    /// Thresholds on hpRate used by hpState: above HP_Y_StartRate is Green, above HP_R_StartRate is
    /// Yellow, otherwise Red.
    /// </summary>
    public float HP_Y_StartRate;
    public float HP_R_StartRate;
    
    /// <summary>
    /// Receives the inspector controller in Start, after which the serialized field is set to null.
    /// </summary>
    private RuntimeAnimatorController AnimatorController
    {
        get;
        set;
    }

    /// <summary>
    /// 死亡しているかどうか
    /// </summary>
    public bool isDied
    {
        get
        {
            return _IsDead();
        }
    }

    /// <summary>
    /// ダメージ状態かどうか
    /// </summary>
    public bool isDamaged
    {
        get
        {
            return _IsDamaged();
        }
    }


    public float hpRate
    {
        get
        {
            return _GetHPRate();
        }
    }

    public float staminaRate
    {
        get
        {
            return _GetStaminaRate();
        }
    }

    public int stamina
    {
        get { return _GetStamina(); }
    }

    /// <summary>
    /// プレイヤの制御クラスを取得する
    /// </summary>
    public PlayerControler playerControler
    {
        get
        {
            return _playerControler;
        }
    }

    public PlayerHP_State hpState
    {
        get
        {
            // Example with HP_Y_StartRate 0.5 and HP_R_StartRate 0.2: rate 0.6 gives Green, 0.3
            // gives Yellow, and exactly 0.2 gives Red because both comparisons are strict.
            var fValue = hpRate;
            if(fValue > HP_Y_StartRate)
            {
                return PlayerHP_State.Green;
            }else if(fValue > HP_R_StartRate){
                return PlayerHP_State.Yellow;
            }

            return PlayerHP_State.Red;
        }
    }

    public string deadUI_AnimationName
    {
        get;
        set;
    }

    public Sprite deadUI_Sprite
    {
        get;
        set;
    }

    /// <summary> 基本的にダメージ系は、この値を更新して指定紅Color時間足止めしてDead状態に移行する </summary>
    public bool stateDead
    {
        get;
        set;
    }


    /// <summary>
    /// ゲームオーバー相当の状態であるかどうかを取得する
    /// </summary>
    public bool isGameOver
    {
        get;private set;
    }


    /// <summary> ゲームオーバーだけどゲームオーバー音を鳴らさないやつ </summary>
    public bool IsSilentGameOver
    {
        get;
        private set;
    }

    /// <summary> 食事演出が適用が　されるかどうか # 合成素材化比と関係ない </summary>
    public bool applyEatAnimation
    {
        get;
        set;
    }

    /// <summary>
    /// Backing flag for GetEndNewSceneSetup; stays false if an in-game scene start finds no
    /// Player-tagged object.
    /// </summary>
    private bool endNewSceneSetup { get; set; }


    /// <summary>
    /// バインド状態フラグ
    /// </summary>
	public bool isBinded
	{
		get
		{
			if(_bindedAction == null)
			{
				return false;
			}
			return _bindedAction.isBinded;
		}
	}

    #endregion プロパティ


    #region プロパティ静的メソッド

    /// <summary>
    /// シーンのセットアップが終了したかどうかを取得する
    /// </summary>
    /// <returns></returns>
    public override bool GetEndNewSceneSetup()
    {
        return endNewSceneSetup;
    }

    #endregion　プロパ静的メソッド




    #region メソッド

    public void Start()
    {
        // Moves the controller into the private property and clears the public field, so later
        // reads go through AnimatorController.
        AnimatorController = m_PlayerAnimationController;
        m_PlayerAnimationController = null;
    }

    protected override void OnBeforeLoadScene()
    {
        //ステータスの引継ぎ
        if(!this.isGameOver && !IsSilentGameOver)
        {
            // Only reached without a game over (normal or silent), so after one no values are
            // carried into the next scene.
            _takeoverStatus = true;
            _trasitionTmpHP = _hpStatus != null ? _hpStatus.hp : -1;
            _trasitionTmpStamina = _staminaStatus != null ? _staminaStatus.stamina : -1;
        }
    }

	protected override void OnNewSceneStart()
	{
        base.OnNewSceneStart();
        // Outside gameplay scenes setup is reported done at once and the controller reference is
        // dropped.
        if(!sceneBehaviour.inGame)
		{
			endNewSceneSetup = true;
			_playerControler = null;
            return;
		}

        // stateDead is cleared only after a game over; the flags are reset below, after this check
        // still sees the previous scene's values.
        if(isGameOver || IsSilentGameOver)
        {
            stateDead = false;
        }

        endNewSceneSetup = false;

		isGameOver = false;
        IsSilentGameOver = false;

        applyEatAnimation = false;

        _Reset();
	}

    private void _Reset()
	{
        // Returning here leaves endNewSceneSetup false, so code waiting on GetEndNewSceneSetup
        // keeps waiting.
        var playerObject = GameObject.FindGameObjectWithTag("Player");
        if(playerObject == null)
        {
            return;
        }

		_playerControler = playerObject.GetComponent<PlayerControler>();
        _deadAction = _playerControler.GetComponent<DeadAction>();
        _damagedAction = _playerControler.GetComponent<DamagedAction>();
		_bindedAction = _playerControler.GetComponent<BindedAction>();

        Debug.Log("animatorの名前は : " + _playerControler.animator.runtimeAnimatorController.name);

        _hpStatus = _playerControler.GetComponent<HP_Status>();
        _staminaStatus = _playerControler.GetComponent<Stamina_Status>();
        deadUI_AnimationName = string.Empty;
        deadUI_Sprite = null;

        // Consumes the carry-over once; -1 values recorded by OnBeforeLoadScene are skipped.
        if(_takeoverStatus)
        {
            _takeoverStatus = false;
            if(_trasitionTmpHP >= 0)
            {
                _hpStatus.hp = _trasitionTmpHP;
            }

            if(_trasitionTmpStamina >= 0)
            {
                _staminaStatus.stamina = _trasitionTmpStamina;
            }
        }
        
        endNewSceneSetup = true;
	}

    public bool HasBadStatus()
    {
        return playerControler.additiveStatus != null;
    }

    public AdditiveStatus GetAdditiveStatus()
    {
        if(playerControler == null) return null;
        return playerControler.additiveStatus;
    }

	private void Update()
	{
		if(_playerControler == null)
		{ 
			return;
		}

	}


    public void RiseGameOver()
    {
        isGameOver = true;
    }

    public void RiseSilentGameOver()
    {
        IsSilentGameOver = true;
    }

    private bool _IsDead()
    {
        if(_deadAction == null)
        {
            return false;
        }

        return _deadAction.isDied;
    }

    private bool _IsDamaged()
    {
        if(_damagedAction == null)
        {
            return false;
        }

        return _damagedAction.isDamaged;
    }

    private float _GetHPRate()
    {
        if(_hpStatus == null)
        {
            // Without an HP component this returns 100, so hpState compares 100 against the
            // thresholds.
            return 100.0f;
        }

        return _hpStatus.rate;
    }

    private int _GetStamina()
    {
        if(_staminaStatus == null)
        {
            return 0;
        }

        return _staminaStatus.stamina;
    }

    private float _GetStaminaRate()
    {
        if(_staminaStatus == null)
        {
            return 1.0f;
        }

        return _staminaStatus.rate;
    }

    public void SupplyStamina(int num)
    {
        if (_staminaStatus == null)
        {
            return;
        }

        _staminaStatus.SupplyStamina(num);   
    }

    /// <summary>
    /// Refills stamina and HP only when both components exist; if either is missing, neither is
    /// touched.
    /// </summary>
    public void Resume()
    {
        if(_staminaStatus == null)
        {
            return;
        }

        if(_hpStatus == null)
        {
            return;
        }

        _staminaStatus.ResumeStamina();
        _hpStatus.ResetHP();
    }

    #endregion メソッド

}
