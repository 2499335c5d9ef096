/*
 * Maps a save name to a file path and lists the JSON files in the save folder by name. On macOS
 * the folder sits under the persistent data path; on other platforms it is relative to the working
 * directory, so "savedata" becomes "SaveData/savedata".
 */
using UnityEngine;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

/// <summary>
/// セーブデータの場所を管理
/// </summary>
public class SaveDataFileRooting
{
    public readonly static string s_DirectoryPath = "SaveData";

    public string[] saveDataNameArray { get; private set; }

    public static string FileNameToPath( string fileName )
    {
        switch (Application.platform)
        {
            case RuntimePlatform.OSXEditor:
            case RuntimePlatform.OSXPlayer:
                {
                    return Application.persistentDataPath + "/" + s_DirectoryPath + "/" + fileName;
                }
            default:
                {
                    return s_DirectoryPath + "/" + fileName;
                }
        }
    }

    public SaveDataFileRooting()
    {
        Refresh();
    }

    /// <summary>
    /// Lists the folder given by FileNameToPath(""), then strips the folder and the .json ending,
    /// so "SaveData/a.json" gives "a". Directory.GetFiles throws when the folder does not exist.
    /// </summary>
    public void Refresh()
    {
        // APIに想像以上に負荷かかってるかも
        saveDataNameArray = Directory
            .GetFiles(FileNameToPath(""), "*.json")
            .Select(( item ) => { return Path.GetFileName( item ); } )
            .Select(( item ) => { return Regex.Replace( item, ".json$", "" ); } )
            .ToArray();
    }
}
