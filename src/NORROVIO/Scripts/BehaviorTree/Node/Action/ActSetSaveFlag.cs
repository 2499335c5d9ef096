/*
 * Sets a save-data flag, keyed by data.guid, to true for ON and false for OFF. It uses the
 * DataManager's saveData, fetched once at start, and succeeds immediately.
 */
using UnityEngine;



namespace NORROVIO.BehaviourTree
{
	public class ActSetSaveFlag : Action
	{
		public enum TypeOnOff
		{
			ON,
			OFF
		}

		[System.Serializable]
		public struct Data
		{
			public string guid;
			public TypeOnOff typeOnOff;
		}

		public Data data;
		public SaveData saveData
		{
			get;
			private set;
		}


		protected override void OnStart()
		{
			saveData = Finder.GetManager<DataManager>().saveData;
		}

		protected override TypeStatus OnUpdate()
		{
			saveData.SetFlag(data.guid, data.typeOnOff == TypeOnOff.ON);
			return TypeStatus.Success;
		}
	}
}
