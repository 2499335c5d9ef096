/*
 * Gives other code access to the HUD widgets under this canvas. Awake caches the first UI_Labine,
 * UI_HP and UI_Stamina found among the children, plus the Canvas on the same object.
 * SetLcSpriteContainer hands sprite containers to the assigned SpriteChanger.
 */
using UnityEngine;
using UnityEngine.Video;
using NORROVIO.Localize;

namespace NORROVIO_UI
{
    public class UI_Canvas : MonoBehaviour
    {
        public Animator BG;
		public Canvas canvas { get; private set; }
		public UI_Labine labine { get; private set;}
		public UI_HP hp { get; private set;}
		public UI_Stamina stamina { get; private set;}
		public SpriteChanger m_SpriteChanger;
		// Use this for initialization
		void Awake ()
		{
			// Indexing [0] throws when no child of that type exists, so each widget must already
			// sit under the canvas when Awake runs.
			labine = GetComponentsInChildren<UI_Labine> () [0];
			hp = GetComponentsInChildren<UI_HP> () [0];
			stamina = GetComponentsInChildren<UI_Stamina> () [0];

			canvas = GetComponent<Canvas> ();
		}

		public void SetLcSpriteContainer(LcSpriteContainer container)
		{
			m_SpriteChanger.SetupContainer(container);
        }

		void Start ()
		{
		}
	}
}
