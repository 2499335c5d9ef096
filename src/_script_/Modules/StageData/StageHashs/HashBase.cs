using System.Collections.Generic;

using UnityEngine;
using NORROVIO.Manager.Data;

using NORROVIO.Global;
using HashConst;

/// <summary>
/// ゲーム中に利用するデータのハッシュ
/// </summary>
public class HashBase<T, I, S> where T : struct where I : struct where S : struct
{
	public Dictionary<I, int>		m_IntDict = new Dictionary<I, int>();
	public Dictionary<T, bool>		m_BoolDict = new Dictionary<T, bool>();
	public Dictionary<S, string>	m_StringDict = new Dictionary<S, string>();

	public void	Reset()
	{
		m_IntDict.Clear();
		m_BoolDict.Clear();
		m_StringDict.Clear();
		EditorSetup();
	}

	public virtual void EditorSetup()
	{
	}

	public int GetInt( I inId )
	{
		if( !m_IntDict.ContainsKey( inId ) )
		{
			return 0;
		}

		return m_IntDict[inId];
	}


	public bool GetBool( T inID )
	{
		if( !m_BoolDict.ContainsKey( inID ) )
		{
			return false;
		}

		return m_BoolDict[inID];
	}

	public string GetString( S inId )
	{
		if( !m_StringDict.ContainsKey( inId ) )
		{
			return string.Empty;
		}

		return m_StringDict[inId];
	}

	public void SetInt( I inId, int value )
	{
		// The Add and the assignment after it store the same value; an existing key is simply
		// overwritten.
		if( !m_IntDict.ContainsKey( inId ) )
		{
			m_IntDict.Add( inId, value );
		}
		m_IntDict[inId] = value;
	}

	public void SetBool( T inID, bool value )
	{
		if( !m_BoolDict.ContainsKey( inID ) )
		{
			m_BoolDict.Add( inID, value );
		}
		m_BoolDict[inID] = value;
	}

	public void SetString( S inId, string value )
	{
		if( !m_StringDict.ContainsKey( inId ) )
		{
			m_StringDict.Add( inId, value );
		}
		m_StringDict[inId] = value;
	}
}
