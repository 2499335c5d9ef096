/*
 * Runs the screen transition overlay. An Animator on this object plays the "in", "out", "loading"
 * and "load_end" states, while a flash tints the panel directly using a FlashParam (color plus
 * three durations). During a flash the Animator is disabled and a coroutine writes the panel alpha
 * each frame. At the end it restores the default color at zero alpha, re-enables the Animator and
 * the loading text, and clears m_FlashParam. isPlayingAnimation is true during a flash or until
 * the current Animator state reaches its end.
 */
using Sirenix.OdinInspector;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace NORROVIO_UI
{
	/// <summary>
	/// パネル制御
	/// </summary>
	[System.Serializable]
	public class FlashParam
	{
		/// <summary>
		/// パネルの色
		/// </summary>
		[SerializeField, LabelText("色")]
		public Color m_Color;

		/// <summary>
		/// パネルが表示され切るまでの時間
		/// </summary>
		[SerializeField, LabelText("フェードアウト時間")]
		public float m_FadeOutTime;

		/// <summary>
		/// 完全に不透過になる時間
		/// </summary>
		[SerializeField, LabelText("完全不透過時間")]
		public float m_FadeTime;

		/// <summary>
		/// パネルが消えるまでの時間
		/// </summary>
		[SerializeField, LabelText("フェードイン時間")]
		public float m_FadeInTime;
	}

	public class UI_Transition : MonoBehaviour
	{
		/// <summary>
		/// フェードで使うパネル
		/// </summary>
		[SerializeField, LabelText("フェードに使うパネル")]
		public RawImage m_PanelImage;

		/// <summary>
		/// ロード中のパネル
		/// </summary>
		[SerializeField, LabelText("ロード中のパネル")]
		public Text m_LoadingText;

		/// <summary>
		/// フェードインのスピード
		/// </summary>
		private float m_FadeInSpeed = 1.0f;

		/// <summary>
		/// フェードのスピード
		/// </summary>
		private float m_FadeOutSpeed = 1.0f;

		/// <summary>
		/// パネルの色
		/// </summary>
		private Color DefaultColor { get; set; }

		/// <summary>
		/// フェードのパラメータ
		/// </summary>
		private FlashParam m_FlashParam;

		/// <summary>
		/// フェード演出中かどうか
		/// </summary>
		public bool isPlayingAnimation
		{
			// m_FlashParam is non-null from StartFlash until the flash coroutine ends, so one
			// check covers both kinds of effect.
			get { return m_FlashParam != null || this._animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f; }
		}

		/// <summary>
		/// アニメーターの参照
		/// </summary>
		private Animator _animator;

		/// <summary>
		/// フェードインに掛かる時間
		/// </summary>
		public float fadeInTime
		{
			// The speeds are Animator playback multipliers, and this getter treats the "in" fade
			// as 0.5 s at speed 1. Example: setting 0.25 stores speed 2, and reading back gives
			// 1/(2*2) = 0.25.
			get { return 1.0f / (this.m_FadeInSpeed * 2.0f); }
			set
			{
				// Zero or negative times are ignored, which keeps the speed from becoming infinite
				// or negative.
				if (value <= 0.0f)
				{
					return;
				}
				this.m_FadeInSpeed = 1.0f / (2.0f * value);
			}
		}

		/// <summary>
		/// フェードアウトに掛かる時間
		/// </summary>
		public float fadeOutTime
		{
			// Same scheme with factor 6, treating "out" as 1/6 s at speed 1; setting 0.5 stores a
			// speed of 1/3.
			get { return 1.0f / (this.m_FadeOutSpeed * 6.0f); }
			set
			{
				if (value <= 0.0f)
				{
					return;
				}
				this.m_FadeOutSpeed = 1.0f / (6.0f * value);
			}
		}

		/// <summary>
		/// 起動時の処理
		/// </summary>
		void Awake()
		{
			this._animator = GetComponent<Animator>();
			this.DefaultColor = this.m_PanelImage.color;
		}

		/// <summary>
		/// フェードインを始める
		/// </summary>
		public void FadeIn()
		{
			this._animator.Play("in");
			// This speed stays on the Animator for all later states until ResetSpeed, including
			// Loadding and LoadEnd, which set none.
			this._animator.speed = this.m_FadeInSpeed;
		}

		public void Loadding()
		{
			this._animator.Play("loading");
		}

		/// <summary>
		/// ローディングを終わる
		/// </summary>
		public void LoaddingEnd()
		{
			// Starts "out" at normalized time 1, so it jumps to the final frame instead of
			// animating.
			this._animator.Play("out" ,0 ,1.0f );
		}

		public void LoadEnd()
		{
			this._animator.Play("load_end" );
		}

		/// <summary>
		/// フェードアウトを始める
		/// </summary>
		public void FadeOut()
		{
			this._animator.Play("out");
			this._animator.speed = this.m_FadeOutSpeed;
		}

		/// <summary>
		/// フェードの速さを戻す
		/// </summary>
		public void ResetSpeed()
		{
			// なんか死んでるらしい
			if (this._animator != null)
{
				// The stored speeds below are reset even when no Animator reference is present.
				this._animator.speed = 1.0f;
}
			this.m_FadeOutSpeed = 1.0f;
			this.m_FadeInSpeed = 1.0f;
		}


		/// <summary>
		/// フラッシュ演出を始める
		/// </summary>
		/// <param name="flashParam">フラッシュのパラメータ</param>
		public void StartFlash(FlashParam flashParam)
		{
			// The coroutine reads the durations from this field each frame rather than from a
			// local copy.
			this.m_FlashParam = flashParam;
			StartCoroutine(FlashCoroutine());
		}

		/// <summary>
		/// フラッシュのコルーチン
		/// </summary>
		/// <returns></returns>
		private IEnumerator FlashCoroutine()
		{
			// ローディング表示を消す
			this.m_LoadingText.enabled = false;

			// 画像を上から被せるコルーチン
			float timer = this.m_FlashParam.m_FadeOutTime;
			// With the Animator disabled, only this coroutine writes the panel color until it is
			// re-enabled at the end.
			this._animator.enabled = false;
			Color color = this.m_FlashParam.m_Color;
			color.a = 0.0f;
			while (timer > 0.0f)
			{
				// Alpha rises linearly. With a 0.5 s fade-out and 0.2 s left, alpha is 1 - 0.4 =
				// 0.6. A duration of 0 or less skips the loop, and the panel turns opaque at once.
				color.a = 1.0f - (timer / this.m_FlashParam.m_FadeOutTime);
				this.m_PanelImage.color = color;
				yield return null;
				timer -= Time.deltaTime;
			}
			// 念のため完全不透明にしておく。
			color.a = 1.0f;
			this.m_PanelImage.color = color;

			// 一瞬待ってシーン切り替えを待つ
			yield return new WaitForSeconds(this.m_FlashParam.m_FadeTime);


			// 上から被せた画像を除くコルーチン
			timer = this.m_FlashParam.m_FadeInTime;
			while (timer > 0.0f)
			{
				// Alpha falls linearly from 1 toward 0 over m_FadeInTime.
				color.a = timer / this.m_FlashParam.m_FadeInTime;
				this.m_PanelImage.color = color;
				yield return null;
				timer -= Time.deltaTime;
			}

			// 初期状態に戻しておく
			color = this.DefaultColor;
			// Restores the panel color captured in Awake, made fully transparent.
			color.a = 0.0f;
			this.m_PanelImage.color = color;
			this._animator.enabled = true;
			this.m_LoadingText.enabled = true;
			this.m_FlashParam = null;
		}
	}
}
