/*
 * Runs an area picker inside a map entry. Setup binds each name in m_AreaArray to a point and a
 * thumbnail found by one-based child names. The coroutine then moves a selection index with
 * horizontal input until Attack confirms or Jump cancels. Setup and an assigned selectCursor are
 * needed before the coroutine runs, and callers read isDicide and currentScene after it ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;     

/*
	AreaSelect.cs
*/
public class AreaSelect : MonoBehaviour {

	[LabelText("エリアリスト")]
	public string[] m_AreaArray;

	Transform[] m_AreaPointArray;
	CanvasGroup[] m_ThumbnailArray;

	public StageSelectCursor selectCursor {
		get;
		set;
	}

	InputManager inputManager;

	int m_CurrentIndex;

	public bool isDicide{
		get;
		private set;
	}

	public string currentScene {
		get {
			return m_AreaArray[m_CurrentIndex];
		}
	}

	public void Setup() {
		var pointList = transform.Find("AreaPointList");
		var thumbnailGroup = transform.Find("ThumbnailGroup");

		m_AreaPointArray = new Transform[m_AreaArray.Length];
		m_ThumbnailArray = new CanvasGroup[m_AreaArray.Length];
		for(var i = 0 ; i < m_AreaArray.Length ; i++) {
			// Index 0 maps to "Area1" and "Area1Thumbnail", so child names must run from 1 to the
			// array length.
			m_AreaPointArray[i] = pointList.Find( string.Format("Area{0}",i+1) );
			m_ThumbnailArray[i] = thumbnailGroup.Find( string.Format("Area{0}Thumbnail",i+1) ).GetComponent<CanvasGroup>();
			m_ThumbnailArray[i].gameObject.SetActive(true);
		}

		this.inputManager = Finder.GetManager<InputManager>();
	}

	public IEnumerator _AreaSelectCoroutine () {
		isDicide = false;

		float beforeAxis = 0;

		_ActiveThumbnail(m_CurrentIndex);
		_SetCursor(m_CurrentIndex);
		yield return null;

		var animator = GetComponent<Animator>();
		animator.Play("AreaSelect");

		yield return new WaitForSeconds(0.5f);

		while(true) {
			var axis = this.inputManager.GetAxisRaw(TypeAxis.Horizontal);

			// Steps only when the raw axis value changes, so holding a direction moves one entry;
			// returning to 0 counts as a change but moves nothing.
			if( beforeAxis != axis) {

				if( axis < 0f ) {
					m_CurrentIndex--;
				}

				if( axis > 0f ) {
					m_CurrentIndex++;
				}

				// Wraps at both ends: with 3 areas, right from index 2 goes to 0 and left from 0
				// goes to 2.
				if(m_CurrentIndex >= m_AreaArray.Length ) {
					m_CurrentIndex = 0;
				}

				if( m_CurrentIndex < 0) {
					m_CurrentIndex = m_AreaArray.Length - 1;
				}

				beforeAxis = axis;

				_ActiveThumbnail(m_CurrentIndex);
				_SetCursor(m_CurrentIndex);
			}

			if( this.inputManager.GetButtonDown( InputValue.Attack ) ) {
				isDicide = true;
				break;
			}

			if( this.inputManager.GetButtonDown( InputValue.Jump ) ) {
				isDicide = false;
				break;
			}

			yield return null;
		}

	}

	void _ActiveThumbnail(int index) {
		for(var i = 0; i < m_ThumbnailArray.Length;i++) {
			m_ThumbnailArray[i].alpha = (i == index)? 1 : 0;
		}
	}

	void _SetCursor(int index){
		var position = selectCursor.transform.position;
		position.x = m_AreaPointArray[m_CurrentIndex].position.x;
		position.y = m_AreaPointArray[m_CurrentIndex].position.y;

		selectCursor.transform.position = position;
	}
}
