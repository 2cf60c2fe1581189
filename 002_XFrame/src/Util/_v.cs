/*
 * Static checks for null, empty, date-range and pattern conditions. Null covers both a C# null and
 * DBNull.Value, and the empty tests build on that. A DateTime counts as null below
 * Define.MIN_DATETIME, and an int counts as empty at int.MinValue. Format checks delegate to
 * regular expressions held by Define, while the IsRegMatch family, MatchsRegex and IsMobile use a
 * pattern given directly. Two extension methods test any object for null or DBNull and test an
 * IDataReader for a column name.
 */
using System;
using System.Data;
using System.Text.RegularExpressions;
using System.Web;
using XFrame.Data;
using _c = XFrame.Util.ValueConverter;

namespace XFrame.Util
{
	/// <summary>
	/// Description of VariableUtil.
	/// </summary>
	public static class _v
	{
		private static JLogger _logger;
		public static JLogger Logger
		{
			// Created on first access; later calls reuse the stored instance.
			get { return _logger ?? (_logger=new JLogger(typeof(_v))); }
		}
		
		public static bool IsNull(object item)
		{
			
			return item == null || item == DBNull.Value;
		}

		public static bool IsNotNull(object item)
		{
			return !IsNull(item);
		}

		public static bool IsEmpty(string item)
		{
			// Trims first, so a string of only spaces counts as empty.
			return IsNull(item) || string.IsNullOrEmpty(item.Trim());
		}

        public static bool IsNullObj(this object obj)
        {
            return  obj == null || obj is DBNull ;
        }

		public static bool IsNotEmpty(string item)
		{
			return !IsEmpty(item);
		}

		public static bool IsEmpty(object item)
		{
			// No trimming here: an object whose ToString() returns " " is not empty, unlike with
			// the string overload.
			return IsNull(item) || item.ToString().Length == 0;
		}

		public static bool IsNotEmpty(object item)
		{
			return !IsEmpty(item);
		}

		public static bool IsEmpty(Object[] item)
		{
			// True for a null or zero-length array, and also when every element is empty under the
			// object rule. A single non-empty element makes it false.
			if (IsNull(item) || item.Length == 0)
			{
				return true;
			}
			foreach (object sStr in item)
			{
				if (IsNotEmpty(sStr))
				{
					return false;
				}
			}
			return true;
		}

		public static bool IsEmpty(int item)
		{
			return item == int.MinValue;
		}

		public static bool IsNull(DateTime item)
		{
			// Dates earlier than Define.MIN_DATETIME serve as the null value for DateTime.
			return item < Define.MIN_DATETIME;
		}

		public static bool IsEmpty(DateTime item)
		{
			return IsNull(item);
		}

		public static bool IsDate(string data)
		{
			return Define.REGEX_Date.IsMatch(data);
		}

		//判断是否最大时间
		public static bool IsMaxDate(DateTime item)
		{
			return item == Define.MAX_DATETIME;
		}

		//是否最小时间
		public static bool IsMinDate(DateTime item)
		{
			// Uses <=, so MIN_DATETIME itself counts as the minimum date even though IsNull treats
			// it as not null.
			return item <= Define.MIN_DATETIME;
		}

		//是否是有效的日期范围
		public static bool IsValidDate(DateTime date, DateTime minDate, DateTime maxDate)
		{
			// Both bounds are inclusive.
			return date >= minDate && date <= maxDate;
		}

		//是否有效日期
		public static bool IsValidDate(string date, DateTime minDate, DateTime maxDate)
		{
			DateTime dt = _c.ToDate(date);
			// A conversion result that IsNull treats as null is rejected before the range check.
			if (IsNull(dt))
			{
				return false;
			}
			return IsValidDate(dt, minDate, maxDate);
		}

		//是否有效日期
		public static bool IsValidDate(string date)
		{
			return IsValidDate(date, Define.MIN_DATETIME, Define.MAX_DATETIME);
		}

		//是否有效日期
		public static bool IsValidDate(DateTime date)
		{
			return IsValidDate(date, Define.MIN_DATETIME, Define.MAX_DATETIME);
		}

		//判断是否为数字
		public static bool IsNumeric(string data)
		{
			// Null, empty and whitespace-only strings fail before the regex runs.
			if (IsEmpty(data))
			{
				return false;
			}
			return Define.REGEX_Numeric.IsMatch(data);
		}

		//匹配IP地址 (0-255).(0-255).(0-255).(0-255)
		public static bool IsMatchIpAddress(string data)
		{
			return Define.REGEX_Ip.IsMatch(data);
		}

		//匹配Email地址
        /// <summary>
        /// 存在      XXX_XX(-) @ XXX . (X)
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
		public static bool IsMatchEmail(string data)
		{
			return Define.REGEX_Email.IsMatch(data);
		}

		//匹配香港、澳门、台湾、中国联系固定电话、手机号码 
		// 香港(852)、澳门(853)、台湾(886)、大陆(86) 
		//=('XXX-XXXX XXXX' or 'XXX-XXXXXXXX' or 'XXXXXXXX' or 'XXX XXXX XXXX' or 'XXXXXXXXXXX' or 'XXXX-XXXXXXX' or 'XXXXXX-XXXXX') or  =('1XXXXXXXXXX' or '+86XXXXXXXXXXX' or '0086XXXXXXXXXXX')
		public static bool IsMatchTelephone(string data)
		{
			return Define.REGEX_Telephone.IsMatch(data);
		}

		//匹配中国邮政编码
		public static bool IsMatchPostcode(string data)
		{
			return Define.REGEX_Postcode.IsMatch(data);
		}

		//匹配身份证正则表达式
		public static bool IsMatchIdentityCard(string data)
		{
			return Define.REGEX_IdentityCard.IsMatch(data);
		}

		//匹配字符串中是否全是大写
		public static bool IsMatchUpperCase(string data)
		{
			return Define.REGEX_UpperCase.IsMatch(data);
		}

		public static bool IsMatchLowerCase(string data)
		{
			return Define.REGEX_LowerCase.IsMatch(data);
		}

		public static bool IsMatchDigit(string data)
		{
			return Define.REGEX_Digit.IsMatch(data);
		}

		public static bool IsMatchLetter(string data)
		{
			return Define.REGEX_Letter.IsMatch(data);
		}

		public static bool IsMatchLetterOrDigit(string data)
		{
			return Define.REGEX_LetterOrDigit.IsMatch(data);
		}

		public static bool IsMatchLetterOrDigitOrLine(string data)
		{
			return Define.REGEX_LetterOrDigitOrLine.IsMatch(data);
		}

		public static bool IsRegMatch(string data, string pattern)
		{
			// An invalid pattern throws ArgumentException from Regex rather than returning false.
			// IsRegex can test a pattern first.
			return Regex.IsMatch(data, pattern);
		}

		public static bool IsRegMatchIgnoreCase(string data, string pattern)
		{
			return Regex.IsMatch(data, pattern, RegexOptions.IgnoreCase);
		}

		//匹配字符串中是否包含大写字母
		public static bool ContainsUpperCase(string data)
		{
			return Define.REGEX_ContainsUpperCase.IsMatch(data);
		}

		//匹配字符串中是否包含小写字母
		public static bool ContainsLowerCase(string data)
		{
			return Define.REGEX_ContainsLowerCase.IsMatch(data);
		}


		//匹配字符串中是否包含数字
		public static bool ContainsDigit(string data)
		{
			return Define.REGEX_ContainsDigit.IsMatch(data);
		}

		//匹配字符串中是否包含行字符
		public static bool ContainsLineChar(string data)
		{
			return Define.REGEX_ContainsLineChar.IsMatch(data);
		}

		//匹配字符串中是否包含空格字符
		public static bool ContainsSpaceChar(string data)
		{
			return Define.REGEX_ContainsSpaceChar.IsMatch(data);
		}

		//匹配字符串中是否包含全角字符
		public static bool ContainsWideChar(string data)
		{
			return Define.REGEX_ContainsWideChar.IsMatch(data);
		}

		//匹配字符串中是否包含特殊字符
		public static bool ContainsSpecialChar(string data)
		{
			return Define.REGEX_ContainsSpecialChar.IsMatch(data);
		}

		//匹配正则表达式
		public static MatchCollection MatchsRegex(string data, string pattern)
		{
			return Regex.Matches(data, pattern, RegexOptions.IgnoreCase);
		}

		//是否符合正则表达式
		public static bool IsRegex(string regexText)
		{
			try
			{
				// Matching any sample text forces the pattern to be parsed. An invalid pattern
				// throws, is logged, and gives false.
				Regex.IsMatch("123", regexText);
			}
			catch (Exception ex)
			{
				JLogger.Current.Error("校验正则表达式是否合法", ex);
				return false;
			}
			return true;
		}

		//判断手机号是否有效
		public static bool IsMobile(string data)
		{
			// Requires exactly eleven digits with the first being 1. Spaces, a plus sign or a
			// country prefix all fail.
			return Regex.IsMatch(data, "^1[0-9]{10}$");
		}

        /// <summary>
        /// 列是否存在
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static bool Contains(this IDataReader reader, string name)
        {
            // A null reader or an empty name gives false rather than throwing.
            if (reader == null || string.IsNullOrEmpty(name))
            {
                return false;
            }
            for (int i = 0; i < reader.FieldCount; i++)
            {
                // Field names are compared ordinally ignoring case, so "ID" matches a column named
                // "id".
                if (name.Equals(reader.GetName(i), System.StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

	}
}
