using System;
using System.Security.Cryptography;
using System.Text;
using System.IO;
using System.Text.RegularExpressions;
using XFrame.Data;
using ValueChecker = XFrame.Util._v;

namespace XFrame.Util
{
    /// <summary>
    /// 加密解密
    /// </summary>
    public static class Coder
    {
        private static int _uniqueIndex = 0;
        private static int _randomIndex = 0;
        private static readonly string DES_VECTOR = "PLACEHOLDER_SECRET_KEY_0123456789ABC".Substring(0, 20);
        private static readonly string DES_KEY = "PLACEHOLDER_SECRET_KEY_0123456789ABC".Substring("PLACEHOLDER_SECRET_KEY_0123456789ABC".Length - 8);
        private static readonly string PADING_KEY = "PLACEHOLDER_SECRET_KEY_0123456789ABC".Substring(3, 12);
        private static JLogger _logger;
        public static JLogger Logger
        {
            get { return _logger ?? (_logger = new JLogger(typeof(Coder)));}
        }

        /// <summary>
        /// 生成随机数生成对象
        /// </summary>
        /// <returns></returns>
        private static Random GenerateRandom()
        {
            if (_randomIndex >= 10000)
                _randomIndex = 0;
            _randomIndex++;
            return new Random(_randomIndex + (int)DateTime.Now.Ticks);
        }

        /// <summary>
        /// 生成自动编号字符串
        /// </summary>
        /// <returns></returns>
        public static string GenerateUniqueCode()
        {
            if (_uniqueIndex >= 10000)
                _uniqueIndex = 0;
            _uniqueIndex++;
            return "ID_" + DateTime.Now.ToString("yyyyMMddHHmmssfffffff").Replace("+", "_") + "_" + _uniqueIndex;
        }

        /// <summary>
        /// 生成随机字符串
        /// </summary>
        /// <returns></returns>
        public static string GenerateRandomCode(int size, bool includeUpper, bool includeLower, bool includeNumeric)
        {
            var source = string.Empty;
            if (includeUpper)
            {
                source += "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
            }
            if (includeLower)
            {
                source += "abcdefghijklmnopqrstuvwxyz";
            }
            if (includeNumeric)
            {
                source += "0123456789";
            }

            var sourceLen = source.Length;
            if (size <= 0 || sourceLen <= 0)
                return string.Empty;

            var result = new StringBuilder();

            using (var rng = new RNGCryptoServiceProvider())
            {
                var buffer = new byte[4];
                for (var i = 0; i < size; i++)
                {
                    rng.GetBytes(buffer);
                    var remainder = (int)(BitConverter.ToUInt32(buffer, 0) % (uint)sourceLen);
                    result.Append(source.Substring(remainder, 1));
                }
            }
            return result.ToString();
        }

        /// <summary>
        /// 生成随机字符串
        /// </summary>
        /// <returns></returns>
        public static string GenerateRandomCode(int size)
        {
            return GenerateRandomCode(size, true, true, true);
        }

        /// <summary>
        /// 生成序列码
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static string GenerateSerialNumber(string key)
        {
            var p = EncryptByMD5(ValueConverter.ReverseString(key) + "PLACEHOLDER_SECRET_KEY_0123456789ABC")
                + EncryptByMD5(key);
            var reg = new Regex(@"\W");
            var p2 = reg.Replace(p, String.Empty).ToUpper() + "PLACEHOLDER_SECRET_KEY_0123456789ABC";
            if (p2.Length > 25)
                p2 = p2.Substring(0, 25);

            var rval = string.Empty;
            var parts = p2.ToCharArray();
            for (int i = 0; i < parts.Length; i++)
            {
                if (i != 0 &&
                    i % 5 == 0)
                    rval += "-";
                rval += parts[i];
            }
            return rval;
        }

        /// <summary>
        /// DES加密数据(失败返回空)
        /// </summary>
        /// <param name="data">待加密数据</param>
        /// <returns></returns>
        public static string EncryptByDES(string data)
        {
            byte[] btKey = Encoding.UTF8.GetBytes(DES_KEY);
            byte[] btIv = Encoding.UTF8.GetBytes(DES_VECTOR);
            using (var dcsp = new DESCryptoServiceProvider())
            using (var ms = new MemoryStream())
            {
                var inData = Encoding.UTF8.GetBytes(data);
                try
                {
                    using (var cs = new CryptoStream(ms, dcsp.CreateEncryptor(btKey, btIv), CryptoStreamMode.Write))
                    {
                        cs.Write(inData, 0, inData.Length);
                        cs.FlushFinalBlock();
                    }
                    return Convert.ToBase64String(ms.ToArray());
                }
                catch (Exception e)
                {
                    Logger.Error(e);
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// DES解密数据(失败返回空)
        /// </summary>
        /// <param name="data">待解密数据</param>
        /// <returns></returns>
        public static string DecryptByDES(string data)
        {
            byte[] btKey = Encoding.UTF8.GetBytes(DES_KEY);
            byte[] btIv = Encoding.UTF8.GetBytes(DES_VECTOR);
            using (var dcsp = new DESCryptoServiceProvider())
            using (var ms = new MemoryStream())
            {
                try
                {
                    var inData = Convert.FromBase64String(data);
                    using (var cs = new CryptoStream(ms, dcsp.CreateDecryptor(btKey, btIv), CryptoStreamMode.Write))
                    {
                        cs.Write(inData, 0, inData.Length);
                        cs.FlushFinalBlock();
                    }
                    return Encoding.UTF8.GetString(ms.ToArray());
                }
                catch (Exception ex)
                {
                    Logger.Error("XFrame.Util.Coder", ex.Message, new Exception(Environment.StackTrace));
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// 按照移位算法加密
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static string EncryptByShift(string data)
        {
            if (ValueChecker.IsEmpty(data))
                return string.Empty;

            //后缀
            var tag = data.Trim() + PADING_KEY;

            //加密数据字符串逢4补足A
            var i = tag.Length % 4;
            if (i > 0)
                tag = tag + "".PadLeft(4 - i, 'A');

            var charArray = tag.ToCharArray();
            var tagLength = tag.Length;
            var iter = tag.Length / 4;//移位次数
            var encString = new StringBuilder(256);

            for (var j = 0; j < iter; j++)
            {
                encString.Append(charArray[tagLength - j - 1]);
                encString.Append(charArray[iter + j]);
                encString.Append(charArray[iter - j - 1]);
                encString.Append(charArray[iter + iter + j]);
            }
            var lines = new StringBuilder(256);
            for (var j = 0; j < encString.Length; j++)
            {
                lines.Append(encString[j]);
                if ((j + 1) % 50 == 0)
                    lines.Append("\r\n");
            }
            return lines.ToString();
        }

        /// <summary>
        /// 按照移位算法解密
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static string DecryptByShift(string data)
        {
            if (ValueChecker.IsEmpty(data))
                return string.Empty;

            // Only the line breaks that EncryptByShift puts after every 50 characters are removed,
            // and the end is trimmed only when the length shows that whitespace was added to it:
            // the text's own spaces and line breaks can stand there too.
            var tag = Regex.Replace(data.TrimStart(), "(.{50})\r\n", "$1", RegexOptions.Singleline);
            if (tag.Length % 4 > 0) tag = tag.TrimEnd();

            if (tag.Length % 4 > 0 ||
                tag.Length != Encoding.UTF8.GetByteCount(tag))
                return string.Empty;

            var encString = tag.ToCharArray();
            var stringLength = tag.Length;
            var str1 = string.Empty;
            var str2 = string.Empty;
            var str3 = string.Empty;
            var str4 = string.Empty;
            for (var i = 0; i < stringLength; i += 4)
            {
                str4 = encString[i] +
                               str4;
                str2 = str2 +
                              encString[i + 1];
                str1 = encString[i + 2] +
                              str1;
                str3 = str3 +
                              encString[i + 3];
            }

            var decStr = str1 + str2 + str3 + str4;

            //去掉后缀
            var index = decStr.IndexOf(PADING_KEY,StringComparison.OrdinalIgnoreCase);
            if (index >= 0)
                decStr = decStr.Substring(0, index);

            return decStr;
        }

        /// <summary>
        /// 加密
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static string Encrypt(string data)
        {
            var mid = EncryptByDES(data);
            mid = EncryptByShift(mid);
            return mid;
        }

        /// <summary>
        /// 解密
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static string Decrypt(string data)
        {
            var mid = DecryptByShift(data);
            mid = DecryptByDES(mid);
            return mid;
        }

        /// <summary>
        /// DES加密
        /// </summary>
        /// <param name="srcText">加密数据</param>
        /// <returns></returns>
        public static string DesEncrypt(string srcText)
        {
            return DesEncrypt(srcText, "YOUR_DES_KEY_HERE");
        }

        /// <summary>
        /// DES加密
        /// </summary>
        /// <param name="srcText">加密数据</param>
        /// <param name="encryptKey">加密字符串</param>
        /// <returns></returns>
        public static string DesEncrypt(string srcText, string encryptKey)
        {
            if (encryptKey.Length < 8)
                return string.Empty;
            string encryptText;
            byte[] iv = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
            try
            {
                byte[] key = Encoding.UTF8.GetBytes(encryptKey.Substring(0, 8));
                //创建一个DES加密服务提供者
                using (DESCryptoServiceProvider descsp = new DESCryptoServiceProvider())
                {
                    byte[] srcByte = Encoding.UTF8.GetBytes(srcText);
                    MemoryStream mStream = new MemoryStream();
                    CryptoStream cStream = new CryptoStream(mStream, descsp.CreateEncryptor(key, iv), CryptoStreamMode.Write);
                    cStream.Write(srcByte, 0, srcByte.Length);

                    cStream.FlushFinalBlock();
                    encryptText = Convert.ToBase64String(mStream.ToArray()); //加密后的byte数组
                }
            }
            catch
            {
                encryptText = string.Empty;
            }
            return encryptText;
        }

        /// <summary>
        /// DES解密
        /// </summary>
        /// <param name="encryptText">解密数据</param>
        /// <returns></returns>
        public static string DesDecrypt(string encryptText)
        {
            return DesDecrypt(encryptText, "YOUR_DES_KEY_HERE");
        }

        /// <summary>
        /// DES解密
        /// </summary>
        /// <param name="encryptText">解密数据</param>
        /// <param name="decryptKey"></param>
        /// <returns></returns>
        public static string DesDecrypt(string encryptText, string decryptKey)
        {
            if (decryptKey.Length < 8)
                return string.Empty;
            byte[] iv = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
            string decryptText;

            try
            {
                byte[] key = Encoding.UTF8.GetBytes(decryptKey.Substring(0, 8));
                //创建一个DES加密服务提供者
                using (DESCryptoServiceProvider descsp = new DESCryptoServiceProvider())
                {
                    byte[] enText = Convert.FromBase64String(encryptText);

                    MemoryStream mStream = new MemoryStream(); //实例化内存流
                    CryptoStream cStream = new CryptoStream(mStream, descsp.CreateDecryptor(key, iv), CryptoStreamMode.Write);
                    cStream.Write(enText, 0, enText.Length);
                    cStream.FlushFinalBlock();
                    UTF8Encoding utf8Encod = new UTF8Encoding();

                    decryptText = utf8Encod.GetString(mStream.ToArray());
                }
            }
            catch
            {
                decryptText = string.Empty;
            }
            return decryptText;
        }

        /// <summary>
        /// 生成关联编号(日期+10位流水)
        /// </summary>
        /// <returns></returns>
        public static string GetLinkId()
        {
            var r = GenerateRandom();
            var v = r.Next(0, 99999999);
            return string.Format("{0:MMddHHmmss}{1:0000000000}", DateTime.Now, v);
        }

        /// <summary>
        /// Computes a hash value for the specified text using the
        /// specified hashing algorithm.
        /// </summary>
        /// <param name="plainText">
        /// Text whose hash value will be computed.
        /// </param>
        /// <param name="hashAlgorithm">
        /// Name of the hashing algorithm to use for hashing. The following
        /// algorithms are currently supported (case-insensitive):
        /// MD5, SHA1, SHA256, SHA384, SHA512.
        /// If hashing algorithm is not specified or not recognized, MD5 will be used.
        /// </param>
        /// <param name="saltBytes">
        /// Salt bytes. This parameter can be null, in which case a
        /// random salt value will be generated. The length of the salt ranges
        /// from 4 to 7 bytes.
        /// </param>
        /// <returns>
        /// Base64-encoded hash value with the salt bytes appended.
        /// </returns>
        private static string ComputeHash(string plainText, string hashAlgorithm, byte[] saltBytes)
        {
            // If salt is not specified, generate it
            if (saltBytes == null)
            {
                // Define min and max salt sizes.
                const int minSaltSize = 4;
                const int maxSaltSize = 8;

                // Generate a random number for the size of the salt.
                var random = new Random();
                var saltSize = random.Next(minSaltSize, maxSaltSize);

                // Allocate a byte array, which will hold the salt.
                saltBytes = new byte[saltSize];

                // Initialize a random number generator.
                var rng = new RNGCryptoServiceProvider();

                // Fill the salt with cryptographically strong byte values.
                rng.GetNonZeroBytes(saltBytes);
                rng.Dispose();
            }
            var plainTextBytes = Encoding.UTF8.GetBytes(plainText);
            var plainTextWithSaltBytes = new byte[plainTextBytes.Length + saltBytes.Length];

            // Copy plain text bytes into resulting array.
            for (int i = 0; i < plainTextBytes.Length; i++)
                plainTextWithSaltBytes[i] = plainTextBytes[i];

            // Append salt bytes to the resulting array.
            for (int i = 0; i < saltBytes.Length; i++)
                plainTextWithSaltBytes[plainTextBytes.Length + i] = saltBytes[i];

            // Make sure hashing algorithm name is specified.
            if (hashAlgorithm == null)
                hashAlgorithm = string.Empty;

            HashAlgorithm hash;

            // Initialize appropriate hashing algorithm class.
            switch (hashAlgorithm.ToUpper())
            {
                case "SHA1":
                    hash = new SHA1Managed();
                    break;

                case "SHA256":
                    hash = new SHA256Managed();
                    break;

                case "SHA384":
                    hash = new SHA384Managed();
                    break;

                case "SHA512":
                    hash = new SHA512Managed();
                    break;

                default:

                    hash = new MD5CryptoServiceProvider();
                    break;
            }

            // Compute hash value of our plain text with appended salt.
            var hashBytes = hash.ComputeHash(plainTextWithSaltBytes);
            hash.Dispose();

            // Create array which will hold hash and original salt bytes.
            var hashWithSaltBytes = new byte[hashBytes.Length + saltBytes.Length];

            // Copy hash bytes into resulting array.
            for (int i = 0; i < hashBytes.Length; i++)
                hashWithSaltBytes[i] = hashBytes[i];

            // Append salt bytes to the result.
            for (int i = 0; i < saltBytes.Length; i++)
                hashWithSaltBytes[hashBytes.Length + i] = saltBytes[i];

            // Convert result into a base64-encoded string.
            return Convert.ToBase64String(hashWithSaltBytes);
        }

        /// <summary>
        /// Verifies given hash value using the specified hashing algorithm.
        /// </summary>
        /// <param name="plainText">
        /// Plain text to be verified against the specified hash.
        /// The function does not check whether this parameter is null. 
        /// </param>
        /// <param name="hashAlgorithm">
        /// Name of the hashing algorithm to use for hashing. The following
        /// algorithms are currently supported (case-insensitive):
        /// MD5, SHA1, SHA256, SHA384, SHA512.
        /// If hashing algorithm is not specified or not recognized, MD5 will be used.
        /// </param>
        /// <param name="hashValue">
        /// Base64-encoded hashed value against which to verify plain text.
        /// </param>
        /// <returns>
        /// If computed hash mathes the specified hash, the return value is true.
        /// Otherwise the return value is false.
        /// </returns>
        private static bool VerifyHash(string plainText,
                                       string hashAlgorithm,
                                       string hashValue)
        {
            // Convert base64-encoded hash value into a byte array.
            var hashWithSaltBytes = Convert.FromBase64String(hashValue);

            // Make sure hashing algorithm name is specified.
            if (hashAlgorithm == null)
                hashAlgorithm = string.Empty;

            // Determine the hash size in bits.
            int hashSizeInBits;
            switch (hashAlgorithm.ToUpper())
            {
                case "SHA1":
                    hashSizeInBits = 160;
                    break;

                case "SHA256":
                    hashSizeInBits = 256;
                    break;

                case "SHA384":
                    hashSizeInBits = 384;
                    break;

                case "SHA512":
                    hashSizeInBits = 512;
                    break;

                default:

                    hashSizeInBits = 128;
                    break;
            }

            // Find out the size of the hash value in bytes.
            var hashSizeInBytes = hashSizeInBits / 8;

            // Make sure that the specified hash value is long enough.
            if (hashWithSaltBytes.Length < hashSizeInBytes)
                return false;

            // Allocate array to hold original salt bytes retrieved from hash.
            var saltBytes = new byte[hashWithSaltBytes.Length -
                                     hashSizeInBytes];

            // Copy salt from the end of the hash to the new array.
            for (int i = 0; i < saltBytes.Length; i++)
                saltBytes[i] = hashWithSaltBytes[hashSizeInBytes + i];

            // Compute a new hash string.
            var expectedHashString =
                    ComputeHash(plainText, hashAlgorithm, saltBytes);

            // If the computed hash matches the specified hash,
            // the plain text value must be correct.
            return (hashValue == expectedHashString);
        }

        /// <summary>
        /// 获取指定算法策略的加密结果
        /// </summary>
        /// <param name="plainText"></param>
        /// <returns></returns>
        public static string CryptWithMd5(string plainText)
        {
            return ComputeHash(plainText, "MD5", null);
        }

        /// <summary>
        /// 获取指定算法策略的加密结果
        /// </summary>
        /// <param name="plainText"></param>
        /// <param name="hashValue"></param>
        /// <returns></returns>
        public static bool VerifyHashWithMd5(string plainText, string hashValue)
        {
            return VerifyHash(plainText, "MD5", hashValue);
        }

        /// <summary>
        /// MD5加密数据
        /// </summary>
        /// <param name="data">待加密数据</param>
        /// <returns></returns>
        public static string EncryptByMD5(string data)
        {
            var md = MD5.Create();
            byte[] hashBytes = md.ComputeHash(Encoding.UTF8.GetBytes(data));
            return Convert.ToBase64String(hashBytes);
        }
    }
}
