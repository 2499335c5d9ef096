/*
 * Shows the player's arrow count as a row of arrow images, or a single infinity icon when
 * DataManager reports infinite arrows. Update looks up PlayerManager, SoundManager,
 * SequenceManager and DataManager one per frame and returns after each lookup. It then does
 * nothing until save data exists. After that it redraws only when the stamina value or the
 * infinity flag differs from the last frame.
 */
using UnityEngine;
using UnityEngine.UI;
using Sirenix.OdinInspector;

namespace NORROVIO_UI
{
	public class UI_Stamina : MonoBehaviour
	{
		PlayerManager _playerManager;
		[SerializeField, LabelText("それぞれの矢")]
		public Image[] bulletArray;
		[SerializeField, LabelText("無限")]
		public Image infinity;
		int _now;
		bool _isInfinity;

		//矢取得の効果音
		[SerializeField, LabelText( "矢取得の効果音" )]
		public AudioClip m_ArrowSupplyClip = null;
		SoundManager m_SoundManager = null;

		public UnityEngine.UI.Image[] arrayArrowNum;
		public Sprite[] arrayNum;

		/// <summary>
		/// Sequenceマネージャ
		/// </summary>
		private SequenceManager m_SequenceManager;

		/// <summary>
		/// DataManagerの参照
		/// </summary>
		private DataManager m_DataManager;

		private ParticleSystem[] _bulletParticleArray;

		void Awake()
		{
			// パーティクル取得しておく
			this._bulletParticleArray = new ParticleSystem[this.bulletArray.Length];
			for( int i = 0; i < this.bulletArray.Length; i++ )
			{
				this._bulletParticleArray[i] = this.bulletArray[i].GetComponentInChildren<ParticleSystem>();
			}
		}

		void Start ()
		{
			
		}
		void Update ()
		{

			// Every lookup returns even when it succeeds, so the first redraw comes no earlier
			// than the fifth Update.
			if (_playerManager == null) {
				_playerManager = Finder.GetManager<PlayerManager> ();
				return;
			}

			if (m_SoundManager == null) {
        		m_SoundManager = Finder.GetManager<SoundManager>();
				return;
			}

			if (this.m_SequenceManager == null) {
        		this.m_SequenceManager = Finder.GetManager<SequenceManager>();
				return;

			}

			if ( this.m_DataManager == null )
			{
				m_DataManager = Finder.GetManager<DataManager>();
				return;
			}

			if ( this.m_DataManager.saveData == null )
			{
				return;
			}

			// _now starts at 0 and _isInfinity at false, so finite arrows with stamina 0 never
			// cause a first redraw; the images keep their scene-authored state.
			bool mode = false;
			if (_isInfinity != this.m_DataManager.IsInfinityArrow)
			{
				_isInfinity = this.m_DataManager.IsInfinityArrow;
				mode = true;
			}

			if (this._now != this._playerManager.stamina) {
				_now = _playerManager.stamina;
				mode = true;
			}
			if (mode)
				_UpdateParameter ();
		}

		void _UpdateParameter()
		{
			if (_isInfinity) {
				for (int i = 0; i < bulletArray.Length; i++) {
					bulletArray [i].enabled = false;
				}
				// In infinity mode the icon shows only while stamina is nonzero.
				infinity.gameObject.SetActive (_now != 0);
				return;
			}

			// Example: with 5 images, stamina 7 gives 5 and shows every arrow, and stamina -1
			// gives 0 and shows none.
			int sounds = Mathf.Clamp( _now, 0, bulletArray.Length );
			bool soundFlag = false;

			// 変身前、または変身中なら再生しない
			bool isPlayParticle = !this.m_SequenceManager.nowChanging && this.m_SequenceManager.isStateGame;
			if (this.m_SequenceManager.GetCurrentSceneName() == "Ending")
			{
				isPlayParticle = false;
			}

			// 矢の表示
			for( int i = 0; i < bulletArray.Length; i++ )
			{
				bool before = bulletArray[i].enabled;
				// Only images changing from hidden to shown get the supply effect, so losing
				// arrows plays nothing.
				bool next = i < sounds;
				bulletArray[i].enabled = next;
				this._bulletParticleArray[i].gameObject.SetActive(next);

				// エフェクト再生
				if( !before && next )
				{
					if( isPlayParticle )
					{
						this._bulletParticleArray[i].time = 0.0f;
						this._bulletParticleArray[i].Play();
					}
					else
					{
						// Outside gameplay, during transformation, or in the "Ending" scene, the
						// particle is rewound and paused instead, and the sound below is also
						// skipped.
						this._bulletParticleArray[i].time = 0.0f;
						this._bulletParticleArray[i].Pause();
					}
					soundFlag = true;
				}
			}
			// 音も流していいなら流す
			if (soundFlag && isPlayParticle && !this.m_SequenceManager.IsIgnoreArrowSound) {
        		m_SoundManager.PlaySE(SOUND_TYPE.SE, this.m_ArrowSupplyClip);
			}

			infinity.gameObject.SetActive (false);
		}
	}
}
