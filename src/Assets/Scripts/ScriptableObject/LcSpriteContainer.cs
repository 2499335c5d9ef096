/*
 * Asset holding three language sprite variants: one shared by Japanese and English, one for
 * Simplified Chinese and one for Traditional Chinese.
 */
using UnityEngine;
using Sirenix.OdinInspector;     

/*
	LcSpriteContainer.cs
*/
[CreateAssetMenu( menuName = "NORROVIO/ScriptableObject/LcSpriteContainer" , fileName="StageData" ) ]
public class LcSpriteContainer : ScriptableObject {

	[LabelText("日本語＆英語")]
	public Sprite m_SpriteJpEng;

	[LabelText("簡体字")]
	public Sprite m_SpriteSc;

	[LabelText("繁体字")]
	public Sprite m_SpriteTc;
}
