// Stand-in for Mono's RijndaelManaged (Unity's runtime), which takes 256-bit blocks;
// .NET's takes 128-bit blocks only. Hands the cipher work on to BouncyCastle.
using System;
using System.Security.Cryptography;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Paddings;
using Org.BouncyCastle.Crypto.Parameters;

public sealed class RijndaelCipher : SymmetricAlgorithm
{
    public RijndaelCipher()
    {
        LegalBlockSizesValue = new[] { new KeySizes(128, 256, 64) };
        LegalKeySizesValue = new[] { new KeySizes(128, 256, 64) };
        BlockSizeValue = 256;
        KeySizeValue = 256;
        ModeValue = CipherMode.CBC;
        PaddingValue = PaddingMode.PKCS7;
    }

    public override ICryptoTransform CreateEncryptor(byte[] rgbKey, byte[] rgbIV) { return new Transform(this, rgbKey, rgbIV, true); }

    public override ICryptoTransform CreateDecryptor(byte[] rgbKey, byte[] rgbIV) { return new Transform(this, rgbKey, rgbIV, false); }

    public override void GenerateIV() { IVValue = RandomNumberGenerator.GetBytes(BlockSizeValue / 8); }

    public override void GenerateKey() { KeyValue = RandomNumberGenerator.GetBytes(KeySizeValue / 8); }

    // CBC with PKCS7 padding over a Rijndael engine of the chosen block size.
    sealed class Transform : ICryptoTransform
    {
        readonly PaddedBufferedBlockCipher m_Cipher;

        public Transform(RijndaelCipher owner, byte[] key, byte[] iv, bool encrypt)
        {
            // Any mode but CBC or any padding but PKCS7 throws here, while RijndaelManaged also
            // takes ECB, and the None and Zeros paddings.
            if (owner.Mode != CipherMode.CBC || owner.Padding != PaddingMode.PKCS7)
                throw new CryptographicException("only CBC with PKCS7 padding is supported");
            m_Cipher = new PaddedBufferedBlockCipher(new CbcBlockCipher(new RijndaelEngine(owner.BlockSize)), new Pkcs7Padding());
            m_Cipher.Init(encrypt, new ParametersWithIV(new KeyParameter(key), iv));
            InputBlockSize = OutputBlockSize = owner.BlockSize / 8;
        }

        public int InputBlockSize { get; }
        public int OutputBlockSize { get; }
        public bool CanTransformMultipleBlocks => true;
        public bool CanReuseTransform => false;

        public int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
        {
            return m_Cipher.ProcessBytes(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
        }

        public byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
        {
            try
            {
                return m_Cipher.DoFinal(inputBuffer, inputOffset, inputCount);
            }
            catch (InvalidCipherTextException e)
            {
                throw new CryptographicException(e.Message, e);
            }
        }

        public void Dispose() { }
    }
}
