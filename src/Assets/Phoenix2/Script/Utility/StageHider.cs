/*
 * Maps a name to a file name: lowercases it, hashes it with a cached HMAC-SHA256, and keeps 29 of
 * the 64 hex digits starting at index 8. Name2Path puts the result under game_bin in streaming
 * assets.
 */
using System.Security.Cryptography;
using System.Text;
using UnityEngine;


// 失敗作。「名前をハッシュ化してきれいに整頓しよう」という機能だが、UnityWebRequestとAssetBundleのパスの引渡しが実現できない。
public static class StageDict
{
	static HMACSHA256 m_Sm;
	static HMACSHA256 Sh
	{
		get
		{
			if (m_Sm == null)
			{
				m_Sm = new HMACSHA256(Encoding.UTF8.GetBytes("HMAC_KEY_PLACEHOLDER"));
			}
			return m_Sm;
		}
	}


	public static string Name2DataName(string inName)
	{
		inName = inName.ToLower();

		var bytes = Encoding.UTF8.GetBytes(inName);
		return System.BitConverter.ToString(Sh.ComputeHash(bytes)).Replace("-", "").Substring(8, 29);
	}

	public static string Name2Path(string inName)
	{
		return Application.streamingAssetsPath + "/game_bin/" + Name2DataName(inName);
	}

}
