/*
 * Holds a currentActiveSaveData string and a static JSON file path; Load returns a new instance.
 */
using UnityEngine;

public class DebugSettings
{
    public readonly static string s_Path = string.Format("NORROVIO_Data/{0}", "debug_settings.json");

    public string currentActiveSaveData = "";

    public static DebugSettings Load() => new DebugSettings();
    public void Save()
    {

    }
}
