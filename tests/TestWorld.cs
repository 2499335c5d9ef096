using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Each test starts from an empty engine world with its own data folder
/// (saves), as a fresh start of the game would.
/// </summary>
public abstract class EngineTest : IDisposable
{
    protected readonly string dataFolder;

    protected EngineTest()
    {
        EngineHost.Reset();
        Input.ClearAll();
        Resources.Clear();
        // A new GUID per test gives every test its own folder; "N" formats it as 32 digits without
        // hyphens.
        dataFolder = Path.Combine(Path.GetTempPath(), "norrovio-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dataFolder);
        // Both the variable and the current directory point at the folder, so saves land there.
        Environment.SetEnvironmentVariable("NORROVIO_DATA_PATH", dataFolder);
        Directory.SetCurrentDirectory(dataFolder);
    }

    public virtual void Dispose()
    {
        EngineHost.Reset();
        Input.ClearAll();
        // The current directory leaves the folder first, since a directory in use cannot be
        // deleted on every platform.
        Directory.SetCurrentDirectory(Path.GetTempPath());
        // A failed delete is ignored and leaves the folder in temp.
        try { Directory.Delete(dataFolder, true); } catch (IOException) { }
    }

    /// <summary>Presses a key for one frame.</summary>
    protected static void Tap(KeyCode key)
    {
        Input.SetKey(key, true);
        EngineHost.Step();
        Input.SetKey(key, false);
    }
}
