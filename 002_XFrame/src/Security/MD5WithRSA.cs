/*
 * Creates and checks MD5-with-RSA signatures using keys from X.509 certificate files, and encodes
 * byte arrays as lowercase hex. Signing loads a certificate with its private key, encodes the text
 * and returns the signature as Base64. Verification reads a PEM certificate and exports its public
 * key as XML. It then gets a shared RSA provider from TeltevanRsaCryptProvider, which keeps one
 * instance for the most recent key, and locks that instance while verifying.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.IO;
using System.Text;
using XFrame.Util;

namespace XFrame.Security
{
	public class MD5WithRSA
	{
		/// <summary>
		/// 使用证书私钥对字符串进行MD5withRSA签名
		/// </summary>
		/// <param name="fileName">文件名</param>
		/// <param name="password">密码</param>
		/// <param name="strdata">要签名的字符串</param>
		/// <param name="encoding">字符串编码控制码字符集</param>
		/// <returns>返回Base64编码的签名</returns>
		public static string SignData(string fileName, string password, string strdata, string encoding = "UTF-8")
		{
			X509Certificate2 cert;
			// A null or empty password opens the file with the password-less constructor.
			if (string.IsNullOrEmpty(password))
				cert = new X509Certificate2(fileName);
			else
			{
				cert = new X509Certificate2(fileName, password);
			}
			RSACryptoServiceProvider rsa_provider = cert.PrivateKey as RSACryptoServiceProvider;
			byte[] bs = Encoding.GetEncoding(encoding).GetBytes(strdata);
			// SignData with "MD5" hashes the encoded bytes with MD5 and signs that digest with the
			// certificate's private key.
			byte[] result = rsa_provider.SignData(bs, "MD5");
			return Convert.ToBase64String(result);
		}

		/// <summary>
		/// 字节数组转十六进制字符串
		/// </summary>
		/// <param name="bcd"></param>
		/// <returns></returns>
		public static string bytesToHexStr(byte[] bcd)
		{
            StringBuilder s = new StringBuilder(bcd.Length * 2);

            // Each byte yields two characters, high nibble first: 0x3C gives "3c", so the output
            // is always twice the input length.
            for (int i = 0; i < bcd.Length; i++)
            {
                s.Append(bcdLookup[(bcd[i] >> 4) & 0x0f]);
                s.Append(bcdLookup[bcd[i] & 0x0f]);
            }
            
            return s.ToString();
		}
		static char[]bcdLookup = {'0', '1', '2', '3', '4', '5', '6', '7',
                                              '8', '9', 'a', 'b', 'c', 'd', 'e', 'f'};

		
		/// <summary>
        /// 使用RSA和MD5验证签名的公共密钥证书（公钥）文件LoadCertFile，原始字符串，签名的字符串
        /// </summary>
        /// <param name="contentForSign"></param>
        /// <param name="signedData"></param>
        /// <param name="publicKeyPath"></param>
        /// <returns></returns>
        public static bool RsaVerifySign(string contentForSign, string signedData, string publicKeyPath)
        {
            //证书内容
            string cerStr = string.Empty;
            using (var fs = new FileStream(publicKeyPath,FileMode.Open,FileAccess.Read))
            using (StreamReader sr = new StreamReader(fs))
            {
                cerStr = sr.ReadToEnd().Trim();
            }
            // Removing the PEM armor lines and line breaks leaves only the Base64 body, which
            // decodes to the DER certificate bytes.
            cerStr = cerStr.Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace("\r", "").Replace("\n", "");
            var certByteArray = Convert.FromBase64String(cerStr);
            X509Certificate2 cer = new X509Certificate2(certByteArray);
            var rsa = (RSACryptoServiceProvider)cer.PublicKey.Key;
            string keyString = rsa.ToXmlString(false);

            RSACryptoServiceProvider providerPub = TeltevanRsaCryptProvider.GetInstanceForVerifySign(keyString);
            // The provider lives in a static cache shared by every caller, so verification holds
            // its lock. The content is always encoded as UTF-8 here, whatever encoding was used to
            // sign it.
            lock (providerPub)
                return providerPub.VerifyData(System.Text.Encoding.UTF8.GetBytes(contentForSign), new MD5CryptoServiceProvider(), Convert.FromBase64String(signedData));
        }

        /// <summary>
        /// 签名代码
        /// </summary>
        /// <param name="plain"></param>
        /// <param name="privateKeyPath"></param>
        /// <param name="privateKeyPwd"></param>
        /// <param name="encoding"></param>
        /// <returns></returns>
        public static string SignData(string plain, string privateKeyPath, string privateKeyPwd, Encoding encoding)
        {
            X509Certificate2 cert = new X509Certificate2(privateKeyPath, privateKeyPwd);

            RSACryptoServiceProvider rsaPrivate = cert.PrivateKey as RSACryptoServiceProvider;

            Byte[] clearBytes = encoding.GetBytes(plain);

            Byte[] signedBytes = rsaPrivate.SignData(clearBytes, "MD5");

            // InsertLineBreaks wraps the Base64 text every 76 characters, unlike the other
            // SignData overload, which returns one unbroken line.
            return Convert.ToBase64String(signedBytes, Base64FormattingOptions.InsertLineBreaks);
        }
	}

	/// <summary>
	/// RSA公钥私钥类
	/// </summary>
	public class TeltevanRsaCryptProvider
	{
		private static readonly object SignObj = new object();
		private static readonly object VerifySignObj = new object();

		private static RSACryptoServiceProvider _providerForVerifySign;
		private static string _publicKeyForVerifySign;

		/// <summary>
		/// Returns the cached provider while the same public key XML keeps arriving. A different
		/// key builds a new provider and replaces the cached one, and the lock makes that
		/// check-and-replace atomic.
		/// </summary>
		public static RSACryptoServiceProvider GetInstanceForVerifySign(string publicKey)
		{
			lock (VerifySignObj)
			{
				if (null == _providerForVerifySign || _publicKeyForVerifySign != publicKey)
				{
					//公钥
					RSACryptoServiceProvider pub = new RSACryptoServiceProvider();
					pub.FromXmlString(publicKey);
					//公钥
					_providerForVerifySign = pub;
					_publicKeyForVerifySign = publicKey;
				}
				return _providerForVerifySign;
			}
		}

	}
}
