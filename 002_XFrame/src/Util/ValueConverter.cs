/*
 * Converts and formats loosely typed values for display, SQL, HTML, XML, Base64 and UCS2 hex text.
 * Most conversions return an empty string, zero or DateTime.MinValue for null or bad input instead
 * of throwing, and ValueChecker decides what counts as null or empty. The XML, Base64 and
 * GetEntity helpers log failures through the lazily created Logger and return a default. GetEntity
 * fills public fields from a data reader, using ToDate and IfNull to coerce column values.
 */
#region
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using XFrame.Data;
using ValueChecker = XFrame.Util._v;

using Encoding = System.Text.Encoding;
using File = System.IO.File;
#endregion

namespace XFrame.Util
{
    public static class ValueConverter
    {
        private static JLogger _logger;
        /// <summary>
        /// The logger is created on first use and reused by every method that logs.
        /// </summary>
        public static JLogger Logger => _logger ?? (_logger = new JLogger(typeof(ValueConverter)));
        #region 格式化输出
        /// <summary>
        /// 清除字符串中的无效字符
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public static string CleanInvalidString(string source)
        {
            return Define.REGEX_Clean.Replace(source, string.Empty);
        }

        /// <summary>
        /// 翻转字符串
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public static string ReverseString(string source)
        {

            if (ValueChecker.IsEmpty(source)) return source;
            char[] charArray = source.ToCharArray();
            Array.Reverse(charArray);
            return new string(charArray);
        }

        /// <summary>
        /// With underscores, every segment is lowered first: "USER_NAME" becomes "user" + "Name" =
        /// "userName". Without underscores, only the first character changes: "UserName" becomes
        /// "userName".
        /// </summary>
        public static string ToCamelCase4RemoveUnderline(string source)
        {
            if (ValueChecker.IsEmpty(source)) return string.Empty;
            string[] strs = source.Split('_');
            bool forceLowerCase = strs.Length > 1;
            string r = ToCamelCase(strs[0], forceLowerCase);

            for (int i = 1; i < strs.Length; i++)
            {
                r += ToPascalCase(strs[i], forceLowerCase);
            }
            return r;
        }

        /// <summary>
        /// Same rule as ToCamelCase4RemoveUnderline, but the first segment is also capitalised:
        /// "USER_NAME" becomes "UserName". Empty segments from doubled underscores add nothing.
        /// </summary>
        public static string ToPascalCase4RemoveUnderline(string source)
        {
            if (ValueChecker.IsEmpty(source)) return string.Empty;
            string[] strs = source.Split('_');
            bool forceLowerCase = strs.Length > 1;
            string r = ToPascalCase(strs[0], forceLowerCase);

            for (int i = 1; i < strs.Length; i++)
            {
                r += ToPascalCase(strs[i], forceLowerCase);
            }
            return r;
        }

        private static string ToCamelCase(string source)
        {
            return ToCamelCase(source, false);
        }

        /// <summary>
        /// With forceLowerCase the whole string is lowered first. Only the first character's case
        /// is then changed, and the rest is kept as it is.
        /// </summary>
        private static string ToCamelCase(string source, bool forceLowerCase)
        {
            if (ValueChecker.IsEmpty(source)) return string.Empty;
            if (forceLowerCase)
            {
                source = source.ToLower();
            }
            string target = source[0].ToString().ToLower();
            if (source.Length > 1)
            {
                target += source.Substring(1);
            }
            return target;
        }

        public static string ToPascalCase(string source)
        {
            return ToPascalCase(source, false);
        }

        private static string ToPascalCase(string source, bool forceLowerCase)
        {
            if (ValueChecker.IsEmpty(source)) return string.Empty;
            if (forceLowerCase)
            {
                source = source.ToLower();
            }
            string target = source[0].ToString().ToUpper();
            if (source.Length > 1)
            {
                target += source.Substring(1);
            }
            return target;
        }

        /// <summary>
        /// 转换双引号为源程序可以接受的格式
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public static string ConvertDoubleQuotation(string source)
        {
            if (ValueChecker.IsEmpty(source)) return string.Empty;
            // Each double quote becomes the numeric character reference &#34;.
            return source.Replace("\"", "&#34;");
        }

        /// <summary>
        /// 转换内容,在双引号内
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string ConvertInDoubleQuotation(object value)
        {
            // Booleans become lowercase "true"/"false". Everything else is escaped for use inside
            // a double-quoted literal.
            if (value is bool)
            {
                return value.ToString().ToLower();
            }
            else
            {
                string result = IfNull(value);
                // Backslashes are doubled before quotes are escaped. Reversing the order would
                // double the backslashes that the quote escaping adds, so a quote would come out
                // as \\".
                result = result.Replace("\\", @"\\");
                result = result.Replace("\"", @"\""");
                return result;
            }
        }

        /// <summary>
        /// 转换为SQL的IN的参数格式
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static string ConvertInSQLData(string data)
        {
            if (ValueChecker.IsEmpty(data)) return string.Empty;
            string result = data;
            // Text that starts and ends with an apostrophe is assumed to be quoted and is returned
            // unchanged. Otherwise "a,b" becomes "'a','b'" and "O'Brien" becomes "'O''Brien'".
            if (!(result.StartsWith("'", StringComparison.Ordinal) && result.EndsWith("'", StringComparison.Ordinal)))
            {
                result = "'" + ConvertQuotation(result).Replace(",", "','") + "'";
            }
            return result;
        }

        /// <summary>
        /// 转换SQL字符串中的'号
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public static string ConvertQuotation(string source)
        {

            if (ValueChecker.IsEmpty(source)) return string.Empty;
            // Doubles each apostrophe, so "O'Brien" becomes "O''Brien".
            return source.Replace("'", "''");
        }

        /// <summary>
        /// 格式化HTML代码，使之在浏览器中正确输出
        /// </summary>
        /// <param name="data">HTML代码</param>
        /// <returns>结果</returns>
        public static string FormatHtml(string data)
        {
            if (ValueChecker.IsEmpty(data)) return string.Empty;
            string result = data;

            // The ampersand is replaced first so that the entities added below are not escaped a
            // second time.
            result = result.Replace("&", "&amp;");
            result = result.Replace("<", "&lt;");
            result = result.Replace(">", "&gt;");
            result = result.Replace("\"", "&quot;");

            result = result.Replace(" ", "&nbsp;");
            // Line breaks become <BR> only after the angle brackets are escaped, so the tag added
            // here survives.
            result = result.Replace("\n", "<BR>");

            return result;
        }

        public static DateTime Time2Date(TimeSpan time)
        {
            // Adds the time span to today's midnight. A span longer than a day moves into a later
            // date.
            DateTime dateTime = DateTime.Now;
            dateTime = dateTime.Date;

            return dateTime.AddTicks(time.Ticks);
        }

        public static string Format(TimeSpan time)
        {
            // Uses the current culture's short time pattern.
            return Time2Date(time).ToShortTimeString();
        }

        /// <summary>
        /// 将日期格式化为字符串(datetime.Min将被作为空值处理)
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string FormatDate(object value)
        {
            if (value is DateTime)
            {
                var dateTime = (DateTime)value;
                // Dates that ValueChecker.IsNull reports as null, such as the minimum value, print
                // as empty.
                if (ValueChecker.IsNull(dateTime))
                {
                    return string.Empty;
                }
                else if (dateTime.ToString("HHmmss") == "000000")
                {
                    return dateTime.ToString("yyyy-MM-dd");
                }
                else return dateTime.ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// 将日期格式化为字符串
        /// </summary>
        /// <param name="dateTime"></param>
        /// <returns></returns>
        public static string Format(DateTime dateTime)
        {
            return Format(dateTime, "yyyy-MM-dd HH:mm:ss");
        }

        /// <summary>
        /// 将日期格式化为字符串
        /// </summary>
        /// <param name="dateTime"></param>
        /// <param name="format"></param>
        /// <returns></returns>
        public static string Format(DateTime dateTime, string format)
        {
            // Define.MIN_DATETIME is treated as "no value" and prints as an empty string.
            return dateTime.Equals(Define.MIN_DATETIME) ? string.Empty : dateTime.ToString(format);
        }

        /// <summary>
        /// 将集合转为字符串
        /// </summary>
        /// <param name="values"></param>
        /// <returns></returns>
        public static string Format(List<string> values)
        {
            var result = new StringBuilder();
            foreach (string item in values)
            {
                // Each item is followed by a line break, including the last one. Null items become
                // empty lines.
                result.Append(IfNull(item));
                result.AppendLine();
            }
            return result.ToString();
        }

        /// <summary>
        /// 将小时和分钟数格式化为时间
        /// </summary>
        /// <param name="minutes"></param>
        /// <returns></returns>
        public static string FormatTime(double minutes)
        {
            // The minutes are turned into a TimeSpan through two dates, so 90 gives "01:30:00" and
            // 1500 gives "1d 01:00:00".
            DateTime dateTimeBgn = DateTime.Now.Date;
            DateTime dateTimeEnd = dateTimeBgn.AddMinutes(minutes);
            return FormatTime(dateTimeEnd - dateTimeBgn);
        }

        /// <summary>
        /// 将小时和分钟数格式化为时间
        /// </summary>
        /// <param name="minutes"></param>
        /// <returns></returns>
        public static string FormatTime(TimeSpan minutes)
        {
            DateTime date = DateTime.Now.Date;
            DateTime newDate = date + minutes;
            int day = minutes.Days;
            // Only the time of day is formatted, so whole days are dropped here and added back
            // below as a "d" prefix.
            var result = newDate.ToString("HH:mm:ss");
            if (day != 0)
            {
                result = day + "d " + result;
            }
            return result;
        }

        public static string FormatNumber(object value)
        {
            // Only boxed decimals are formatted. Zero and every other type give an empty string,
            // and 3.5m gives "3.50".
            if (value is decimal)
            {
                var number = (decimal)value;
                if (number == 0)
                {
                    return string.Empty;
                }
                else return number.ToString("f2");
            }
            return string.Empty;
        }

        public static string FormatFileSize(long size)
        {
            string result;
            // The comparisons are strict, so a size exactly at a unit boundary uses the smaller
            // unit. 1024 prints as "1024", 1536 as "1.50K" and 1048576 as "1024.00K".
            if (size > 1024 * 1024 * 1024)
            {
                result = string.Format("{0:f2}G", size * 1.0 / (1024 * 1024 * 1024));
            }
            else if (size > 1024 * 1024)
            {
                result = string.Format("{0:f2}M", size * 1.0 / (1024 * 1024));
            }
            else if (size > 1024)
            {
                result = string.Format("{0:f2}K", size * 1.0 / (1024));
            }
            else
            {
                result = size.ToString();
            }
            return result;
        }
        #endregion

        #region 数据转换
        /// <summary>
        /// Returns replace when ValueChecker.IsNull reports the item. The item is returned
        /// unchanged otherwise, without converting it to a string.
        /// </summary>
        public static object IfNull(object item, object replace)
        {
            if (ValueChecker.IsNull(item))
            {
                return replace;
            }
            return item;
        }

        public static string IfNull(object item)
        {
            if (ValueChecker.IsNull(item)) return string.Empty;
            return item.ToString();
        }

        public static string IfNull(string item, string replace)
        {
            if (ValueChecker.IsNull(item))
            {
                return replace;
            }
            return item;
        }

        public static string IfNull(string item)
        {
            return IfNull(item, string.Empty);
        }

        /// <summary>
        /// 将指定字符串转换为decimal
        /// </summary>
        /// <param name="data">需要转换的字符</param>
        /// <returns>转换后的数值</returns>
        public static decimal ToDecimal(string data)
        {
            if (ValueChecker.IsNull(data))
            {
                return 0;
            }

            decimal result;
            // Parsing uses the current culture and takes an exponent, as the text of a small or
            // large double has one. On failure TryParse sets result to zero, so text that is not a
            // number gives 0.
            decimal.TryParse(data, NumberStyles.Number | NumberStyles.AllowExponent, NumberFormatInfo.CurrentInfo, out result);
            return result;
        }

        public static decimal ToDecimal(object data)
        {
            if (ValueChecker.IsNull(data)) return 0;
            return ToDecimal(data.ToString());
        }

        /// <summary>
        /// 将指定字符串转换为双精度浮点数
        /// </summary>
        /// <param name="data">需要转换的字符</param>
        /// <returns>转换后的数值</returns>
        public static double ToDouble(string data)
        {
            if (ValueChecker.IsNull(data))
            {
                return 0;
            }

            double result;
            double.TryParse(data, out result);
            return result;
        }

        public static double ToDouble(object data)
        {
            if (ValueChecker.IsNull(data)) return 0;
            return ToDouble(data.ToString());
        }

        /// <summary>
        /// 将指定字符串转换为64位整数
        /// </summary>
        /// <param name="data">需要转换的字符</param>
        /// <returns>转换后的整数</returns>
        public static long ToLong(string data)
        {
            if (ValueChecker.IsNull(data))
            {
                return 0;
            }

            long result;
            // Only whole numbers parse, so "12.5" or a value outside the long range gives 0.
            long.TryParse(data, out result);
            return result;
        }

        public static long ToLong(object data)
        {
            if (ValueChecker.IsNull(data)) return 0;
            return ToLong(data.ToString());
        }

        /// <summary>
        /// 将当前指定字符串按照指定数据格式转换为日期格式
        /// </summary>
        /// <param name="data">需要转换的字符</param>
        /// <param name="format">日期格式</param>
        /// <returns>转换后的日期</returns>
        public static DateTime ToDate(string data, string format)
        {
            if (ValueChecker.IsEmpty(data))
            {
                return DateTime.MinValue;
            }

            // Text in the given format is read by it; other text, such as a date with a time for
            // "yyyy-MM-dd", goes to a general TryParse. Text that cannot be parsed gives
            // DateTime.MinValue.
            var info = new DateTimeFormatInfo { FullDateTimePattern = format };
            DateTime result;
            if (!DateTime.TryParseExact(data, format, info, DateTimeStyles.None, out result))
                DateTime.TryParse(data, info, DateTimeStyles.None, out result);
            return result;
        }

        public static DateTime ToDate(string data)
        {
            return ToDate(data, "yyyy-MM-dd");
        }

        public static DateTime ToDate(object data, string format)
        {
            if (ValueChecker.IsNull(data))
            {
                return DateTime.MinValue;
            }
            else if (data is DateTime)
            {
                return (DateTime)data;
            }
            return ToDate(data.ToString(), format);
        }

        public static DateTime ToDate(object data)
        {
            return ToDate(data, "yyyy-MM-dd");
        }

        public static DateTime ToDateTime(object data)
        {
            return ToDate(data, "yyyy-MM-dd HH:mm:ss");
        }

        /// <summary>
        /// 将指定字符串转换为32位整数
        /// </summary>
        /// <param name="data">需要转换的字符</param>
        /// <returns>转换后的整数</returns>
        public static int ToInt(string data)
        {
            int result;
            if (ValueChecker.IsEmpty(data))
            {
                result = 0;
            }
            else
            {
                try
                {
                    result = ToInt(ToDouble(data));
                }
                catch
                {
                    result = 0;
                }
            }
            return result;
        }

        public static int ToInt(object data)
        {
            if (ValueChecker.IsNull(data)) return 0;
            return ToInt(data.ToString());
        }

        public static int ToInt(double data)
        {
            // Like the decimal form, a floored value outside the int range throws OverflowException.
            return checked((int)Math.Floor(data));
        }

        public static int ToInt(decimal data)
        {
            // Converting a decimal to int throws OverflowException when the floored value lies
            // outside the int range.
            return (int)Math.Floor(data);
        }

        /// <summary>
        /// 将指定字符串转换为布尔值
        /// </summary>
        /// <param name="data">需要转换的字符</param>
        /// <returns>转换后的布尔值</returns>
        public static bool ToBoolean(object data)
        {
            var result = false;
            try
            {
                if (data == null)
                {
                    return false;
                }
                Type dataType = data.GetType();
                // Only sbyte, string and bool are handled. Any other type fails the bool cast and
                // is caught, so a boxed int 1 gives false.
                if (dataType == typeof(sbyte))
                {
                    result = (sbyte)data > 0;
                }
                else if (dataType == typeof(string))
                {
                    // bool.TryParse accepts "true" or "false" in any letter case. Any other string
                    // leaves result false.
                    bool.TryParse(data.ToString(), out result);
                }
                else
                {
                    result = (bool)data;
                }
            }
            catch
            {
            }
            return result;
        }

        public static string ToString(object item)
        {
            if (ValueChecker.IsNull(item)) return string.Empty;
            return item.ToString();
        }

        /// <summary>
        /// 转换Type为字符串形式
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static string Type2String(Type type)
        {
            if (ValueChecker.IsNull(type))
            {
                return string.Empty;
            }
            // Gives "Namespace.Type, AssemblyName", an assembly-qualified name with no version,
            // culture or key token.
            return type.FullName + ", " + type.Assembly.GetName().Name;
        }

        /// <summary>
        /// 将xml文件转换为对象
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public static object XmlFile2Object(string filePath, Type type)
        {
            object result = null;
            Stream stream = null;
            // A missing file is recorded in Logger.EMessages and null is returned without
            // throwing.
            if (!File.Exists(filePath))
            {
                Logger.EMessages.Add("文件：" + filePath + ",不存在。");
                return result;
            }
            try
            {
                if (File.Exists(filePath))
                {
                    var serializer = new XmlSerializer(type);
                    stream = new FileStream(filePath, FileMode.Open, FileAccess.Read);
                    stream.Seek(0, SeekOrigin.Begin);
                    result = serializer.Deserialize(stream);
                }
                else
                {
                    Logger.EMessages.Add("文件：" + filePath + ",不存在。");
                }
            }
            catch (Exception e)
            {
                // Deserialization errors are recorded, and null is returned. The finally block
                // always closes the stream.
                Logger.EMessages.Add(e);
            }
            finally
            {
                if (stream != null)
                {
                    stream.Close();
                }
            }
            return result;
        }

        /// <summary>
        /// 将xml文件转换为对象
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public static T XmlFile2Object<T>(string filePath)
        {
            T result = default(T);
            object obj = XmlFile2Object(filePath, typeof(T));
            // A null result from the untyped overload becomes default(T) rather than a failed
            // cast.
            if (ValueChecker.IsNotNull(obj))
            {
                result = (T)obj;
            }
            return result;
        }

        /// <summary>
        /// 将xml格式的字符串转换为对象
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="xml"></param>
        /// <returns></returns>
        public static T XmlString2Object<T>(string xml)
        {
            T result = default(T);
            MemoryStream memoryStream = null;
            try
            {
                var serializer = new XmlSerializer(typeof(T));
                memoryStream = new MemoryStream();
                var encoding = new UTF8Encoding();
                // The text is encoded as UTF-8 into a memory stream.
                byte[] bytes = encoding.GetBytes(xml);
                memoryStream.Write(bytes, 0, bytes.Length);
                // Writing leaves the position at the end, so the stream is rewound before the
                // serializer reads it.
                memoryStream.Seek(0, SeekOrigin.Begin);
                result = (T)serializer.Deserialize(memoryStream);
            }
            catch (Exception e)
            {
                // Any failure, including invalid XML or a type the serializer cannot handle, is
                // logged and gives default(T).
                Logger.Error("ValueConverter.XmlString2Object", string.Empty, e);
            }
            finally
            {
                if (memoryStream != null)
                {
                    memoryStream.Close();
                }
            }
            return result;
        }

        /// <summary>
        /// 将对象保存到指定xml文件
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="xmlPath"></param>
        /// <returns></returns>
        public static bool Object2XmlFile(object obj, string xmlPath)
        {
            Stream stream = null;
            bool result;
            try
            {
                var xs = new XmlSerializer(obj.GetType());
                // FileMode.Create overwrites an existing file. No other handle can share it while
                // it is being written.
                stream = new FileStream(xmlPath, FileMode.Create, FileAccess.Write, FileShare.None);
                xs.Serialize(stream, obj);
                result = true;
            }
            catch (Exception e)
            {
                // Any failure, including a null obj failing at GetType, is logged and returns
                // false.
                Logger.Error("ValueConverter.Object2XmlFile", string.Empty, e);
                result = false;
            }
            finally
            {
                if (stream != null)
                {
                    stream.Close();
                }
            }
            return result;
        }

        /// <summary>
        /// 将对象转换为Xml格式的字符串
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static string Object2XmlFile(object obj)
        {
            // Despite the name, returns the serialized XML as a string. The bytes are decoded as
            // UTF-8, and an empty string is returned on failure.
            string result = string.Empty;
            try
            {
                var xs = new XmlSerializer(obj.GetType());
                var memoryStream = new MemoryStream();
                xs.Serialize(memoryStream, obj);
                byte[] bytes = memoryStream.ToArray();
                var encoding = new UTF8Encoding();
                result = encoding.GetString(bytes);
            }
            catch (Exception e)
            {
                Logger.Error("ValueConverter.Object2XmlFile", string.Empty, e);
            }
            return result;
        }
        #endregion

        #region 字符串编码解码
        /// <summary>
        /// 以UCS2编码分割
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static string EncodeUCS2(string data)
        {
            var textArgument = new StringBuilder();
            // The "000800" prefix and the byte count (two hex digits or more) form a header that the
            // Remove below strips again.
            textArgument.Append("000800");
            byte[] bytes = Encoding.Unicode.GetBytes(data);
            textArgument.Append(bytes.Length.ToString("X2"));
            int headerLength = textArgument.Length;
            for (int i = 0; i < bytes.Length; i += 2)
            {
                // Encoding.Unicode is little-endian, so each byte pair is written high byte first:
                // "A" (bytes 41 00) becomes "0041".
                textArgument.Append(bytes[i + 1].ToString("X2"));
                textArgument.Append(bytes[i].ToString("X2"));
            }
            textArgument = textArgument.Remove(0, headerLength);
            return textArgument.ToString();
        }

        /// <summary>
        /// 解码UCS2编码的字符串1
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static string DecodeUCS2(string data)
        {
            string result = data;
            if (result.IndexOf("\r", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                // Everything from the first carriage return, and then from the first NUL, is cut
                // off before the hex check.
                result = result.Remove(result.IndexOf("\r", StringComparison.OrdinalIgnoreCase));
            }
            if (result.IndexOf("\0", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                result = result.Remove(result.IndexOf("\0", StringComparison.OrdinalIgnoreCase));
            }
            const string pattern = "^[0-9a-fA-F\0]+$";
            if (!Regex.IsMatch(result, pattern))
            {
                // Input with non-hex characters returns a fixed message string instead of
                // throwing.
                return "非法字符串无法解析！";
            }
            var strResult = new StringBuilder();
            // Each group of 4 hex digits becomes one UTF-16 code unit, so "0041" gives "A". A
            // length that is not a multiple of 4 makes Substring throw.
            for (int i = 0; i < result.Length; i += 4)
            {
                int code = int.Parse(result.Substring(i, 4), NumberStyles.HexNumber);
                strResult.Append(string.Format("{0}", (char)code));
            }
            return strResult.ToString();
        }

        public static string ToBase64String(string data)
        {
            if (ValueChecker.IsNull(data)) return string.Empty;
            // Uses UTF-16 little-endian bytes, so "A" encodes as "QQA=". FromBase64String reverses
            // this with the same encoding.
            byte[] encode = Encoding.Unicode.GetBytes(data);
            return Convert.ToBase64String(encode);
        }

        public static string FromBase64String(string data)
        {
            byte[] encode;
            string result;
            if (ValueChecker.IsNull(data)) return string.Empty;
            try
            {
                // Invalid Base64 is logged and returns null, while null input returns an empty
                // string.
                encode = Convert.FromBase64String(data);
                result = Encoding.Unicode.GetString(encode);
            }
            catch (Exception e)
            {
                Logger.Error(e);
                result = null;
            }

            return result;
        }
        #endregion

        #region 文件操作
        /// <summary>
        /// 将数据读取器转换为类
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="reader"></param>
        /// <returns></returns>
        public static T GetEntity<T>(IDataReader reader)
        {
            T result = default(T);
            Type type = typeof(T);
            try
            {
                // T needs a public parameterless constructor. If creation fails, default(T) is
                // returned and no fields are read.
                result = Activator.CreateInstance<T>();
            }
            catch (Exception e)
            {
                Logger.Error("ValueConverter.GetEntity", string.Empty, e);
                return result;
            }
            System.Reflection.FieldInfo[] fieldInfos = type.GetFields();
            foreach (System.Reflection.FieldInfo fieldInfo in fieldInfos)
            {
                // Only public fields are filled, and only those that ValueChecker.Contains reports
                // as columns of the reader. Properties are never set.
                if (fieldInfo.IsPublic && ValueChecker.Contains(reader, fieldInfo.Name))
                {
                    try
                    {
                        object obj = reader[fieldInfo.Name];
                        if (fieldInfo.FieldType == typeof(DateTime))
                        {
                            // DateTime columns go through ToDate, so null values become
                            // DateTime.MinValue. String fields get an empty string instead of
                            // null.
                            obj = ToDate(obj);
                        }
                        if (fieldInfo.FieldType == typeof(string))
                        {
                            obj = IfNull(obj);
                        }
                        fieldInfo.SetValue(result, obj);
                    }
                    catch (System.Threading.ThreadAbortException e)
                    {
                        // A thread abort is only logged at debug level. The runtime raises it
                        // again when this catch block ends.
                        Logger.Debug("ValueConverter.GetEntity", string.Empty, e);
                    }
                    catch (Exception e)
                    {
                        // A failing field is logged and skipped, so the rest of the entity is
                        // still filled.
                        Logger.Error("ValueConverter.GetEntity", type.Name + " Field:" + fieldInfo.Name, e);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 将系统文件转换为Base64编码
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        public static string FileToBase64String(Stream file)
        {
            var bytes = new byte[file.Length];
            // The whole stream is read from its start and then closed, so the caller cannot use it
            // afterwards. Its length must fit in an int.
            file.Position = 0;
            int read = 0, count;
            while (read < bytes.Length && (count = file.Read(bytes, read, bytes.Length - read)) > 0)
                read += count;
            file.Close();
            return Convert.ToBase64String(bytes);
        }

        /// <summary>
        /// 将base64编码转换为系统文件
        /// </summary>
        /// <param name="base64String"></param>
        /// <returns></returns>
        public static Stream Base64StringToFile(string base64String)
        {
            // Invalid Base64 throws FormatException here. The returned stream wraps the decoded
            // bytes and starts at position 0.
            byte[] bytes = Convert.FromBase64String(base64String);
            return new MemoryStream(bytes);
        }

        public static void Base64StringToFile(string filePath, string base64)
        {
            try
            {

                // Spaces are turned into '+', which is a Base64 digit, before decoding.
                // FileMode.Create overwrites an existing file, and every exception is recorded in
                // Logger.EMessages.
                base64 = base64.Replace(' ', '+');
                var ms = new MemoryStream(Convert.FromBase64String(base64));
                using (FileStream fs = new FileStream(filePath, FileMode.Create, FileAccess.ReadWrite))
                {
                    byte[] bytes = ms.ToArray();
                    fs.Write(bytes, 0, bytes.Length);
                }
            }
            catch (Exception e)
            {
                Logger.Error("ValueConverter.Base64StringToFile", filePath, e);
            }
        }
        #endregion
    }
}
