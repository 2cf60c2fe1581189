/*
 * Shared constants: date bounds and precompiled regular expressions. The first group is anchored
 * with ^ and $ to validate a whole string, while the contains group matches anywhere. REGEX_Clean
 * finds control characters other than tab, line feed and carriage return, and the last three match
 * the private IPv4 ranges 10.x, 172.16–31.x and 192.168.x. REGEX_Date only checks shape, so a
 * month of 13 matches.
 */
using System;
using System.Text.RegularExpressions;

namespace XFrame.Util
{
    /// <summary>
    /// 常量及校验用的正则表达式
    /// </summary>
    public static class Define
    {
        /// <summary>
        /// 最小有效日期, 更早的日期 (如 DateTime.MinValue) 视为空
        /// </summary>
        public static readonly DateTime MIN_DATETIME = new DateTime(1900, 1, 1);

        public static readonly DateTime MAX_DATETIME = DateTime.MaxValue;

        //整体匹配
        public static readonly Regex REGEX_Date = new Regex(@"^\d{4}[-/]\d{1,2}[-/]\d{1,2}$");
        /// <summary>
        /// Digits are required on both sides of a decimal point, e.g. "-0.5" matches, while ".5"
        /// and "5." do not.
        /// </summary>
        public static readonly Regex REGEX_Numeric = new Regex(@"^[-+]?[0-9]+(\.[0-9]+)?$");
        /// <summary>
        /// Each octet must be 0–255 without leading zeros, so an octet of 256 or 01 fails.
        /// </summary>
        public static readonly Regex REGEX_Ip = new Regex(@"^((25[0-5]|2[0-4][0-9]|1[0-9]{2}|[1-9]?[0-9])\.){3}(25[0-5]|2[0-4][0-9]|1[0-9]{2}|[1-9]?[0-9])$");
        public static readonly Regex REGEX_Email = new Regex(@"^[\w-]+(\.[\w-]+)*@[\w-]+(\.[\w-]+)+$");
        public static readonly Regex REGEX_Telephone = new Regex(@"^([0-9]{3}-[0-9]{4} [0-9]{4}|[0-9]{3}-[0-9]{8}|[0-9]{8}|[0-9]{3} [0-9]{4} [0-9]{4}|[0-9]{11}|[0-9]{4}-[0-9]{7}|[0-9]{6}-[0-9]{5}|1[0-9]{10}|\+86[0-9]{11}|0086[0-9]{11})$");
        public static readonly Regex REGEX_Postcode = new Regex(@"^[0-9]{6}$");
        /// <summary>
        /// 15 digits, or 17 digits followed by a digit or uppercase X; no checksum is computed.
        /// </summary>
        public static readonly Regex REGEX_IdentityCard = new Regex(@"^([0-9]{15}|[0-9]{17}[0-9X])$");
        public static readonly Regex REGEX_UpperCase = new Regex(@"^[A-Z]+$");
        public static readonly Regex REGEX_LowerCase = new Regex(@"^[a-z]+$");
        public static readonly Regex REGEX_Digit = new Regex(@"^[0-9]+$");
        public static readonly Regex REGEX_Letter = new Regex(@"^[A-Za-z]+$");
        public static readonly Regex REGEX_LetterOrDigit = new Regex(@"^[A-Za-z0-9]+$");
        public static readonly Regex REGEX_LetterOrDigitOrLine = new Regex(@"^[A-Za-z0-9_]+$");

        //包含匹配
        public static readonly Regex REGEX_ContainsUpperCase = new Regex(@"[A-Z]");
        public static readonly Regex REGEX_ContainsLowerCase = new Regex(@"[a-z]");
        public static readonly Regex REGEX_ContainsDigit = new Regex(@"[0-9]");
        public static readonly Regex REGEX_ContainsLineChar = new Regex(@"_");
        public static readonly Regex REGEX_ContainsSpaceChar = new Regex(@"\s");
        /// <summary>
        /// Matches any character above \xFF, such as CJK text.
        /// </summary>
        public static readonly Regex REGEX_ContainsWideChar = new Regex(@"[^\x00-\xff]");
        public static readonly Regex REGEX_ContainsSpecialChar = new Regex(@"[`~!@#$%^&*()\-+=|\\{}\[\]:;""'<>,.?/]");

        //无效字符 (控制字符)
        public static readonly Regex REGEX_Clean = new Regex(@"[\x00-\x08\x0B\x0C\x0E-\x1F\x7F]");

        //内网地址
        public static readonly Regex REGEX_IP_LAN_A = new Regex(@"^10\.[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}$");
        /// <summary>
        /// The second octet must be 16–31; the remaining octets are only limited to one to three
        /// digits, so 999 also matches.
        /// </summary>
        public static readonly Regex REGEX_IP_LAN_B = new Regex(@"^172\.(1[6-9]|2[0-9]|3[01])\.[0-9]{1,3}\.[0-9]{1,3}$");
        public static readonly Regex REGEX_IP_LAN_C = new Regex(@"^192\.168\.[0-9]{1,3}\.[0-9]{1,3}$");
    }
}
