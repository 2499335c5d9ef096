/*
 * Stands in for DamageSender in the gallery and plays a random voice clip on each damage notice,
 * unless m_UnUseClip is set. SetClipArray must run before Send, because it supplies both the clips
 * and the SoundManager.
 */
using UnityEngine;

using Sirenix.OdinInspector;

/// <summary>ギャラリー用のダメージサウンド再生クラス
/// DamageSender の代わりとして使われる</summary>
public class GalleryDamageSender : MonoBehaviour
{
	[LabelText("汎用ダメージボイスを再生しない")]
	public bool m_UnUseClip;

	AudioClip[] m_DamagedClipArray;
	SoundManager m_SoundManager;

	/// <summary>ダメージボイス配列をセット</summary>
	public void SetClipArray(AudioClip[] inClipArray)
	{
		m_DamagedClipArray = inClipArray;
		m_SoundManager = Finder.GetManager<SoundManager>();
	}

	/// <summary>ダメージ通知</summary>
	public void Send(string label)
	{
		if (m_UnUseClip)
		{
			return;
		}
		// Random.Range with ints excludes the upper bound, so three clips give index 0, 1 or 2.
		var clip = m_DamagedClipArray[Random.Range(0, m_DamagedClipArray.Length)];

		m_SoundManager.PlaySE(SOUND_TYPE.VOICE, clip);
	}

	// シーケンス実行からの場合の通知
	public void DamageSender_Send(string label)
	{
		Send(label);
	}

}
