/*
 * Stateful SM2 encrypt/decrypt session: Init_enc or Init_dec fixes the shared point p2, Reset
 * seeds the KDF digest with x2‖y2 and the C3 digest with x2, Encrypt or Decrypt XOR data in place
 * against 32-byte KDF blocks while hashing the plaintext, and Dofinal adds y2 and emits C3. Call
 * Init first, then Encrypt or Decrypt any number of times, then Dofinal; one instance holds one
 * message's state.
 */
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Math.EC;

namespace XFrame.Security
{
    /// <summary>
    /// SM2 公钥加密 (GM/T 0003.4): C1 = k·G, C2 = M xor KDF(x2‖y2), C3 = SM3(x2‖M‖y2)
    /// </summary>
    public class Cipher
    {
        private int ct;
        private ECPoint p2;
        private SM3Digest sm3keybase;
        private SM3Digest sm3c3;
        /// <summary>
        /// Current 32-byte SM3 output used as keystream; keyOff is the next unused byte and ct the
        /// counter for the next block.
        /// </summary>
        private readonly byte[] key = new byte[32];
        private int keyOff;

        /// <summary>
        /// 加密初始化: 随机 k, 返回 C1 = k·G, 并保留 (x2, y2) = k·userKey
        /// </summary>
        public ECPoint Init_enc(SM2 sm2, ECPoint userKey)
        {
            AsymmetricCipherKeyPair keypair = sm2.ecc_key_pair_generator.GenerateKeyPair();
            BigInteger k = ((ECPrivateKeyParameters)keypair.Private).D;
            ECPoint c1 = ((ECPublicKeyParameters)keypair.Public).Q;
            // Normalize gives affine coordinates, which Reset and Dofinal read as x2 and y2.
            p2 = userKey.Multiply(k).Normalize();
            Reset();
            return c1;
        }

        /// <summary>
        /// 解密初始化: (x2, y2) = d·C1
        /// </summary>
        public void Init_dec(BigInteger userD, ECPoint c1)
        {
            p2 = c1.Multiply(userD).Normalize();
            Reset();
        }

        /// <summary>
        /// 原地加密
        /// </summary>
        public void Encrypt(byte[] data)
        {
            // Both directions hash the plaintext: Encrypt before the XOR, Decrypt after it.
            sm3c3.BlockUpdate(data, 0, data.Length);
            Xor(data);
        }

        /// <summary>
        /// 原地解密
        /// </summary>
        public void Decrypt(byte[] data)
        {
            Xor(data);
            sm3c3.BlockUpdate(data, 0, data.Length);
        }

        /// <summary>
        /// 写出 C3
        /// </summary>
        public void Dofinal(byte[] c3)
        {
            // c3 needs room for 32 bytes from index 0; the digest is finished here, so this call
            // comes last.
            byte[] y2 = p2.AffineYCoord.GetEncoded();
            sm3c3.BlockUpdate(y2, 0, y2.Length);
            sm3c3.DoFinal(c3, 0);
        }

        private void Reset()
        {
            sm3keybase = new SM3Digest();
            sm3c3 = new SM3Digest();

            byte[] x2 = p2.AffineXCoord.GetEncoded();
            sm3keybase.BlockUpdate(x2, 0, x2.Length);
            sm3c3.BlockUpdate(x2, 0, x2.Length);

            byte[] y2 = p2.AffineYCoord.GetEncoded();
            sm3keybase.BlockUpdate(y2, 0, y2.Length);

            // ct starts at 1 and the first block is derived at once, leaving ct at 2.
            ct = 1;
            NextKey();
        }

        /// <summary>
        /// KDF: SM3(x2‖y2‖ct), ct 为 32 位大端计数
        /// </summary>
        private void NextKey()
        {
            // Copying the base digest reuses the hashed x2‖y2 prefix, so only the four counter
            // bytes are added, e.g. ct 1 adds 00 00 00 01.
            var sm3keycur = new SM3Digest(sm3keybase);
            sm3keycur.Update((byte)(ct >> 24));
            sm3keycur.Update((byte)(ct >> 16));
            sm3keycur.Update((byte)(ct >> 8));
            sm3keycur.Update((byte)ct);
            sm3keycur.DoFinal(key, 0);
            keyOff = 0;
            ct++;
        }

        private void Xor(byte[] data)
        {
            for (int i = 0; i < data.Length; i++)
            {
                // A new block is derived after every 32 bytes, across calls too, e.g. a 70-byte
                // message uses blocks 1, 2 and 3 (32 + 32 + 6 bytes).
                if (keyOff == key.Length)
                {
                    NextKey();
                }
                data[i] ^= key[keyOff++];
            }
        }
    }
}
