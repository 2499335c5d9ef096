/*
 * Applies one of several state changes to a labelled component. The change is chosen by
 * data.setType, with data.value supplying it as text, and the node always succeeds in one tick.
 */
using UnityEngine;



namespace NORROVIO.BehaviourTree
{
	public class ActSetVariousState : Action
	{
		[System.Serializable]
		public struct Data
		{
			public string label;
			public SetType setType;
			public string value;
		}

		public enum ONOFF
		{
			ON,
			OFF
		}

		public enum SetType
		{
			RigidBodyMode,
			Simulated,
			Resume,
		}

		public Data data;
		public GameObject _object;


		protected override void OnStart()
		{
		}

		protected override TypeStatus OnUpdate()
		{
			switch(data.setType)
			{
				case SetType.RigidBodyMode:
					var rb2d_C = paramsControler.GetObject<Rigidbody2D_Controler>(data.label);
					// The mode is taken from the text by Utillity.GetEnum.
					rb2d_C.mode = Utillity.GetEnum<Rigidbody2D_Controler.Mode>(data.value);
					break;

				case SetType.Simulated:
					var rb2d = paramsControler.GetObject<Rigidbody2D>(data.label);
					// simulated is true only when the text converts to ONOFF.ON.
					rb2d.simulated = (Utillity.GetEnum<ONOFF>(data.value) == ONOFF.ON) ? true : false;
					break;

				// Refills hp to maxHP, and resets stamina to defaultStamina if a Stamina_Status is
				// found under the same label. For an object tagged "Player" it also calls
				// SetDeadUI(false).
				case SetType.Resume:
					var hp = paramsControler.GetObject<HP_Status>(data.label);
					hp.hp = hp.maxHP;
					var stamina =  paramsControler.GetObject<Stamina_Status>(data.label);
					if (stamina != null)
						stamina.stamina = stamina.defaultStamina;
					
					if(hp.tag == "Player")
						Finder.GetManager<UIManager>().SetDeadUI(false);
					break;
			}

			return TypeStatus.Success;
		}
	}
}
