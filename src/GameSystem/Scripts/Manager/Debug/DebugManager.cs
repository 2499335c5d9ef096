/*
 * A debug manager whose switches are all fixed off: the no-damage and unlimited-arrow properties
 * return false and GetCallMode always returns None. Awake hides the explanation panel and caches
 * the Animator and the DamageManager. Its scene setup counts as finished as soon as
 * OnNewSceneStart runs.
 */
using UnityEngine;
using NORROVIO.Global;
using NORROVIO.StateMachine;
using UnityEngine.UI;

//デバッグ中はこれだけ置いときゃOKってくらいなものをつくる
public class DebugManager : ManagerBase
{
	public enum CallMode
	{
		None,
		PlayerDie,
		PlayerHinshi,
		AllDie,
		Heal,
		EnemyDamage,
		Reload,
	}

	private Animator		animator;
	public  Text			text;

	public  GameObject		explainPanel;

	public  Canvas			canvas;

	private DamageManager	damageManager{get; set;}
	
	bool					endNewSceneSetup{get;set;}

	CallMode				callMode{get;set;}

	public bool isNoDamageMode { get{ return false;}}

	// アイテム無限フラグ
	public bool unlimitedArrow{ get{ return false;}}

	void Awake()
	{
		animator = GetComponent<Animator>();
		explainPanel.SetActive( false );

		damageManager = Finder.GetManager<DamageManager>();
	}
	
	//-----------------------------------------------------
	// ManagerBase
	//-----------------------------------------------------
	public override bool GetEndNewSceneSetup()
	{
		return endNewSceneSetup;
	}

	/// <summary>
	/// Setting the flag here lets GetEndNewSceneSetup report this manager as ready for the new
	/// scene.
	/// </summary>
	protected override void OnNewSceneStart()
	{
		endNewSceneSetup = true;
	}

	protected override void OnBeforeLoadScene()
	{
	}

	public CallMode	GetCallMode()
	{
		return CallMode.None;
	}

	/// <summary>
	/// Returns the off label for false and the on label for true.
	/// </summary>
	private string _OnOff( bool onoff )
	{
		if( !onoff )
		{
			return "オフ";
		}
		return "オン";
	}

	void Update()
	{
	}	
}
