/*
 * Defines flags identified by a generated GUID and mapped to a game-side enum index, and a
 * ScriptableObject that stores them. GetFlagData returns the first flag whose guid matches, or
 * null when none does.
 */
using Sirenix.OdinInspector;
using System;
using UnityEngine;

[Serializable]
public class Flag
{
    public string name;
    public string enumName;
    public string guid;
    public int enumIndex; // ゲーム上で使うフラグ処理番号
    public FlagType type;

    /// <summary>
    /// Private, so new flags come from CreateNewFlag; each starts with a default name and a GUID
    /// written as 32 hex digits without hyphens.
    /// </summary>
    private Flag()
    {
        name = "新規フラグ";
        guid = System.Guid.NewGuid().ToString("N");
    }

    public static Flag CreateNewFlag()
    {
        return new Flag();
    }
}

public class FlagData : ScriptableObject
{
    [SerializeField]
    public Flag[] flagArray;

    public Flag GetFlagData(string inGUID)
    {
        for (int i = 0; i < flagArray.Length; ++i)
        {
            if (inGUID == flagArray[i].guid)
            {
                return flagArray[i];
            }
        }
        return null;
    }
}
