/*
 * Prepares the home room once the managers report setup done. It turns on the main UI canvas,
 * saves the data so far and caches the input manager. It then launches Setup, which only starts
 * InGame. Both coroutines finish in their first step, so after the save nothing further happens
 * here.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using Sirenix.OdinInspector;

/***************************************************
 * @brief 自室
 * ゲーム開始直後の制御をするクラス
 * 自室に配置する
 ****************************************************/
public class Home : MonoBehaviour, ISequenceObserver
{
//---------------------------------------------------
// フィールド
//---------------------------------------------------
	/********************************
	 * 入力系マネージャ
	 ********************************/
	 private InputManager m_InputManager;

//---------------------------------------------------
// externメソッド
//---------------------------------------------------

	/********************************
	 * 準備終了通知
	 ********************************/
	public void NotifyManagerSetupEnded()
	{
		//Uiメイン、キャンバスの表示をオンにする
		{
			var ui = Finder.GetManager<UIManager>();
			// The Canvas is looked up with GetComponent on UiMain and used without a check, so
			// UiMain needs a Canvas component.
			ui.UiMain.GetComponent<Canvas>().enabled = true;
		}

		//ここまでの実行結果をセーブする
		Finder.GetManager<DataManager>().Save();

		//入力系マネージャを取得
		m_InputManager = Finder.GetManager<InputManager>();

		//初期化
		StartCoroutine(Setup());
	}

//---------------------------------------------------
// メソッド
//---------------------------------------------------

	/********************************
	 * セットアップコルーチン間
	 ********************************/
	private IEnumerator Setup()
	{
		// InGame is started as its own coroutine and not awaited, so Setup ends at once whatever
		// InGame does.
		StartCoroutine(InGame());

		yield break;
	}

	/********************************
	 * ゲーム進行コルーチン
	 ********************************/
	private IEnumerator InGame()
	{
		yield break;
	}
}
