/*
 * Reads a whole file into memory and passes the bytes through Util.OutDeCreateByte. LoadByte
 * stores the results in public fields and sets isDone. LoadByeStatic calls Util.Update first and
 * returns the result directly.
 */
using NORROVIO.AssetBundles;
using System.IO;
using UnityEngine;

public sealed class LoadByte
{
    public string filePath;
    public byte[] loadByte;
    public byte[] outByte;

    public bool isDone { get; set; } = false;

    public void Load ()
	{
        var fs = new FileStream(filePath, FileMode.Open, FileAccess.Read);

        loadByte = new byte[fs.Length];

        fs.Read(loadByte, 0, loadByte.Length);

        fs.Close();

        outByte = Util.OutDeCreateByte(loadByte);
    
        // isDone is set only after outByte is assigned, so an exception while opening or reading
        // leaves it false.
        isDone = true;
    }

}

public static class LoadByeStatic
{
    public static byte[] OutAllData (string path)
    {
        Util.Update();
        var fs = new FileStream(path, FileMode.Open, FileAccess.Read);

        var aByte = new byte[fs.Length];

        fs.Read(aByte, 0, aByte.Length);

        fs.Close();

        return Util.OutDeCreateByte(aByte);
    }


}
