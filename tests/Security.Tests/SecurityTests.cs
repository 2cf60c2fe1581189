/*
 * Exercises the signature and SM2 helpers of XFrame.Security against key files in the Data folder
 * beside the test binaries, and against BouncyCastle itself. An RSA signature made with a PFX is
 * verified with the PEM certificate, and a DSA signature made outside the library is verified. SM2
 * ciphertext is passed in both directions between SM2Utils and BouncyCastle's SM2Engine, so both
 * byte layouts are pinned down.
 */
using System;
using System.IO;
using System.Text;
using Org.BouncyCastle.Asn1.GM;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Utilities.Encoders;
using XFrame.Security;
using Xunit;

namespace Security.Tests
{
    public class SecurityTests
    {
        private static string DataFile(string name)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", name);
        }

        [Fact]
        public void RsaSignatureFromPfxVerifiesWithPemCertificate()
        {
            const string text = "XFrame RSA 签名";
            var signature = MD5WithRSA.SignData(DataFile("rsa.pfx"), "xframe", text);
            Assert.True(MD5WithRSA.RsaVerifySign(text, signature, DataFile("rsa.pem")));
            // One appended character must fail, showing the signature covers the whole text.
            Assert.False(MD5WithRSA.RsaVerifySign(text + ".", signature, DataFile("rsa.pem")));

            // This overload returns the signature wrapped into CRLF-separated lines, and
            // verification still accepts it.
            var wrapped = MD5WithRSA.SignData(text, DataFile("rsa.pfx"), "xframe", Encoding.UTF8);
            Assert.Contains("\r\n", wrapped);
            Assert.True(MD5WithRSA.RsaVerifySign(text, wrapped, DataFile("rsa.pem")));
            // Hex output is lowercase with two digits per byte, keeping the leading zero of 0x0f.
            Assert.Equal("0fa0", MD5WithRSA.bytesToHexStr(new byte[] {0x0f, 0xa0}));
        }

        [Fact]
        public void DsaSignatureMadeByOpensslVerifies()
        {
            // openssl dgst -sha1 -sign dsa.key over the UTF-8 text, with the key of Data/dsa.cer.
            const string signature = "MCwCFFnl0iyvw0cmbR3IFhoJlRc4qqT1AhR5g9pVxdRD9/AgqvrfVCtx7ZEKgw==";
            Assert.True(DSAUtil.Verify("XFrame DSA 签名", signature, DataFile("dsa.cer")));
            Assert.False(DSAUtil.Verify("XFrame DSA 签名.", signature, DataFile("dsa.cer")));
        }

        /// <summary>
        /// Makes a fresh key pair on the sm2p256v1 curve and also returns it as hex strings in the
        /// form SM2Utils takes: the public point's encoding, and the private scalar as unsigned
        /// big-endian bytes.
        /// </summary>
        private static AsymmetricCipherKeyPair NewSm2KeyPair(out string publicKey, out string privateKey)
        {
            var curve = GMNamedCurves.GetByName("sm2p256v1");
            var generator = new ECKeyPairGenerator();
            generator.Init(new ECKeyGenerationParameters(new ECDomainParameters(curve.Curve, curve.G, curve.N), new SecureRandom()));
            var keyPair = generator.GenerateKeyPair();
            publicKey = Hex.ToHexString(((ECPublicKeyParameters)keyPair.Public).Q.GetEncoded());
            privateKey = Hex.ToHexString(((ECPrivateKeyParameters)keyPair.Private).D.ToByteArrayUnsigned());
            return keyPair;
        }

        [Fact]
        public void Sm2EncryptsAndDecryptsLikeBouncyCastle()
        {
            const string text = "SM2 国密 round trip, long enough to take a second KDF block: 0123456789";
            string publicKey, privateKey;
            var keyPair = NewSm2KeyPair(out publicKey, out privateKey);

            var cipherText = SM2Utils.Encrypt(publicKey, text);
            Assert.Matches("^04[0-9A-F]+$", cipherText);
            Assert.Equal(text, SM2Utils.Decrypt(privateKey, cipherText));

            // Decrypting Encrypt's output with the bare engine shows the hex string is plain
            // C1C2C3 with no extra framing.
            var engine = new SM2Engine();
            engine.Init(false, keyPair.Private);
            var bytes = Hex.Decode(cipherText);
            Assert.Equal(text, Encoding.UTF8.GetString(engine.ProcessBlock(bytes, 0, bytes.Length)));

            engine.Init(true, new ParametersWithRandom(keyPair.Public));
            var plain = Encoding.UTF8.GetBytes(text);
            Assert.Equal(text, SM2Utils.Decrypt(privateKey, Hex.ToHexString(engine.ProcessBlock(plain, 0, plain.Length))));

            // EncryptV2 returns Base64 in C1C3C2 order: 65 bytes of point, 32 bytes of digest,
            // then the ciphertext body. The copies below move it to C1C2C3. For a 70-byte text,
            // the 167-byte buffer gets the body at 65..134 and the digest at 135..166.
            var v2 = Convert.FromBase64String(SM2Utils.EncryptV2(publicKey, text));
            var c1c2c3 = new byte[v2.Length];
            Array.Copy(v2, 0, c1c2c3, 0, 65);
            Array.Copy(v2, 97, c1c2c3, 65, v2.Length - 97);
            Array.Copy(v2, 65, c1c2c3, v2.Length - 32, 32);
            engine.Init(false, keyPair.Private);
            Assert.Equal(text, Encoding.UTF8.GetString(engine.ProcessBlock(c1c2c3, 0, c1c2c3.Length)));

            // An empty text gives null from both methods. EncryptV2 runs on a task with a 10
            // second wait, so a call that never returns fails instead of stalling the run.
            Assert.Null(SM2Utils.Encrypt(publicKey, ""));
            var empty = System.Threading.Tasks.Task.Run(() => SM2Utils.EncryptV2(publicKey, ""));
            Assert.True(empty.Wait(10000) && empty.Result == null);
        }

        [Fact]
        public void ChangedSm2CipherTextIsRefused()
        {
            string publicKey, privateKey;
            NewSm2KeyPair(out publicKey, out privateKey);
            var cipherText = SM2Utils.Encrypt(publicKey, "text");
            // Hex position 130 is the first character after the 65-byte C1 point, which is the
            // first byte of the body. The digit is always changed to a different one, so
            // decryption's digest check must reject the result.
            var changed = cipherText.Substring(0, 130) + (cipherText[130] == '0' ? '1' : '0') + cipherText.Substring(131);

            Assert.Throws<InvalidCipherTextException>(() => SM2Utils.Decrypt(privateKey, changed));
        }
    }
}
