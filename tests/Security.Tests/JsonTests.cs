/*
 * Tests of XFrame.Json's serializer and parser. An Order fixture with numbers, strings needing
 * escapes, nested objects, lists, dictionaries, enums, nullables, dates, Guids, TimeSpans and a
 * nullable struct must go to JSON and back unchanged. The Json attribute supplies renaming and
 * value conversion, DataTables become arrays of rows, and untyped text becomes dictionaries and
 * lists. Malformed text throws FormatException with the character position. SerializationObject
 * and DataRowToJson are checked on their own.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;
using XFrame.Json;
using Xunit;

namespace Security.Tests
{
    public class JsonTests
    {
        public enum Status
        {
            Open = 1,
            Closed = 2
        }

        public class Customer
        {
            public string Name { get; set; }
        }

        public struct Size
        {
            public int Width;
        }

        public class Order
        {
            public const int MaxCodes = 2;
            public int Id { get; set; }
            public decimal Amount { get; set; }
            public double Rate;
            public bool Paid { get; set; }
            public string Title { get; set; }
            public Customer Customer { get; set; }
            public List<int> Numbers { get; set; }
            public string[] Codes { get; set; }
            public Dictionary<string, int> Counts { get; set; }
            public Status Status { get; set; }
            public Status? Next { get; set; }
            public DateTime Created { get; set; }
            public Guid Key { get; set; }
            public TimeSpan Wait { get; set; }
            public Size? Box { get; set; }

            [Json(PropertyName = "remark")]
            public string Note { get; set; }

            public string Summary
            {
                get { return Title + "!"; }
            }

            public string Secret
            {
                set { Title = value; }
            }
        }

        public class Price
        {
            /// <summary>
            /// ConvertHandler names a private instance method whose string result is written
            /// instead of the decimal; Tax has no PropertyName, so it keeps its own name.
            /// </summary>
            [Json(PropertyName = "amount", ConvertHandler = "ToText")]
            public decimal Amount { get; set; }

            [Json(ConvertHandler = "ToText")]
            public decimal Tax { get; set; }

            private string ToText(decimal amount)
            {
                return amount.ToString("0.00") + " CNY";
            }
        }

        private static Order NewOrder()
        {
            // Title holds a quote, a backslash, a newline, a tab, a U+0001 control character and
            // CJK text, so every escape rule is exercised.
            return new Order
                   {
                       Id = 7,
                       Amount = 12.5m,
                       Rate = 0.1,
                       Paid = true,
                       Title = "quote \" back \\ line\n tab\t \u0001 中文",
                       Customer = new Customer {Name = "Alice"},
                       Numbers = new List<int> {1, 2, 3},
                       Codes = new[] {"a", "b"},
                       Counts = new Dictionary<string, int> {{"x", 1}, {"y", 2}},
                       Status = Status.Closed,
                       Created = new DateTime(2020, 1, 2, 3, 4, 5),
                       Key = Guid.NewGuid(),
                       Wait = TimeSpan.FromMinutes(5),
                       Box = new Size {Width = 3},
                       Note = "renamed"
                   };
        }

        [Fact]
        public void ObjectGoesToJsonAndBack()
        {
            var order = NewOrder();

            var json = JsonUtil.ObjectToJson(order);
            Assert.Contains("\"Customer\":{\"Name\":\"Alice\"}", json);
            Assert.Contains("\"Numbers\":[1,2,3]", json);
            Assert.Contains("\"Counts\":{\"x\":1,\"y\":2}", json);
            // Enums are written as their numbers, and an empty nullable as null.
            Assert.Contains("\"Status\":2,\"Next\":null", json);
            // Dates are written as plain text without a time zone, such as 2020-01-02 03:04:05.
            Assert.Contains("\"Created\":\"2020-01-02 03:04:05\"", json);
            Assert.Contains("\"remark\":\"renamed\"", json);
            Assert.Contains("\"Amount\":12.5", json);
            Assert.Contains("\"Rate\":0.1", json);
            Assert.Contains("\\\" back \\\\ line\\n tab\\t \\u0001 中文", json);

            var back = JsonUtil.JsonToObject<Order>(json);
            // Serializing the parsed copy must reproduce the text exactly, which checks every
            // written member at once.
            Assert.Equal(JsonUtil.ObjectToJson(order), JsonUtil.ObjectToJson(back));
            Assert.Equal(order.Title, back.Title);
            Assert.Equal(order.Key, back.Key);
            Assert.Equal(order.Created, back.Created);
            Assert.Equal(order.Wait, back.Wait);
            Assert.Equal(3, back.Box.Value.Width);
        }

        [Fact]
        public void ConvertHandlerResultIsWritten()
        {
            Assert.Equal("{\"amount\":\"3.50 CNY\",\"Tax\":\"0.00 CNY\"}", JsonUtil.ObjectToJson(new Price {Amount = 3.5m}));
        }

        [Fact]
        public void DataTableIsAnArrayOfRows()
        {
            var table = new DataTable();
            table.Columns.Add("id", typeof(int));
            table.Columns.Add("name", typeof(string));
            table.Rows.Add(1, "a");
            table.Rows.Add(2, DBNull.Value);

            // DBNull becomes null; a table is an array of row objects keyed by column name, and a
            // single DataRow is one such object.
            Assert.Equal("[{\"id\":1,\"name\":\"a\"},{\"id\":2,\"name\":null}]", JsonUtil.ObjectToJson(table));
            Assert.Equal("{\"id\":1,\"name\":\"a\"}", JsonUtil.ObjectToJson(table.Rows[0]));
            Assert.Equal("null", JsonUtil.ObjectToJson(null));
        }

        [Fact]
        public void UntypedJsonReadsIntoDictionariesAndLists()
        {
            // Untyped parsing gives Dictionary<string,object> for objects and List<object> for
            // arrays. Whole numbers become int or long by size (9999999999 does not fit an int),
            // and fractions become double.
            var value = JsonUtil.JsonToObject<object>(" {\"a\": [1, 2.5, \"x\", true, null, {\"b\": 9999999999}], \"c\": {}} ");

            var map = Assert.IsType<Dictionary<string, object>>(value);
            var list = Assert.IsType<List<object>>(map["a"]);
            Assert.Equal(new object[] {1, 2.5, "x", true, null}, list.GetRange(0, 5));
            Assert.Equal(9999999999L, ((Dictionary<string, object>)list[5])["b"]);
            Assert.Empty((Dictionary<string, object>)map["c"]);
            Assert.Equal(new[] {3, 4}, JsonUtil.JsonToObject<int[]>("[3,4]"));
            Assert.Equal(Status.Open, JsonUtil.JsonToObject<Status>("\"Open\""));
            Assert.Equal('\u00e9', JsonUtil.JsonToObject<char>("\"\\u00e9\""));
            // Unknown members are skipped even when they hold nested arrays and objects.
            Assert.Equal("ok", JsonUtil.JsonToObject<Customer>("{\"Unknown\":[{}],\"Name\":\"ok\"}").Name);
        }

        /// <summary>
        /// Each case gives the zero-based index where parsing stopped: in {"Name" "x"} index 8
        /// holds the quote where a colon was due, and in "[1]" index 0 already fails because an
        /// Order needs an object.
        /// </summary>
        [Theory]
        [InlineData("{\"Name\" \"x\"}", 8)]
        [InlineData("{\"Name\":\"x\"", 11)]
        [InlineData("{\"Numbers\":[1 2]}", 14)]
        [InlineData("{\"Name\":\"x\"} x", 13)]
        [InlineData("\"abc", 4)]
        [InlineData("{\"Id\":\"seven\"}", 13)]
        [InlineData("[1]", 0)]
        [InlineData("", 0)]
        public void MalformedTextThrowsWithItsPosition(string json, int position)
        {
            var ex = Assert.Throws<FormatException>(() => JsonUtil.JsonToObject<Order>(json));
            Assert.Contains("position " + position + ":", ex.Message);
        }

        [DataContract]
        public class Point
        {
            [DataMember(Name = "x")]
            public int X { get; set; }
        }

        [Fact]
        public void OtherJsonTexts()
        {
            // SerializationObject follows DataContract names, writing X as "x".
            Assert.Equal("{\"x\":3}", JsonUtil.SerializationObject(new Point {X = 3}));

            var table = new DataTable();
            table.Columns.Add("ID");
            table.Columns.Add("Name");
            table.Rows.Add("1", "a");
            // Column names are lower-cased and separated by ", ", and the extra text follows after
            // one comma whether or not it already starts with one.
            Assert.Equal("{\"id\":\"1\", \"name\":\"a\",\"b\":\"2\"}", JsonUtil.DataRowToJson(table.Rows[0], "\"b\":\"2\""));
            Assert.Equal("{\"id\":\"1\", \"name\":\"a\",\"b\":\"2\"}", JsonUtil.DataRowToJson(table.Rows[0], ",\"b\":\"2\""));
            table.Rows.Add("2", "say \"hi\"\n");
            // Null extra text adds nothing, and quotes and newlines in values are escaped.
            Assert.Equal("{\"id\":\"2\", \"name\":\"say \\\"hi\\\"\\n\"}", JsonUtil.DataRowToJson(table.Rows[1], null));
        }
    }
}
