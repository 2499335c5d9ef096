/*
 * An asset, creatable from Unity's create menu, that lists stage ids with values: one array each
 * for bool, int and string, and each entry pairs one id with one value.
 */
using UnityEngine;

using HashConst;

[System.Serializable]
[CreateAssetMenu]
public class DebugStageData : ScriptableObject
{
	[System.Serializable]
	public class BoolData
	{
		public StageBoolConst.ID	m_ID;
		public bool	   				m_Value;
	}
	[System.Serializable]
	public class IntData
	{
		public StageIntConst.ID	m_ID;
		public int	   			m_Value;
	}
	[System.Serializable]
	public class StringData
	{
		public StageStringConst.ID	m_ID;
		public string	   			m_Value;
	}

	public 	BoolData[]	m_BoolDataArray;
	public 	IntData[]	m_IntDataArray;
	public 	StringData[]	m_StringDataArray;
}
