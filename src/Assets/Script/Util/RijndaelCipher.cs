using System;
using System.Security.Cryptography;

/// <summary>
/// ブロック長 128 / 192 / 256 ビットの Rijndael (CBC)
/// Unity(Mono) の RijndaelManaged と同じ結果を返す
/// ※ .NET の RijndaelManaged はブロック長 128 しか扱えないため、暗号化ファイルの読み書きにはこちらを使う
/// </summary>
public sealed class RijndaelCipher : SymmetricAlgorithm
{
    public RijndaelCipher()
    {
        LegalBlockSizesValue = new[] { new KeySizes(128, 256, 64) };
        LegalKeySizesValue = new[] { new KeySizes(128, 256, 64) };
        BlockSizeValue = 128;
        FeedbackSizeValue = 128;
        KeySizeValue = 256;
        ModeValue = CipherMode.CBC;
        PaddingValue = PaddingMode.PKCS7;
    }

    public override ICryptoTransform CreateEncryptor(byte[] rgbKey, byte[] rgbIV)
    {
        return new Transform(rgbKey, rgbIV, BlockSizeValue / 8, Mode, Padding, true);
    }

    public override ICryptoTransform CreateDecryptor(byte[] rgbKey, byte[] rgbIV)
    {
        return new Transform(rgbKey, rgbIV, BlockSizeValue / 8, Mode, Padding, false);
    }

    public override void GenerateIV()
    {
        IVValue = RandomNumberGenerator.GetBytes(BlockSizeValue / 8);
    }

    public override void GenerateKey()
    {
        KeyValue = RandomNumberGenerator.GetBytes(KeySizeValue / 8);
    }

    //------------------Rijndael 本体------------------

    static readonly byte[] s_Sbox = new byte[256];
    static readonly byte[] s_InvSbox = new byte[256];

    static RijndaelCipher()
    {
        for (var i = 0; i < 256; i++)
        {
            // GF(2^8) の逆元 + アフィン変換
            byte inv = 0;
            for (var j = 1; j < 256 && i != 0; j++)
            {
                if (Mul((byte)i, (byte)j) == 1) { inv = (byte)j; break; }
            }
            var s = inv ^ Rotl(inv, 1) ^ Rotl(inv, 2) ^ Rotl(inv, 3) ^ Rotl(inv, 4) ^ 0x63;
            s_Sbox[i] = (byte)s;
            s_InvSbox[(byte)s] = (byte)i;
        }
    }

    static int Rotl(byte b, int n) => ((b << n) | (b >> (8 - n))) & 0xff;

    static byte Mul(byte a, byte b)
    {
        byte r = 0;
        while (b != 0)
        {
            if ((b & 1) != 0) r ^= a;
            a = (byte)((a << 1) ^ ((a & 0x80) != 0 ? 0x1b : 0));
            b >>= 1;
        }
        return r;
    }

    sealed class Transform : ICryptoTransform
    {
        readonly int m_Nb;          // ブロックの列数
        readonly int m_Nr;          // ラウンド数
        readonly byte[] m_RoundKey; // 4 * Nb * (Nr + 1)
        readonly int[] m_Shift;     // 行ごとのシフト量
        readonly byte[] m_Chain;    // CBC の直前ブロック
        readonly bool m_Encrypt;
        readonly PaddingMode m_Padding;
        byte[] m_Held;              // 復号時、パディングを外すため最後のブロックを保留する

        public Transform(byte[] key, byte[] iv, int blockBytes, CipherMode mode, PaddingMode padding, bool encrypt)
        {
            if (mode != CipherMode.CBC) throw new CryptographicException("Rijndael: CBC only");
            if (padding != PaddingMode.PKCS7 && padding != PaddingMode.None) throw new CryptographicException("Rijndael: PKCS7 or None only");
            if (iv == null || iv.Length != blockBytes) throw new CryptographicException("Specified initialization vector (IV) does not match the block size for this algorithm.");
            var nk = key.Length / 4;
            if (key.Length % 8 != 0 || nk < 4 || nk > 8) throw new CryptographicException("Specified key is not a valid size for this algorithm.");

            m_Nb = blockBytes / 4;
            m_Nr = Math.Max(m_Nb, nk) + 6;
            m_Shift = m_Nb == 8 ? new[] { 0, 1, 3, 4 } : new[] { 0, 1, 2, 3 };
            m_Chain = (byte[])iv.Clone();
            m_Encrypt = encrypt;
            m_Padding = padding;

            // 鍵拡張
            var words = m_Nb * (m_Nr + 1);
            m_RoundKey = new byte[words * 4];
            Array.Copy(key, m_RoundKey, key.Length);
            byte rcon = 1;
            var t = new byte[4];
            for (var i = nk; i < words; i++)
            {
                Array.Copy(m_RoundKey, (i - 1) * 4, t, 0, 4);
                if (i % nk == 0)
                {
                    var first = t[0];
                    t[0] = (byte)(s_Sbox[t[1]] ^ rcon);
                    t[1] = s_Sbox[t[2]];
                    t[2] = s_Sbox[t[3]];
                    t[3] = s_Sbox[first];
                    rcon = Mul(rcon, 2);
                }
                else if (nk > 6 && i % nk == 4)
                {
                    for (var k = 0; k < 4; k++) t[k] = s_Sbox[t[k]];
                }
                for (var k = 0; k < 4; k++) m_RoundKey[i * 4 + k] = (byte)(m_RoundKey[(i - nk) * 4 + k] ^ t[k]);
            }
        }

        public int InputBlockSize => m_Nb * 4;
        public int OutputBlockSize => m_Nb * 4;
        public bool CanTransformMultipleBlocks => true;
        public bool CanReuseTransform => false;

        public int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
        {
            var size = m_Nb * 4;
            var written = 0;
            for (var i = 0; i < inputCount; i += size)
            {
                var block = new byte[size];
                Array.Copy(inputBuffer, inputOffset + i, block, 0, size);
                if (m_Encrypt)
                {
                    EncryptChained(block);
                    Array.Copy(block, 0, outputBuffer, outputOffset + written, size);
                    written += size;
                    continue;
                }
                DecryptChained(block);
                if (m_Padding == PaddingMode.None)
                {
                    Array.Copy(block, 0, outputBuffer, outputOffset + written, size);
                    written += size;
                    continue;
                }
                if (m_Held != null)
                {
                    Array.Copy(m_Held, 0, outputBuffer, outputOffset + written, size);
                    written += size;
                }
                m_Held = block;
            }
            return written;
        }

        public byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
        {
            var size = m_Nb * 4;
            if (m_Encrypt)
            {
                var padCount = m_Padding == PaddingMode.PKCS7 ? size - inputCount % size : 0;
                if (m_Padding == PaddingMode.None && inputCount % size != 0) throw new CryptographicException("The input data is not a complete block.");
                var plain = new byte[inputCount + padCount];
                Array.Copy(inputBuffer, inputOffset, plain, 0, inputCount);
                for (var i = inputCount; i < plain.Length; i++) plain[i] = (byte)padCount;
                var cipher = new byte[plain.Length];
                TransformBlock(plain, 0, plain.Length, cipher, 0);
                return cipher;
            }

            if (inputCount % size != 0) throw new CryptographicException("The input data is not a complete block.");
            var output = new byte[inputCount + size];
            var count = TransformBlock(inputBuffer, inputOffset, inputCount, output, 0);
            if (m_Padding == PaddingMode.None) return output.AsSpan(0, count).ToArray();
            if (m_Held == null) return new byte[0];

            var pad = m_Held[size - 1];
            if (pad < 1 || pad > size) throw new CryptographicException("Padding is invalid and cannot be removed.");
            for (var i = size - pad; i < size; i++)
            {
                if (m_Held[i] != pad) throw new CryptographicException("Padding is invalid and cannot be removed.");
            }
            Array.Copy(m_Held, 0, output, count, size - pad);
            count += size - pad;
            m_Held = null;
            return output.AsSpan(0, count).ToArray();
        }

        public void Dispose()
        {
            Array.Clear(m_RoundKey, 0, m_RoundKey.Length);
        }

        void EncryptChained(byte[] block)
        {
            for (var i = 0; i < block.Length; i++) block[i] ^= m_Chain[i];
            Encrypt(block);
            Array.Copy(block, m_Chain, block.Length);
        }

        void DecryptChained(byte[] block)
        {
            var cipher = (byte[])block.Clone();
            Decrypt(block);
            for (var i = 0; i < block.Length; i++) block[i] ^= m_Chain[i];
            Array.Copy(cipher, m_Chain, cipher.Length);
        }

        void AddRoundKey(byte[] state, int round)
        {
            var offset = round * state.Length;
            for (var i = 0; i < state.Length; i++) state[i] ^= m_RoundKey[offset + i];
        }

        void ShiftRows(byte[] state, bool inverse)
        {
            var row = new byte[m_Nb];
            for (var r = 1; r < 4; r++)
            {
                for (var c = 0; c < m_Nb; c++)
                {
                    var from = inverse ? (c - m_Shift[r] + m_Nb) % m_Nb : (c + m_Shift[r]) % m_Nb;
                    row[c] = state[from * 4 + r];
                }
                for (var c = 0; c < m_Nb; c++) state[c * 4 + r] = row[c];
            }
        }

        void MixColumns(byte[] state, bool inverse)
        {
            for (var c = 0; c < m_Nb; c++)
            {
                var o = c * 4;
                byte a0 = state[o], a1 = state[o + 1], a2 = state[o + 2], a3 = state[o + 3];
                if (inverse)
                {
                    state[o] = (byte)(Mul(a0, 14) ^ Mul(a1, 11) ^ Mul(a2, 13) ^ Mul(a3, 9));
                    state[o + 1] = (byte)(Mul(a0, 9) ^ Mul(a1, 14) ^ Mul(a2, 11) ^ Mul(a3, 13));
                    state[o + 2] = (byte)(Mul(a0, 13) ^ Mul(a1, 9) ^ Mul(a2, 14) ^ Mul(a3, 11));
                    state[o + 3] = (byte)(Mul(a0, 11) ^ Mul(a1, 13) ^ Mul(a2, 9) ^ Mul(a3, 14));
                }
                else
                {
                    state[o] = (byte)(Mul(a0, 2) ^ Mul(a1, 3) ^ a2 ^ a3);
                    state[o + 1] = (byte)(a0 ^ Mul(a1, 2) ^ Mul(a2, 3) ^ a3);
                    state[o + 2] = (byte)(a0 ^ a1 ^ Mul(a2, 2) ^ Mul(a3, 3));
                    state[o + 3] = (byte)(Mul(a0, 3) ^ a1 ^ a2 ^ Mul(a3, 2));
                }
            }
        }

        void Encrypt(byte[] state)
        {
            AddRoundKey(state, 0);
            for (var round = 1; round <= m_Nr; round++)
            {
                for (var i = 0; i < state.Length; i++) state[i] = s_Sbox[state[i]];
                ShiftRows(state, false);
                if (round != m_Nr) MixColumns(state, false);
                AddRoundKey(state, round);
            }
        }

        void Decrypt(byte[] state)
        {
            AddRoundKey(state, m_Nr);
            for (var round = m_Nr - 1; round >= 0; round--)
            {
                ShiftRows(state, true);
                for (var i = 0; i < state.Length; i++) state[i] = s_InvSbox[state[i]];
                AddRoundKey(state, round);
                if (round != 0) MixColumns(state, true);
            }
        }
    }
}
