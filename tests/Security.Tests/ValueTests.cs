/*
 * Pins down validation patterns, conversions and encoders from XFrame.Util and XFrame.Data through
 * concrete inputs and expected outputs. Each check pairs a value that must pass with one that must
 * fail, so a loosened or tightened pattern shows up at once. Bad input usually gives a default
 * such as 0, DateTime.MinValue, an empty string or null instead of an exception. The nested Row
 * type, with public fields only, serves both XML serialization and reading a DataTable row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using XFrame.Data;
using XFrame.Util;
using Xunit;

namespace Security.Tests
{
    public class ValueTests
    {
        [Fact]
        public void EachPatternAcceptsAGoodValueAndRefusesABadOne()
        {
            Assert.True(_v.IsDate("2020-01-31") && !_v.IsDate("2020-01-31x"));
            // A decimal point must be followed by digits, and whitespace alone is not a number.
            Assert.True(_v.IsNumeric("-12.5") && !_v.IsNumeric("12.") && !_v.IsNumeric(" "));
            Assert.True(_v.IsMatchIpAddress("192.168.0.255") && !_v.IsMatchIpAddress("192.168.0.256"));
            Assert.True(_v.IsMatchEmail("first.last-x@mail.example.com") && !_v.IsMatchEmail("first@com"));
            // The list records every phone format that must be accepted, including the 6-5 split
            // and the +86 and 0086 prefixes; a 4-3 split is refused.
            foreach (var phone in new[] {"010-1234 5678", "010-12345678", "12345678", "010 1234 5678", "13812345678",
                                         "0755-1234567", "123456-12345", "+8613812345678", "008613812345678"})
            {
                Assert.True(_v.IsMatchTelephone(phone), phone);
            }
            Assert.False(_v.IsMatchTelephone("1234-567"));
            Assert.True(_v.IsMatchPostcode("100080") && !_v.IsMatchPostcode("10008"));
            // Both 18 characters ending in X and 15 digits are accepted, while 16 digits are
            // refused.
            Assert.True(_v.IsMatchIdentityCard("11010519491231002X") && _v.IsMatchIdentityCard("110105491231002"));
            Assert.False(_v.IsMatchIdentityCard("1101051949123100"));
            Assert.True(_v.IsMatchUpperCase("ABC") && !_v.IsMatchUpperCase("ABc"));
            Assert.True(_v.IsMatchLowerCase("abc") && !_v.IsMatchLowerCase("aBc"));
            Assert.True(_v.IsMatchDigit("0123") && !_v.IsMatchDigit("12a"));
            Assert.True(_v.IsMatchLetter("aB") && !_v.IsMatchLetter("a1"));
            Assert.True(_v.IsMatchLetterOrDigit("a1") && !_v.IsMatchLetterOrDigit("a_1"));
            // Underscore counts as the line character, and a hyphen does not.
            Assert.True(_v.IsMatchLetterOrDigitOrLine("a_1") && !_v.IsMatchLetterOrDigitOrLine("a-1"));
            Assert.True(_v.ContainsUpperCase("aBc") && !_v.ContainsUpperCase("abc"));
            Assert.True(_v.ContainsLowerCase("AbC") && !_v.ContainsLowerCase("ABC"));
            Assert.True(_v.ContainsDigit("a1") && !_v.ContainsDigit("ab"));
            Assert.True(_v.ContainsLineChar("a_b") && !_v.ContainsLineChar("a-b"));
            Assert.True(_v.ContainsSpaceChar("a b") && !_v.ContainsSpaceChar("ab"));
            Assert.True(_v.ContainsWideChar("a中") && !_v.ContainsWideChar("ab"));
            Assert.True(_v.ContainsSpecialChar("a#b") && !_v.ContainsSpecialChar("ab_1"));
            Assert.True(Define.REGEX_IP_LAN_A.IsMatch("10.1.2.3") && !Define.REGEX_IP_LAN_A.IsMatch("11.1.2.3"));
            // The class B private range ends at 172.31, so 172.32 must fail.
            Assert.True(Define.REGEX_IP_LAN_B.IsMatch("172.31.0.1") && !Define.REGEX_IP_LAN_B.IsMatch("172.32.0.1"));
            Assert.True(Define.REGEX_IP_LAN_C.IsMatch("192.168.1.1") && !Define.REGEX_IP_LAN_C.IsMatch("192.169.1.1"));
            Assert.Equal("ab\tc", ValueConverter.CleanInvalidString("a\u0001b\tc\u007f"));
        }

        [Fact]
        public void NullEmptyAndDateRules()
        {
            // int.MinValue counts as empty, just like blank text.
            Assert.True(_v.IsNull(DBNull.Value) && _v.IsEmpty((object)"") && _v.IsEmpty(" ") && _v.IsEmpty(int.MinValue));
            // An array is empty only if every element is null or blank; a non-string element such
            // as 1 makes it non-empty.
            Assert.True(_v.IsEmpty(new object[] {"", null}) && !_v.IsEmpty(new object[] {"", "x"}) && !_v.IsEmpty(new object[] {1}));
            Assert.True(_v.IsNull(DateTime.MinValue) && !_v.IsNull(new DateTime(2000, 1, 1)));
            Assert.True(_v.IsMinDate(Define.MIN_DATETIME) && _v.IsMaxDate(Define.MAX_DATETIME));
            // The leap day of 2020 is valid, and February 30 is not.
            Assert.True(_v.IsValidDate("2020-02-29") && !_v.IsValidDate("2020-02-30"));
            Assert.True(_v.IsMobile("13812345678") && !_v.IsMobile("23812345678"));
            Assert.True(_v.IsRegex("a+") && !_v.IsRegex("(a"));
            Assert.NotEmpty(JLogger.Current.EMessages);
        }

        /// <summary>
        /// Public fields only, no properties, so both the XML serializer and GetEntity must handle
        /// fields.
        /// </summary>
        public class Row
        {
            public int Id;
            public string Name;
            public DateTime Created;
        }

        [Fact]
        public void ConversionsAndFormats()
        {
            // Text is truncated (12.7 to 12) while the double -12.5 becomes -13. Unparsable text
            // and 3000000000, beyond int range, both give 0.
            Assert.Equal(12, ValueConverter.ToInt("12.7"));
            Assert.Equal(-13, ValueConverter.ToInt(-12.5));
            Assert.Equal(0, ValueConverter.ToInt("abc"));
            Assert.Equal(0, ValueConverter.ToInt("3000000000"));
            Assert.Equal(0m, ValueConverter.ToDecimal("abc"));
            Assert.Equal(0.00001m, ValueConverter.ToDecimal((object)0.00001));
            // Unlike ToInt, ToLong gives 0 for text with a fraction.
            Assert.Equal(0L, ValueConverter.ToLong("12.5"));
            Assert.Equal(new DateTime(2020, 1, 2), ValueConverter.ToDate("2020-01-02"));
            Assert.Equal(new DateTime(2020, 1, 2), ValueConverter.ToDate("02/01/2020", "dd/MM/yyyy"));
            Assert.Equal(DateTime.MinValue, ValueConverter.ToDate("not a date"));
            // Text matching is case-insensitive; sbyte 1 is true but int 1 is false.
            Assert.True(ValueConverter.ToBoolean("TRUE") && ValueConverter.ToBoolean((sbyte)1) && !ValueConverter.ToBoolean(1));
            Assert.Equal(string.Empty, ValueConverter.FormatDate(DateTime.MinValue));
            Assert.Equal("2020-01-02", ValueConverter.FormatDate(new DateTime(2020, 1, 2)));
            Assert.Equal(string.Empty, ValueConverter.Format(Define.MIN_DATETIME));
            // Input is in minutes: 1500 is 1440 for one day plus 60, shown as 01:00:00.
            Assert.Equal("1d 01:00:00", ValueConverter.FormatTime(1500));
            Assert.Equal("1024", ValueConverter.FormatFileSize(1024));
            // Underscored upper-case names are split on underscores, while names without
            // underscores only get their first letter lowered.
            Assert.Equal("userName", ValueConverter.ToCamelCase4RemoveUnderline("USER_NAME"));
            Assert.Equal("userName", ValueConverter.ToCamelCase4RemoveUnderline("UserName"));
            Assert.Equal("UserName", ValueConverter.ToPascalCase4RemoveUnderline("USER_NAME"));
            Assert.Equal("cba", ValueConverter.ReverseString("abc"));
            // Quote and backslash are each prefixed with a backslash, and a bool becomes lowercase
            // true.
            Assert.Equal("a\\\"b\\\\", ValueConverter.ConvertInDoubleQuotation("a\"b\\"));
            Assert.Equal("true", ValueConverter.ConvertInDoubleQuotation(true));
            // Comma-separated items are each wrapped in single quotes, items already quoted are
            // left alone, and inner quotes are doubled.
            Assert.Equal("'a','b'", ValueConverter.ConvertInSQLData("a,b"));
            Assert.Equal("'a'", ValueConverter.ConvertInSQLData("'a'"));
            Assert.Equal("'O''Brien','Smith'", ValueConverter.ConvertInSQLData("O'Brien,Smith"));
            Assert.Equal("O''Brien", ValueConverter.ConvertQuotation("O'Brien"));
            // Space becomes &nbsp; and a newline becomes <BR>, besides the usual entity escapes.
            Assert.Equal("&lt;b&gt;&amp;&nbsp;&quot;<BR>", ValueConverter.FormatHtml("<b>& \"\n"));
            Assert.Equal("a&#34;b", ValueConverter.ConvertDoubleQuotation("a\"b"));
        }

        [Fact]
        public void XmlBase64Ucs2AndEntities()
        {
            // With one argument the object is serialized to an XML string; with a path it is
            // written to that file and true is returned. Broken XML and a missing file both yield
            // null.
            var xml = ValueConverter.Object2XmlFile(new Row {Id = 3, Name = "x"});
            Assert.Equal("x", ValueConverter.XmlString2Object<Row>(xml).Name);
            Assert.Null(ValueConverter.XmlString2Object<Row>("<broken"));
            var file = System.IO.Path.GetTempFileName();
            Assert.True(ValueConverter.Object2XmlFile(new Row {Id = 4}, file));
            Assert.Equal(4, ValueConverter.XmlFile2Object<Row>(file).Id);
            Assert.Null(ValueConverter.XmlFile2Object(file + ".missing", typeof(Row)));

            Assert.Equal("QQA=", ValueConverter.ToBase64String("A"));
            Assert.Equal("中文", ValueConverter.FromBase64String(ValueConverter.ToBase64String("中文")));
            // Text that is not Base64 gives null.
            Assert.Null(ValueConverter.FromBase64String("!!"));
            // Each UTF-16 unit becomes four uppercase hex digits: A is 0041 and 中 is 4E2D; 128
            // characters give 512 digits with no split.
            Assert.Equal("00414E2D", ValueConverter.EncodeUCS2("A中"));
            Assert.Equal(string.Concat(Enumerable.Repeat("0041", 128)), ValueConverter.EncodeUCS2(new string('A', 128)));
            // The logger is cleared first, so exactly one error from the bad Base64 input can be
            // counted.
            ValueConverter.Logger.Clear();
            ValueConverter.Base64StringToFile(file + ".bin", "not base64!");
            Assert.Single(ValueConverter.Logger.EMessages);
            // Text after the line break is ignored, and an invalid digit such as G returns a fixed
            // message string instead of throwing.
            Assert.Equal("A中", ValueConverter.DecodeUCS2("00414E2D\r\nOK"));
            Assert.Equal("非法字符串无法解析！", ValueConverter.DecodeUCS2("00G1"));

            var table = new DataTable();
            table.Columns.Add("Id", typeof(int));
            table.Columns.Add("Name", typeof(string));
            table.Columns.Add("Created", typeof(DateTime));
            // DBNull in the string column becomes an empty string, and in the date column
            // DateTime.MinValue.
            table.Rows.Add(5, DBNull.Value, DBNull.Value);
            using (var reader = table.CreateDataReader())
            {
                reader.Read();
                var row = ValueConverter.GetEntity<Row>(reader);
                Assert.Equal(5, row.Id);
                Assert.Equal(string.Empty, row.Name);
                Assert.Equal(DateTime.MinValue, row.Created);
            }
        }

        [Fact]
        public void StringHelpers()
        {
            Assert.Equal("中文", StringUtil.DecodeBase64(StringUtil.EncodeBase64("中文")));
            Assert.Equal("5Lit", StringUtil.EncodeBase64(Encoding.UTF8, "中"));
            // Digests come back as lowercase hex; the Base64 variant encodes the HMAC using the
            // given encoding.
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", StringUtil.MD5Encrypt("abc"));
            Assert.Equal("f7bc83f430538424b13298e6aa6fb143ef4d59a14946175997479dbc2d1a3cd8",
                         StringUtil.HMACSHA256Encrypt("The quick brown fox jumps over the lazy dog", "key"));
            Assert.Equal("97yD9DBThCSxMpjmqm+xQ+9NWaFJRhdZl0edvC0aPNg=",
                         StringUtil.HMACSHA256EncryptBase64("The quick brown fox jumps over the lazy dog", "key", Encoding.UTF8));
            Assert.Equal("0aff", StringUtil.GetBytesHex(new byte[] {10, 255}));

            Isolated.Run(() =>
                         {
                             var parms = new Dictionary<string, object> {{"b", "x y"}, {"a", ""}};
                             // Pairs keep insertion order, and a space becomes +. An empty value
                             // stays as a= unless the second argument drops it. A SortedDictionary
                             // gives key order.
                             Assert.Equal("b=x+y&a=", StringUtil.UrlEncodedFormEntity(parms));
                             Assert.Equal("b=x+y", StringUtil.UrlFormEntity(parms, true));
                             Assert.Equal("a=&b=x+y", StringUtil.UrlFormEntity(new SortedDictionary<string, object>(parms)));
                         });
            // A key without = maps to empty text, and a URL without a query gives an empty map.
            var map = StringUtil.UrlParamsMap("p.aspx?x=1&y");
            Assert.Equal("1", map["x"]);
            Assert.Equal("", map["y"]);
            Assert.Empty(StringUtil.UrlParamsMap("p.aspx"));
            Assert.Equal("1", StringUtil.UrlParamsMapValue("p.aspx?x=1", "x"));
            // Only the first = splits a pair, so Base64 padding stays in the value.
            Assert.Equal("YQ==", StringUtil.UrlParamsMapValue("p.aspx?s=YQ==", "s"));
            Assert.Equal(string.Empty, StringUtil.UrlParamsMapValue("p.aspx", "x"));

            Assert.Equal("张**", "张三丰".NameDataMasking());
            Assert.Equal("张*", "张三".NameDataMasking());
            // Keeps 3 leading and 4 trailing characters and masks the rest one for one: 11 - 7 = 4
            // stars. Text shorter than 3 + 4 comes back unchanged.
            Assert.Equal("ABC****HIJK", "ABCDEFGHIJK".TextDataMasking(3, 4));
            Assert.Equal("AB", "AB".TextDataMasking(3, 1));
            Assert.Equal("ABCDE", "ABCDE".TextDataMasking(3, 4));
            Assert.Equal("abc...", "abcdef".StringTruncat(3, "..."));
            // Position is 1-based: the character at 2, b, is replaced by XY.
            Assert.Equal("aXYcd", StringUtil.ReplaceCharacterInSpecificLocations("abcd", 2, "XY"));
            Assert.Equal("'a','b'", new[] {"a", "b"}.MergeStringArrayWithSign("'"));
            // Comparison ignores case, so ABC and abc both count.
            Assert.Equal(2, StringUtil.InArrayCount(new[] {"ABC", "abc", "x"}, "abc"));
            Assert.Equal("ab", " a\r\n\tb".CleanCopySpecialText());
            Assert.Equal(16, StringUtil.Get16Guid().Length);
        }

        [Fact]
        public void CodingRoundTripsAndChecks()
        {
            // Encrypt must change the text and Decrypt must restore it; text that is not valid
            // ciphertext gives an empty string.
            var secret = Coder.Encrypt("保密 text");
            Assert.NotEqual("保密 text", secret);
            Assert.Equal("保密 text", Coder.Decrypt(secret));
            Assert.Equal(string.Empty, Coder.Decrypt("abc"));
            foreach (var text in new[] {"The quick brown fox jumps over the lazy dog and runs far away", "Name: Alice\r\nCity: Rome\r\nZip: 1037"})
                Assert.Equal(text, Coder.DecryptByShift(Coder.EncryptByShift(text)));

            Assert.Equal("保密 text", Coder.DesDecrypt(Coder.DesEncrypt("保密 text")));
            // A wrong eight-character key must not give back the text, and a five-character key
            // makes DesEncrypt return empty.
            Assert.Equal("x", Coder.DesDecrypt(Coder.DesEncrypt("x", "12345678"), "12345678"));
            Assert.NotEqual("x", Coder.DesDecrypt(Coder.DesEncrypt("x", "12345678"), "87654321"));
            Assert.Equal(string.Empty, Coder.DesEncrypt("x", "short"));

            // Verification is case-sensitive, and a malformed hash returns false rather than
            // throwing.
            var hash = Coder.CryptWithMd5("password");
            Assert.True(Coder.VerifyHashWithMd5("password", hash));
            Assert.False(Coder.VerifyHashWithMd5("Password", hash));
            Assert.False(Coder.VerifyHashWithMd5("password", "AAAA"));

            // Serials are five groups of five, fixed for a given key and different for another
            // key.
            var serial = Coder.GenerateSerialNumber("key");
            Assert.Matches("^[A-Z0-9_]{5}(-[A-Z0-9_]{5}){4}$", serial);
            Assert.Equal(serial, Coder.GenerateSerialNumber("key"));
            Assert.NotEqual(serial, Coder.GenerateSerialNumber("other"));
            Assert.Matches("^[A-Za-z0-9]{8}$", Coder.GenerateRandomCode(8));
            // With the flags shown, the code is digits only.
            Assert.Matches("^[0-9]{4}$", Coder.GenerateRandomCode(4, false, false, true));
            Assert.Matches("^[0-9]{20}$", Coder.GetLinkId());
        }
    }
}
