#define SoundStop

using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Sirenix;
using Sirenix.OdinInspector;
using UniRx;

/// <summary>ギャラリーのシーンを管理するクラス</summary>
public class GalleryScene : SceneBehaviour, ISequenceObserver
{
	[ListDrawerSettings(ShowIndexLabels = true, ListElementLabelName = "m_Name", Expanded = true)]
	public GalleryDB.Take[] m_TakeArray;
	SoundManager m_SoundManager;
	UIManager m_UIManager;
	CameraTransform m_CameraTransform;

	bool m_IsPlaying;

	Param m_Param;
	public bool isChangedSprite { get; private set; }

	public class Param
	{
		public AudioClip[] m_DamagedClipArray;
	}

	public void BeforeInitializeParam(Param inParam)
	{
		m_Param = inParam;
	}

	#region ISceneBehaviour
	public override SceneType GetSceneType()
	{
		return SceneType.Gallery;
	}
	#endregion

	#region ISequenceObserver
	public void NotifyManagerSetupEnded()
	{
		m_SoundManager = Finder.GetManager<SoundManager>();
		m_UIManager = Finder.GetManager<UIManager>();
		var cameraHolder = GameObject.Find("NormalCamera");
		m_CameraTransform = cameraHolder.GetComponent<CameraTransform>();
		if (m_CameraTransform != null)
		{
			m_CameraTransform.GetComponent<DelegatableControl>().delegated = true;
		}

		for (var i = 0; i < m_TakeArray.Length; i++)
		{
			m_TakeArray[i].m_Index = i;
			m_TakeArray[i].galleryScene = this;
		}

		var childList = GetComponentsInChildren<ISequenceObserver>();
		foreach (var child in childList)
		{
			if (!(child is GalleryScene))
			{
				child.NotifyManagerSetupEnded();
			}
		}

		isChangedSprite = false;
	}
	#endregion

	// Takeの再生
	public void Play(GalleryDB.OneData data)
	{
		if (m_TakeArray == null)
		{
			return;
		}

		for (var i = 0; i < m_TakeArray.Length; i++)
		{
			if (m_TakeArray[i].m_Name == data.m_TakeName)
			{
				Play(i);
			}
		}
	}

	// Takeの再生
	public void Play(int index)
	{
		if (m_TakeArray == null)
		{
			return;
		}

		// 範囲外のインデックスは無視する
		if (index < 0 || m_TakeArray.Length <= index)
		{
			return;
		}

		m_UIManager.SetDeadUI(true);
#if SoundStop
		// サウンドは全て停止
		m_SoundManager.FadeOut(SOUND_TYPE.VOICE, 0.2f);
		m_SoundManager.FadeOut(SOUND_TYPE.SE, 0.2f);
#endif
		StopAllCoroutines();

		StartCoroutine(PlayTake(m_TakeArray[index]));
	}

	// Takeの実行
	public IEnumerator PlayTake(GalleryDB.Take take)
	{
		for (var index = 0; index < take.m_TakeDataArray.Length; index++)
		{
			var takeData = take.m_TakeDataArray[index];

			Debug.Log(string.Format("play {0}", takeData.m_TakeDataType));
			switch (takeData.m_TakeDataType)
			{
				case GalleryDB.TakeDataType.PlayAnimation:
					{
						yield return StartCoroutine(PlayAnimation(takeData));
						break;
					}

				case GalleryDB.TakeDataType.SetDeadSprite:
					{
						var deadLabine = m_UIManager.UiLabine;
						deadLabine.SetDeadSprite(takeData.m_DeadSprite);
						isChangedSprite = true;

						break;
					}

				case GalleryDB.TakeDataType.Wait_VariusAnimEvent:
					{
						yield return StartCoroutine(WaitVAEAnimEvent(takeData));
						break;
					}

				case GalleryDB.TakeDataType.RedFlash:
					{
						var deadLabine = m_UIManager.UiLabine;
						deadLabine.maskAnimator.SetBool("dead", true);
						deadLabine.maskAnimator.Play("DeadMask", 0, 0.0f);
						break;
					}

				case GalleryDB.TakeDataType.PlaySound:
					{
						m_SoundManager.PlaySE(takeData.m_SoundType, takeData.m_AudioClip);
						break;
					}

				case GalleryDB.TakeDataType.SetActive:
					{
						takeData.m_TargetObject.SetActive(takeData.m_IsActive);
						break;
					}

				case GalleryDB.TakeDataType.SetPosition:
					{
						takeData.m_Transform.position = takeData.m_SetPosition;
						break;
					}

				case GalleryDB.TakeDataType.SetAnimationBool:
					{
						takeData.m_AnimParamBoolAnimator.SetBool(takeData.m_AnimParamBoolName, takeData.m_AnimParamBool);
						break;
					}

				case GalleryDB.TakeDataType.SetCameraByTransform:
					{
						m_CameraTransform.position = takeData.m_Transform.position;
						break;
					}
			}
		}

		yield return null;
	}

	// アニメーションの再生
	public IEnumerator PlayAnimation(GalleryDB.TakeData takeData)
	{
		var animator = takeData.m_TargetAnimator;
		var playStateName = takeData.m_PlayStateName;
		var isEndPlayAnim = takeData.m_IsEndPlayAnim;

		animator.Play(playStateName, 0, 0.0f);

		// 元の死亡立絵変更コンポーネントへのセットアップ通知
		var originalChangerList = animator.GetComponentsInChildren<NORROVIO.AnimationSupport.Function.DeadSpriteChanger>();
		foreach (var originalChanger in originalChangerList)
		{
			originalChanger.NotifyManagerSetupEnded();
		}

		// ギャラリー用のダメージリアクション配置
		var sendArray = animator.GetComponentsInChildren<NORROVIO.AnimationSupport.Function.DamageSender>();
		foreach (var sender in sendArray)
		{
			var go = sender.gameObject;
			GameObject.Destroy(sender);
			var damageSender = go.AddComponent<GalleryDamageSender>();
			damageSender.SetClipArray(m_Param.m_DamagedClipArray);
		}

		// ギャラリー用の死亡立絵変更コンポーネント配置
		var spriteChangerList = animator.GetComponentsInChildren<NORROVIO.AnimationSupport.Function.DeadSpriteChanger>();
		foreach (var spriteChanger in spriteChangerList)
		{
			var go = spriteChanger.gameObject;
			GameObject.Destroy(spriteChanger);
			go.AddComponent<GalleryDeadSpriteChanger>();
		}

		// セットアップ通知
		var galleryChangerList = animator.GetComponentsInChildren<GalleryDeadSpriteChanger>();
		foreach (var galleryChanger in galleryChangerList)
		{
			galleryChanger.NotifyManagerSetupEnded();
		}

		if (isEndPlayAnim)
		{
			yield return null;
			yield return null;
			yield return new WaitWhile(() => { return animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f; });
		}
	}

	public IEnumerator WaitVAEAnimEvent(GalleryDB.TakeData takeData)
	{
		var vae = takeData.m_VariusAnimEvent;
		var stateName = takeData.m_VAEEventName;

		bool isEnd = false;

		var dispose = vae.vaeStringFuncProp.Subscribe((string animName) =>
		{
			if (animName == stateName)
			{
				isEnd = true;
			}
		});

		yield return new WaitUntil(() => isEnd);
		dispose.Dispose();
	}

	//　汎用ダメージサウンドを飛ばす
	public void DamageSender_Send(string label)
	{
		//  今は非対応
	}

	void Update()
	{
	}
}
