/*
 * Encrypts text with an SM2 public key given as hex, and decrypts hex ciphertext with a private
 * key given as hex. Encrypt and Decrypt use the Cipher and SM2 helpers and share one layout: C1
 * point, then C2 ciphertext, then a 32-byte C3 check value, written as uppercase hex. EncryptV2
 * uses BouncyCastle's SM2Engine on the sm2p256v1 curve instead, reorders the output to C1, C3, C2,
 * and returns Base64.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using Org.BouncyCastle.Asn1.GM;
using Org.BouncyCastle.Asn1.X9;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Math.EC;
using Org.BouncyCastle.Utilities.Encoders;
using XFrame.Util;
using ValueChecker = XFrame.Util._v;
using ECPoint = Org.BouncyCastle.Math.EC.ECPoint;

namespace XFrame.Security
{
    public class SM2Utils
    {
        public static string Encrypt(string publicKey, string sourceData)
        {
            // The public key is hex-decoded and the text is taken as UTF-8 bytes. Empty input on
            // either side returns null.
            return Encrypt(Hex.Decode(publicKey), Encoding.UTF8.GetBytes(sourceData));
        }
        public static string EncryptV2(string publicKey, string sourceData, Encoding encoding = null)
        {
            var gmParam = GMNamedCurves.GetByName("sm2p256v1");
            var ecDomainParameters = new ECDomainParameters(gmParam.Curve, gmParam.G, gmParam.N);
            var publicKeyBytes = Hex.Decode(publicKey);
            var ecPoint = gmParam.Curve.DecodePoint(publicKeyBytes);
            var ecPublicKeyParam = new ECPublicKeyParameters(ecPoint, ecDomainParameters);
            var engine = new SM2Engine();
            engine.Init(true, new ParametersWithRandom(ecPublicKeyParam));
            // A missing encoding defaults to UTF-8.
            if (ValueChecker.IsNull(encoding))
            {
                encoding = Encoding.UTF8;
            }
            byte[] src = encoding.GetBytes(sourceData);
            // Empty text returns null, as in Encrypt: the engine does not end on zero bytes.
            if (src.Length == 0) return null;
            byte[] enc = engine.ProcessBlock(src, 0, src.Length);
            // C1 is an uncompressed point. With a 256-bit field, (256 + 7) / 8 = 32 bytes per
            // coordinate, doubled to 64, plus one prefix byte gives 65.
            var c1Length = ((gmParam.Curve.FieldSize + 7) / 8 << 1) + 1;
            const int c3Length = 32;
            byte[] tmp = new byte[enc.Length];
            // The copies move the engine output into a new order: the first 65 bytes, then the
            // last 32, then the bytes in between. C1‖C2‖C3 thus becomes C1‖C3‖C2.
            Array.Copy(enc, 0, tmp, 0, c1Length);
            Array.Copy(enc, enc.Length - c3Length, tmp, c1Length, c3Length);
            Array.Copy(enc, c1Length, tmp, c1Length + c3Length, enc.Length - c1Length - c3Length);
            return Base64.ToBase64String(tmp);
        }
        /// <summary>
        /// sm2公钥加密
        /// </summary>
        /// <param name="publicKey"></param>
        /// <param name="data">明文字符串</param>
        /// <returns></returns>
        static string Encrypt(byte[] publicKey, byte[] data)
        {
            if (publicKey == null || publicKey.Length == 0)
            {
                return null;
            }

            if (data == null || data.Length == 0)
            {
                return null;
            }

            // The copy is what is handed to cipher.Encrypt and later hex-encoded as the middle
            // part, so data itself is never passed to the cipher.
            byte[] source = new byte[data.Length];
            Array.Copy(data, 0, source, 0, data.Length);

            Cipher cipher = new Cipher();
            SM2 sm2 = SM2.Instance;

            ECPoint userKey = sm2.ecc_curve.DecodePoint(publicKey);

            // Init_enc must come before Encrypt, and Dofinal must come last to write the 32-byte
            // C3 value.
            ECPoint c1 = cipher.Init_enc(sm2, userKey);
            cipher.Encrypt(source);
            byte[] c3 = new byte[32];
            cipher.Dofinal(c3);

            string result = Encoding.Default.GetString(Hex.Encode(c1.GetEncoded()));

            result += Encoding.Default.GetString(Hex.Encode(source)) + Encoding.Default.GetString(Hex.Encode(c3));
            return result.ToUpper();
        }

        /// <summary>
        /// sm2私钥解密
        /// </summary>
        /// <param name="privateKey"></param>
        /// <param name="cipherText">密文字符串</param>
        /// <returns></returns>
        public static string Decrypt(string privateKey, string cipherText)
        {
            return Encoding.UTF8.GetString(
                Decrypt(
                Hex.Decode(privateKey),
                Hex.Decode(cipherText)));
        }


        /// <summary>
        /// sm2私钥解密
        /// </summary>
        /// <param name="privateKey"></param>
        /// <param name="encryptedData"></param>
        /// <returns></returns>
        private static byte[] Decrypt(byte[] privateKey, byte[] encryptedData)
        {
            if (privateKey == null || privateKey.Length == 0)
            {
                return null;
            }

            if (encryptedData == null || encryptedData.Length == 0)
            {
                return null;
            }

            // 加密字节数组转换为十六进制的字符串 长度变为encryptedData.length * 2
            string data = Encoding.Default.GetString(Hex.Encode(encryptedData));
            /***分解加密字串
             * （C1 = C1标志位2位 + C1实体部分128位 = 130）
             * （C3 = Hash值256位 = 64）
             * * */
            byte[] c1Bytes = Hex.Decode(Encoding.Default.GetBytes(data.Substring(0, 130)));
            // The fixed parts take 65 bytes for C1 and 32 for C3. A 100-byte ciphertext therefore
            // has 3 bytes of C2, found at hex offset 130 and followed by 64 hex digits of C3.
            int c2Len = encryptedData.Length - 97;
            byte[] c2 = Hex.Decode(Encoding.Default.GetBytes(data.Substring(130, 2 * c2Len)));
            byte[] c3 = Hex.Decode(Encoding.Default.GetBytes(data.Substring(130 + 2 * c2Len, 64)));

            SM2 sm2 = SM2.Instance;
            BigInteger userD = new BigInteger(1, privateKey);

            // 通过C1实体字节来生成ECPoint
            ECPoint c1 = sm2.ecc_curve.DecodePoint(c1Bytes);
            Cipher cipher = new Cipher();
            cipher.Init_dec(userD, c1);
            cipher.Decrypt(c2);
            byte[] computedC3 = new byte[32];
            cipher.Dofinal(computedC3);
            // The C3 computed during decryption must match the received one. The comparison takes
            // constant time, and a mismatch throws InvalidCipherTextException.
            if (!Org.BouncyCastle.Utilities.Arrays.ConstantTimeAreEqual(c3, computedC3))
            {
                throw new InvalidCipherTextException("invalid cipher text");
            }

            //返回解密结果
            return c2;
        }
    }
}
