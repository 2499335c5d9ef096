/*
 * Represents one selectable stage icon on the map. SetUp reads save flags to decide visibility and
 * cleared state, then tints the icon with colors that must be assigned beforehand. It also caches
 * the icon's collider and prepares an optional AreaSelect.
 */
using UnityEngine;
using UnityEngine.UI;
using Sirenix.OdinInspector;     

/*
	MapStage.cs
*/
public class MapStage : MonoBehaviour {

	[LabelText("シーンチェンジ先")]
	public string StageName;

	[LabelText("クリアフラグ")]
	public FlagID m_ClearFlag;

	[LabelText("解放フラグ")]
	public FlagID m_OpenFlag;

	[LabelText("エリア選択")]
	public GameObject m_AreaObject;

	/*
		クリア済みの色
	*/
	public Color clearColor {
		get;
		set;
	}

	/*
		未クリアの色
	*/
	public Color noClearColor {
		get;
		set;
	}
	/*
		MapColliders
	*/
	public Collider2D mapCollider {
		get;
		private set;
	}

	/*
		クリア済みかどうか
	 */
	public bool isClear{
		get;
		set;
	}

	/*
		解放済みかどうか
	*/
	public bool isOpen{
		get;
		set;
	}

	public CanvasGroup nameCanvasGroup;

	public AreaSelect areaSelect;

	/* ======================================
		Initialize処理
	*/
	public void SetUp() {

		// 名前を非表示
		DispName(false);


		var dataManager = Finder.GetManager<DataManager>();
		var saveData = dataManager.saveData;

		// 解放フラグを確認して表示を切り替える
		this.isOpen = (m_OpenFlag == FlagID.None || saveData.IsFlag(m_OpenFlag));
		// A stage whose m_OpenFlag is FlagID.None counts as open; a closed stage deactivates its
		// whole GameObject.
		this.gameObject.SetActive(this.isOpen);

		// クリア状態を確認
		this.isClear = saveData.IsFlag(m_ClearFlag);

		// アイコン色とColliderを設定
		GetComponent<Image>().color = this.isClear? clearColor : noClearColor;
		this.mapCollider = GetComponent<Collider2D>();
		// AreaSelect
		if( m_AreaObject != null ) {
			areaSelect = m_AreaObject.GetComponent<AreaSelect>();
			areaSelect.Setup();
		}
	}

	/* ============================
		名前の表示・非表示切り替え
	 */
	public void DispName(bool disp) {
		// Uses alpha rather than SetActive, so the name object stays active while hidden.
		nameCanvasGroup.alpha = disp? 1 : 0;
	}
}
