/*
 * Builds small strings for callers: random IDs from new GUIDs, base64 text in a chosen encoding,
 * MD5 and HMAC-SHA256 digests, URL query strings and query maps, and masked text. Every method is
 * static and no state is shared, so calls can be made in any order; several are extension methods
 * on string. The hex helpers all write lowercase two-digit pairs. The base64 helpers return the
 * input unchanged when a step inside their try block throws.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using ValueChecker = XFrame.Util._v;

namespace XFrame.Util
{

	public static class StringUtil
	{

	    public static string GetGuidTextWithoutSign()
	    {
	        // The "N" format gives the 32 hex digits of a new GUID with no hyphens or braces.
	        return System.Guid.NewGuid().ToString("N");
	    }

        public static string Get16Guid()
        {
            // The product of (byte + 1) over all 16 GUID bytes is computed in the default
            // unchecked context, so long overflow wraps and the product can be any 64-bit value.
            long result = 1;
            foreach (byte b in Guid.NewGuid().ToByteArray())
            {                
                result *= (b + 1);
            }
            // The "x" format writes the two's-complement bits in lowercase hex, so a negative
            // difference always has 16 digits; a shorter positive one is padded on the left with
            // 'X' up to 16.
            string valueStr = string.Format("{0:x}", result - DateTime.Now.Ticks);
            return valueStr.PadLeft(16, 'X');
        }


        /// <summary>
        /// 获取hashCode 加6位随机数
        /// </summary>
        /// <returns></returns>
        public static string GetGuidHashCode()
        {
            // GetHashCode of the GUID text can be negative, and the sign becomes a trailing digit:
            // -12345 turns into "123450" and 12345 into "123451". The code from
            // Coder.GenerateRandomCode(2) is then appended.
            var value = System.Guid.NewGuid().ToString("N").GetHashCode().ToString();
            if (value.StartsWith("-"))
            {
                value=value.TrimStart('-');
                value = value + "0";
            }
            else
            {
                value = value + "1";
            }
            value = value + Coder.GenerateRandomCode(2);            
            return value;
        }

	    public static long Get19Guid()
        {
            // Reads the first 8 of the GUID's 16 bytes as a long in the machine's byte order, so
            // the result can be negative.
            byte[] guidBytes = Guid.NewGuid().ToByteArray();
 
            return BitConverter.ToInt64(guidBytes, 0);
        }



        /// <summary>
        /// 替换在特定的位置（按照第几位替换的方式）
        /// </summary>
        /// <param name="str"></param>
        /// <param name="location"></param>
        /// <param name="newCharacter"></param>
        /// <returns></returns>
        public static string ReplaceCharacterInSpecificLocations(string str, int location, string newCharacter)
        {
            // location is 1-based: ("abcd", 2, "XY") removes 'b' at index 1 and inserts there,
            // giving "aXYcd". A location below 1 or past the end makes Remove throw.
            str = str.Remove(location - 1, 1);
            str = str.Insert(location - 1, newCharacter);
            return str;
        }

        /// <summary>
        /// 格式化金额
        /// </summary>
        /// <param name="money"></param>
        /// <returns></returns>
        public static string FormatMoney(decimal money)
        {
            // N2 rounds to two places and uses the current culture's separators, so 1234.5 gives
            // "1,234.50" under a culture that groups with commas.
            return string.Format("{0:N2}", money);
        }

		/// <summary>
		/// 字符串截取
		/// </summary>
		/// <param name="oldStr">被处理的字符串</param>
		/// <param name="maxLength">最大长度</param>
		/// <param name="endWith">结束符</param>
		/// <returns></returns>
		public static string StringTruncat(this string oldStr, int maxLength, string endWith)
		{
			if (string.IsNullOrEmpty(oldStr))
			{
				return oldStr;
			}
			// A maxLength below 1 means no truncation at all.
			if (maxLength < 1)
			{
				return oldStr;
			}
			if (oldStr.Length > maxLength)
			{
				// ("abcdef", 3, "...") gives "abc..."; the suffix is added after the cut, so the
				// result can be longer than maxLength.
				string value = oldStr.Substring(0, maxLength);
				if (string.IsNullOrEmpty(endWith))
				{
					return value;
				}
				return value + endWith;
			}
			return oldStr;
		}
      
        /// <summary>
        /// 字符串base64编码
        /// </summary>
        /// <param name="encode"></param>
        /// <param name="source"></param>
        /// <returns></returns>
		public static string EncodeBase64(Encoding encode, string source)
		{
			string result = string.Empty;
			// GetBytes runs before the try, so a null source or encoding throws here; only the
			// base64 step falls back to returning source.
			byte[] bytes = encode.GetBytes(source);
			try
			{
				result = Convert.ToBase64String(bytes);
			}
			catch
			{
				result = source;
			}
			return result;
		}
	

    /// <summary>
    /// 编码GB18030(54936)后base64
    /// </summary>
    /// <param name="sourceString"></param>
    /// <returns></returns>
    public static string EncodingForString(string sourceString)
    {
        try
        {
            // Code page 54936 is GB18030. Any failure inside the try, including an unavailable
            // code page or null input, returns sourceString unchanged.
            return Convert.ToBase64String(Encoding.GetEncoding(54936).GetBytes(sourceString));
        }
        catch
        {
            return sourceString;
        }
    }


    /// <summary>
    /// 字符串base64编码(utf8 读取默认)
    /// </summary>
    /// <param name="source"></param>
    /// <returns></returns>
    public static string EncodeBase64(string source)
    {
        return EncodeBase64(Encoding.UTF8, source);
	}

        /// <summary>
        /// 字符串base64解码
        /// </summary>
        /// <param name="encode"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        public static string DecodeBase64(Encoding encode, string result)
		{
			string source = "";
			// FromBase64String runs before the try, so invalid base64 throws here; the fallback to
			// result only covers turning the bytes into text.
			byte[] bytes = Convert.FromBase64String(result);
			try
			{
				source = encode.GetString(bytes);
			}
			catch
			{
				source = result;
			}
			return source;
		}

        /// <summary>
        /// 字符串base64解码(UTF8方式读取)
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        public static string DecodeBase64(string result)
        {
            return DecodeBase64(Encoding.UTF8, result);
        }


        public static string MD5Encrypt(string srcText)
        {
            MD5 md5Hasher = new MD5CryptoServiceProvider();
            // The text is hashed as UTF-8, and each of the 16 digest bytes becomes two lowercase
            // hex digits, 32 characters in all.
            byte[] data = md5Hasher.ComputeHash(Encoding.UTF8.GetBytes(srcText));
            md5Hasher.Dispose();

            var sBuilder = new StringBuilder();

            foreach (var b in data)
            {
                sBuilder.Append(b.ToString("x2"));
            }
           return sBuilder.ToString();
        }



        public static string HMACSHA256Encrypt(string message, string key)
        {
            // A null key is treated as an empty key. The 32-byte digest comes back as 64 lowercase
            // hex characters.
            key = key ?? "";
            UTF8Encoding encoding = new UTF8Encoding();
            byte[] keyByte = encoding.GetBytes(key);
            byte[] messageBytes = encoding.GetBytes(message);
            using (var hmacsha256 = new HMACSHA256(keyByte))
            {
                byte[] hashmessage = hmacsha256.ComputeHash(messageBytes);
                var sb = new StringBuilder();
                for (var i = 0; i < hashmessage.Length; i++)
                {
                    sb.Append(hashmessage[i].ToString("x2"));

                }
                return sb.ToString();
            }
        }


        public static string HMACSHA256EncryptBase64(string message, string key, Encoding encoding)
        {
            // Create finds the algorithm by name through the framework's crypto configuration. Key
            // and message use the same caller-given encoding, and the 32-byte digest comes back as
            // 44 base64 characters. A null key or message throws at ToCharArray.
            using (KeyedHashAlgorithm hashMac = KeyedHashAlgorithm.Create("HMACSHA256"))
            {
                hashMac.Key = encoding.GetBytes(key.ToCharArray());
                return Convert.ToBase64String(hashMac.ComputeHash(encoding.GetBytes(message.ToCharArray())));
            }
        }

        #region Url参数处理

        /// <summary>
        ///清除换行、空格、制表符
        /// </summary>
        public static string CleanCopySpecialText(this string src)
        {
            // Null or empty input gives string.Empty, never null; otherwise every line feed,
            // space, tab and carriage return is removed wherever it appears.
            if (string.IsNullOrEmpty(src)) return string.Empty;
            return src.Replace("\n", string.Empty).Replace(" ", string.Empty).Replace("\t", string.Empty).Replace("\r", string.Empty);
        }


        /// <summary>
        /// 获取 urlcode 字符串
        /// </summary>
        /// <param name="parms"></param>
        /// <param name="withoutEmpty"></param>
        /// <returns></returns>
        public static string UrlEncodedFormEntity(Dictionary<string, object> parms, bool withoutEmpty = false)
        {
            // Only values are URL-encoded; keys are written as given, in the dictionary's
            // enumeration order. For example {b: "x y", a: ""} gives "b=x+y&a=", or "b=x+y" with
            // withoutEmpty. TrimEnd drops the final '&', and an empty dictionary gives "".
            var stringBuilder = new StringBuilder();
            foreach (var key in parms.Keys)
            {
                if (withoutEmpty && string.IsNullOrEmpty(XFrame.Util.ValueConverter.ToString(parms[key])))
                {
                    continue;
                }
                stringBuilder.Append(key);
                stringBuilder.Append("=");
                stringBuilder.Append(HttpUtility.UrlEncode( ValueConverter.ToString(parms[key])));
                stringBuilder.Append("&");
            }
            return stringBuilder.ToString().TrimEnd('&');
        }

        /// <summary>
        /// 获取 url 字符串
        /// </summary>
        /// <param name="parms"></param>
        /// <param name="withoutEmpty"></param>
        /// <returns></returns>
        public static string UrlFormEntity(Dictionary<string, object> parms, bool withoutEmpty = false)
        {
            // Builds exactly the same string as UrlEncodedFormEntity for the same dictionary and
            // flag.
            var stringBuilder = new StringBuilder();
            foreach (var key in parms.Keys)
            {
                if (withoutEmpty && string.IsNullOrEmpty(XFrame.Util.ValueConverter.ToString(parms[key])))
                {
                    continue;
                }
                stringBuilder.Append(key);
                stringBuilder.Append("=");
                stringBuilder.Append(HttpUtility.UrlEncode(ValueConverter.ToString(parms[key])));
                stringBuilder.Append("&");
            }
            return stringBuilder.ToString().TrimEnd('&');
        }

        /// <summary>
        /// 字典排序的请求方式（尽量用这种方式，排序后方便于观察）
        /// </summary>
        /// <param name="parms"></param>
        /// <param name="withoutEmpty"></param>
        /// <returns></returns>
        public static string UrlFormEntity(SortedDictionary<string, object> parms, bool withoutEmpty = false)
        {
            // SortedDictionary hands out keys in its comparer's order, so entries b and a always
            // come out as "a=...&b=..." whatever order they were added in.
            var stringBuilder = new StringBuilder();
            foreach (var key in parms.Keys)
            {
                if (withoutEmpty && string.IsNullOrEmpty(XFrame.Util.ValueConverter.ToString(parms[key])))
                {
                    continue;
                }
                stringBuilder.Append(key);
                stringBuilder.Append("=");
                stringBuilder.Append(HttpUtility.UrlEncode(ValueConverter.ToString(parms[key])));
                stringBuilder.Append("&");
            }
            return stringBuilder.ToString().TrimEnd('&');
        }




        public static string GetBytesHex(byte[] byteArray)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < byteArray.Length; i++)
            {
                // Writes the same lowercase two-digit hex as the digest helpers; an empty array
                // gives "".
                sb.Append(byteArray[i].ToString("x2"));
            }
            return sb.ToString();
        }

        /// <summary>
        /// 统计一个数组中指定字符出现的次数(不区分大小写)
        /// </summary>
        /// <param name="stringArray">数组</param>
        /// <param name="findString">要统计的字符串</param>
        /// <returns>返回出现的次数</returns>
        ///
        public static int InArrayCount(string[] stringArray, string findString)
        {
            int count = 0;
            foreach (string item in stringArray)
            {
                // The comparison is ordinal and ignores case, so "ABC" counts as "abc". A null
                // element throws when Equals is called on it.
                if (item.Equals(findString, StringComparison.OrdinalIgnoreCase))
                {
                    count += 1;
                }
            }
            return count;
        }

        public static string MergeStringArrayWithSign(this string[] strArray, string sign = "")
        {
            // Worked through for ["a","b"] with sign "'": the join gives "a,b", wrapping gives
            // "'a,b'", and the comma replace gives "'a','b'". A comma inside an element is wrapped
            // the same way. With the default empty sign the result is the plain comma join.
            string array = string.Join(",", strArray);
            array = sign + array + sign;
            array = array.Replace(",", sign + "," + sign);
            return array;
        }

        public static NameValueCollection UrlParamsMap(string url)
        {
            //获取？号位置
            var qIndex = url.IndexOf("?");
            //NameValueCollection 嵌套与同名词 会自动转为“，”相连的字符串 get(?)可以获取，会将值变匹配到有？的key的连接字符串
            NameValueCollection result = new NameValueCollection();
            // qIndex <= 0 covers both a URL with no '?' and one that starts with '?'. Both give an
            // empty collection.
            if (qIndex <= 0) return result;
            string paramsValue = url.Substring(qIndex + 1);
            string[] paramsExp = paramsValue.Split('&');
            foreach (string exp in paramsExp)
            {
                // Everything after the first '=' is the value, and nothing is URL-decoded. So
                // "p.aspx?x=1&y&s=YQ==" gives x="1", y="" and s="YQ==", and a '#' fragment stays
                // part of the last value.
                string[] keyValue = exp.Split(new[] {'='}, 2);
                string key = keyValue[0];
                string value = string.Empty;
                if (keyValue.Length > 1) value = keyValue[1];
                result.Add(key, value);
            }
            return result;
        }

        public static string UrlParamsMapValue(string url,string key)
        {
           
            NameValueCollection parmaters=UrlParamsMap(url);
            // An empty collection gives string.Empty. A key missing from a non-empty collection
            // gives null from the indexer, and a repeated key gives its values joined with commas.
            if (!ValueChecker.IsNull(parmaters) && parmaters.Count > 0)
            {
                return parmaters[key];
            }
            return string.Empty;
        }
        #endregion

        /// <summary>
        /// 字符脱敏
        /// </summary>
        /// <returns></returns>
        public static string NameDataMasking(this string name)
        {
            // Only the first character is kept: "abcd" becomes "a**", while "ab" and "a" become
            // "a*". An empty string makes Substring throw.
            string temp = name.Substring(0, 1);
            if (name.Length > 2)
            {
               temp += "**";
            }
            else
            {
               temp += "*";
            }
            return temp;
        }

        /// <summary>
        /// 脱敏数据
        /// </summary>
        /// <param name="src"></param>
        /// <param name="preLength"></param>
        /// <param name="endLength"></param>
        /// <returns></returns>
        public static string TextDataMasking(this string src, int preLength, int endLength)
        {
            if (src.Length < preLength) return src;
            if (src.Length < preLength + endLength) return src;
            // Keeps preLength leading and endLength trailing characters and stars the middle. For
            // example, "ABCDEFGHIJK" with 3 and 4 gives "ABC" padded to 7 as "ABC****" plus
            // "HIJK". A string shorter than both lengths together comes back unmasked.
            return src.Substring(0, preLength).PadRight(src.Length - endLength, '*') + src.Substring(src.Length - endLength);
        }
	}

}
