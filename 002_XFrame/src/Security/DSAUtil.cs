/*
 * Signs UTF-8 text with the DSA private key from a password-protected certificate file, and checks
 * such signatures against a certificate's public key with BouncyCastle. Sign hashes with SHA-1 and
 * gets .NET's 40-byte r||s signature. ConvertToDsaSignatureToJavaEncoding then rewrites it as a
 * DER SEQUENCE of two INTEGERs, the form Verify reads back. Both methods are static and keep no
 * state between calls.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.X509;
using Org.BouncyCastle.Utilities.Encoders;
using Org.BouncyCastle.Security;
using X509Certificate = Org.BouncyCastle.X509.X509Certificate;

namespace XFrame.Security
{
    public class DSAUtil
    {
        public static string Sign(string text, string privateKey, string password)
        {
            // privateKey is the path of a certificate file holding the private key, opened with
            // password. The cast throws unless that key is a DSACryptoServiceProvider.
            X509Certificate2 c = new X509Certificate2(privateKey, password);
            DSACryptoServiceProvider dsa = (DSACryptoServiceProvider)c.PrivateKey;
            DSASignatureFormatter f = new DSASignatureFormatter(dsa);
            f.SetHashAlgorithm("SHA1");

            SHA1Managed sha = new SHA1Managed();
            byte[] signDataBuffer = sha.ComputeHash(Encoding.UTF8.GetBytes(text));
            // CreateSignature takes the 20-byte SHA-1 hash, not the text, and returns r and s as
            // 20 bytes each.
            byte[] signBuf = f.CreateSignature(signDataBuffer);
           
            signBuf = ConvertToDsaSignatureToJavaEncoding(signBuf);

            return Convert.ToBase64String(signBuf);
        }

        public static Boolean Verify(string text, string signature, string publicKey)
        {
            X509Certificate2 c = new X509Certificate2(publicKey);

            X509CertificateParser p = new X509CertificateParser();
            // The .NET certificate is parsed again from its raw DER bytes so that BouncyCastle can
            // supply the public key.
            X509Certificate bc = p.ReadCertificate(c.RawData);

            ISigner signer = SignerUtilities.GetSigner(SignerUtilities.GetObjectIdentifier("DSA"));
            signer.Init(false, bc.GetPublicKey());

            byte[] signData = Encoding.UTF8.GetBytes(text);
            // The signer gets the raw text bytes and hashes them itself, so no hash is computed
            // here as it is in Sign.
            signer.BlockUpdate(signData, 0, signData.Length);
            
            byte[] signBuf=Convert.FromBase64String(signature);
            return signer.VerifySignature(signBuf);
        }

        private static byte[] ConvertToDsaSignatureToJavaEncoding(byte[] dsa)
        {
            if (dsa.Length != 40)
                throw new ArgumentException("dsa", "DSA signature should always be 40 bytes long");

            byte[] tmp0 = new byte[20], tmp1 = new byte[20];
            Array.Copy(dsa, 0, tmp0, 0, 20);
            Array.Copy(dsa, 20, tmp1, 0, 20);

            byte[] r = ToComplementTwo(tmp0);
            byte[] s = ToComplementTwo(tmp1);

            // r and s are at most 21 bytes each, so the body length r + s + 4 is at most 46 and
            // fits DER's one-byte short length. For example, r of 21 bytes and s of 19 gives
            // ret[1] = 44 and 46 bytes in all.
            byte[] ret = new byte[r.Length + s.Length + 6];

            ret[0] = 0x30;
            ret[1] = (byte)(r.Length + s.Length + 4);
            ret[2] = 0x02;
            ret[3] = (byte)r.Length;
            Array.Copy(r, 0, ret, 4, r.Length);
            ret[r.Length + 4] = 0x02;
            ret[r.Length + 5] = (byte)s.Length;
            Array.Copy(s, 0, ret, r.Length + 6, s.Length);

            return ret;
        }

        /// <summary>
        /// 转补码 :https://zh.wikipedia.org/wiki/%E4%BA%8C%E8%A3%9C%E6%95%B8
        /// </summary>
        /// <param name="d"></param>
        /// <returns></returns>
        private static byte[] ToComplementTwo(byte[] d)
        {
            int i = 0;
            // Leading zero bytes are dropped, and one 0x00 is put in front when the top bit is set
            // so the DER INTEGER reads as positive. So 0x9A... becomes 0x00 0x9A..., and 0x00
            // 0x45... becomes 0x45....
            while (i < d.Length && d[i] == 0)
                ++i;

            var flag = (d[i] & 0x80) == 0x80 ? 1 : 0;

            byte[] v = new byte[d.Length - i + flag];
            Array.Copy(d, i, v, flag, d.Length - i);
            return v;
        }

        private static byte[] ConvertJavaEncodingToDSASignature (byte[] signature)
        {
             Asn1InputStream seq = new Asn1InputStream(new MemoryStream(signature)) {};
             var s = seq.ReadObject() as DerSequence;


            // GetEncoded includes each INTEGER's tag and length bytes, so the last 20 bytes of
            // each are taken to rebuild the 40-byte r||s layout.
            byte[] r = s[0].GetEncoded();
            byte[] sd = s[1].GetEncoded();
            byte[] bytes = new byte[40];
            Array.Copy(r, r.Length - 20, bytes, 0, 20);
            Array.Copy(sd, sd.Length - 20, bytes, 20, 20);

            return bytes;
        }
        
    }
}
