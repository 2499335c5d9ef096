/*
 * Moves this object's local position each frame from the raw input axis, scaled by m_Speed and
 * frame time, and keeps it inside a box centred on the position captured in Awake. stopCursor
 * halts movement, and SetInitialPosition puts the cursor back on that captured spot.
 */
using UnityEngine;
using Sirenix.OdinInspector;     

/*
	StageSelectCursor.cs
	マップ選択のカーソル(方向入力で本の上を動く)
*/
public class StageSelectCursor : MonoBehaviour {

	[LabelText("移動速度")]
	public float m_Speed = 4f;

	[LabelText("移動範囲(初期位置からの半径)")]
	public Vector2 m_MoveRange = new Vector2(8f, 5f);

	/*
		ステージとの接触判定
	*/
	public Collider2D cursorCollider {
		get;
		private set;
	}

	/*
		入力による移動を止める
	*/
	public bool stopCursor {
		get;
		set;
	}

	InputManager inputManager;
	Vector3      m_InitialLocalPosition;

	void Awake() {
		cursorCollider = GetComponent<Collider2D>();
		m_InitialLocalPosition = transform.localPosition;
	}

	/*
		本を開いたときの位置に戻す
	*/
	public void SetInitialPosition() {
		transform.localPosition = m_InitialLocalPosition;
	}

	void Update() {
		if( stopCursor ) {
			return;
		}

		// The input manager is looked up lazily, and frames are skipped until it exists.
		if( inputManager == null ) {
			inputManager = Finder.GetManager<InputManager>();
			if( inputManager == null ) {
				return;
			}
		}

		var axis = inputManager.GetAxisRawVec();
		if( axis == Vector2.zero ) {
			return;
		}

		var position = transform.localPosition;
		position.x += axis.x * m_Speed * Time.deltaTime;
		position.y += axis.y * m_Speed * Time.deltaTime;
		// Each axis is clamped separately, so with a starting x of 0 and m_MoveRange.x of 8 the
		// cursor stays between -8 and 8; the allowed area is a rectangle.
		position.x = Mathf.Clamp(position.x, m_InitialLocalPosition.x - m_MoveRange.x, m_InitialLocalPosition.x + m_MoveRange.x);
		position.y = Mathf.Clamp(position.y, m_InitialLocalPosition.y - m_MoveRange.y, m_InitialLocalPosition.y + m_MoveRange.y);
		transform.localPosition = position;
	}
}
