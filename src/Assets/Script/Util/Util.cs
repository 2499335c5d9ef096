/*
 * Encrypts and decrypts byte arrays with a lazily built RijndaelCipher using CBC mode, PKCS7
 * padding and the UTF-8 bytes of IV and K. Update builds those two strings from the Unique
 * resource plus fixed suffixes. Update must run before the first encrypt or decrypt call, because
 * the cipher reads IV and K only once and then caches them. The class also starts LoadByte loads
 * on a worker thread or inline.
 */
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using UnityEngine;

public class Util 
{
    //定数

    public const string _IV = "IV_PLACEHOLDER__";
    public const string _K = "KEY_PLACEHOLDER";

    public static string IV;
    public static string K;






    // Rijndael暗号を使用するオブジェクトの作成（自作）
    private static RijndaelCipher aes;



    //------------------public------------------

    public static void Update()
    {
        // Once IV is set, later calls return early, so the strings are built only once per run.
        if(!string.IsNullOrEmpty(IV)) {
            return;
        }
        var unique = Resources.Load<Unique>("Manager/unique");
        IV = unique.x + _IV;
        K = unique.y + _K;
    }


    public static byte[] OutCreateByte(byte[] inByte)
    {
        var oEncryptor = aesManaged.CreateEncryptor();
        return oEncryptor.TransformFinalBlock(inByte, 0, inByte.Length);
    }


    public static byte[] OutDeCreateByte(byte[] inByte)
    {
        var oDecrytor = aesManaged.CreateDecryptor();
        return oDecrytor.TransformFinalBlock(inByte, 0, inByte.Length);
    }


    public static LoadByte GetDeCreateByteThread(string path)
    {
        LoadByte lb = new LoadByte();
        lb.filePath = path;
        // The LoadByte is returned right away while Load may still be running on the new thread.
        var th = new Thread(lb.Load);
        th.Start();
        return lb;
    }

    public static LoadByte GetDeCreateByteNoThread(string path)
    {
        LoadByte lb = new LoadByte();
        lb.filePath = path;
        lb.Load();
        return lb;
    }


    //------------------private------------------

    static RijndaelCipher aesManaged
    {
        get
        {
            if (aes == null)
            {
                aes = new RijndaelCipher();
                aes.KeySize = 256;//256或128
                aes.BlockSize = 256;//防止初始向量(IV)长度和密码长度不同
                aes.Mode = CipherMode.CBC;
                aes.IV = Encoding.UTF8.GetBytes(IV);
                aes.Key = Encoding.UTF8.GetBytes(K);
                aes.Padding = PaddingMode.PKCS7;
            }
            return aes;
        }
    }
}
