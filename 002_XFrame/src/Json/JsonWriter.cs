/*
 * Serializes an object graph into one StringBuilder held by the instance: Reset empties it and
 * writes a value, and ToString returns the text, which lasts until the next Reset. WriteValue
 * picks a form by runtime type and recurses through collections, DataRows and objects, whose
 * members come from JsonUtil metadata.
 */
using System;
using System.Collections;
using System.Data;
using System.Globalization;
using System.Reflection;
using System.Text;

namespace XFrame.Json
{
    /// <summary>
    /// 将对象写为Json文本
    /// </summary>
    public class JsonWriter
    {
        private static readonly JsonWriter _instance = new JsonWriter();

        /// <summary>
        /// 共用的写入对象 (使用时加锁)
        /// </summary>
        public static JsonWriter Instance
        {
            get { return _instance; }
        }

        private readonly StringBuilder _builder = new StringBuilder();

        /// <summary>
        /// 重新写入数据
        /// </summary>
        /// <param name="data"></param>
        public void Reset(object data)
        {
            _builder.Length = 0;
            WriteValue(data);
        }

        public override string ToString()
        {
            return _builder.ToString();
        }

        private void WriteValue(object data)
        {
            // DBNull from data rows is written as null, like a null reference.
            if (data == null || data is DBNull)
            {
                _builder.Append("null");
            }
            else if (data is string || data is char || data is Guid || data is TimeSpan)
            {
                // These are checked before IEnumerable, so a string becomes one JSON string rather
                // than an array of characters; Guid and TimeSpan use their default ToString.
                WriteString(data.ToString());
            }
            else if (data is bool)
            {
                _builder.Append((bool)data ? "true" : "false");
            }
            else if (data is Enum)
            {
                // Enums are written as their underlying number, e.g. a member with value 2 writes
                // 2, not its name.
                WriteNumber(Convert.ChangeType(data, Enum.GetUnderlyingType(data.GetType())));
            }
            else if (data is DateTime)
            {
                // Dates become text in the fixed pattern yyyy-MM-dd HH:mm:ss, dropping fractions
                // of a second and any time zone.
                WriteString(((DateTime)data).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
            }
            else if (data.GetType().IsPrimitive || data is decimal)
            {
                // Remaining primitives and decimal go out as numbers; char and bool never reach
                // here because they were matched above.
                WriteNumber(data);
            }
            else if (data is DataTable)
            {
                // A table becomes an array of row objects through its Rows collection.
                WriteValue(((DataTable)data).Rows);
            }
            else if (data is DataRow)
            {
                var row = (DataRow)data;
                _builder.Append('{');
                for (var i = 0; i < row.Table.Columns.Count; i++)
                {
                    // Column names become member names in column order, and DBNull cells write
                    // null.
                    WriteMember(i, row.Table.Columns[i].ColumnName, row[i]);
                }
                _builder.Append('}');
            }
            else if (data is IDictionary)
            {
                // Dictionaries are tested before IEnumerable so they become objects; keys are
                // stringified with the invariant culture, e.g. key 1 becomes "1".
                _builder.Append('{');
                var i = 0;
                foreach (DictionaryEntry entry in (IDictionary)data)
                {
                    WriteMember(i++, Convert.ToString(entry.Key, CultureInfo.InvariantCulture), entry.Value);
                }
                _builder.Append('}');
            }
            else if (data is IEnumerable)
            {
                _builder.Append('[');
                var i = 0;
                foreach (var item in (IEnumerable)data)
                {
                    if (i++ > 0) _builder.Append(',');
                    WriteValue(item);
                }
                _builder.Append(']');
            }
            else
            {
                // Anything not matched above is written member by member from its metadata.
                WriteObject(data);
            }
        }

        private void WriteObject(object data)
        {
            var type = data.GetType();
            JsonUtil.SetObjectMetadata(type);
            _builder.Append('{');
            var i = 0;
            foreach (var property in JsonUtil.Metadata[type].Properties)
            {
                var metadata = property.Value;
                // Write-only properties are skipped, and i only counts written members, so the
                // comma logic stays right.
                if (!metadata.IsField && !((PropertyInfo)metadata.Info).CanRead) continue;
                var value = metadata.IsField
                                ? ((FieldInfo)metadata.Info).GetValue(data)
                                : ((PropertyInfo)metadata.Info).GetValue(data, null);
                if (metadata.Convert != null)
                {
                    // The converter is called as an instance method of the object being written,
                    // with the raw member value as its one argument.
                    value = metadata.Convert.Invoke(data, new[] {value});
                }
                WriteMember(i++, property.Key, value);
            }
            _builder.Append('}');
        }

        private void WriteMember(int index, string name, object value)
        {
            // A comma goes before every member but the first.
            if (index > 0) _builder.Append(',');
            WriteString(name);
            _builder.Append(':');
            WriteValue(value);
        }

        private void WriteNumber(object number)
        {
            // double and float use the round-trip "R" format so reading back gives the same value;
            // other numbers use default invariant formatting, e.g. 1.5m writes 1.5.
            var format = number is double || number is float ? "R" : null;
            _builder.Append(((IFormattable)number).ToString(format, CultureInfo.InvariantCulture));
        }

        private void WriteString(string text)
        {
            _builder.Append('"');
            foreach (var c in text)
            {
                switch (c)
                {
                    case '"': _builder.Append("\\\""); break;
                    case '\\': _builder.Append("\\\\"); break;
                    case '\b': _builder.Append("\\b"); break;
                    case '\f': _builder.Append("\\f"); break;
                    case '\n': _builder.Append("\\n"); break;
                    case '\r': _builder.Append("\\r"); break;
                    case '\t': _builder.Append("\\t"); break;
                    default:
                        if (c < ' ')
                        {
                            _builder.AppendFormat("\\u{0:x4}", (int)c);
                        }
                        else
                        {
                            _builder.Append(c);
                        }
                        break;
                }
            }
            _builder.Append('"');
        }
    }
}
