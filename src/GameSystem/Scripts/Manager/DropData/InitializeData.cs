/*
 * Load returns a new instance; Save writes this object as indented JSON to initialize.json,
 * relative to the working directory, replacing any existing file.
 */
using Sirenix.OdinInspector;
using System.IO;
using UnityEngine;

public class InitializeData
{
    private const string c_FileName = "initialize.json";

    public static InitializeData Load()
    {
        return new InitializeData();
    }

    public void Save()
    {
        using (StreamWriter sr = File.CreateText(c_FileName))
        {
            sr.Write(JsonUtility.ToJson(this, true));
        }
    }
}
