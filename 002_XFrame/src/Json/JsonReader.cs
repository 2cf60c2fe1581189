/*
 * Recursive-descent JSON parser that walks one string with a single cursor, _index, turning each
 * value into the requested CLR type. Read looks at the next character and hands off to ReadObject,
 * ReadArray, ReadString, ReadNumber or the null/true/false literals; objects and arrays call Read
 * again for each member, taking member and element types from JsonUtil metadata. Failures are
 * FormatExceptions carrying the cursor position, and since the cursor is never rewound an instance
 * serves one ReadValue call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;

namespace XFrame.Json
{
    /// <summary>
    /// 将Json文本读为指定类型的对象
    /// </summary>
    public class JsonReader
    {
        private readonly string _json;
        /// <summary>
        /// Index of the next unread character; every helper advances it and Error reports it as the
        /// failure position.
        /// </summary>
        private int _index;

        public JsonReader(string json)
        {
            _json = json;
        }

        /// <summary>
        /// 读取整个文本为指定类型
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public object ReadValue(Type type)
        {
            // After the value only whitespace may remain, e.g. "1 2" reads 1, stops at position 2
            // and throws "end of text expected".
            var value = Read(type);
            SkipWhiteSpace();
            if (_index < _json.Length)
            {
                throw Error("end of text expected");
            }
            return value;
        }

        private object Read(Type type)
        {
            SkipWhiteSpace();
            if (_index >= _json.Length)
            {
                throw Error("value expected");
            }
            var c = _json[_index];
            if (c == '{')
            {
                return ReadObject(type);
            }
            if (c == '[')
            {
                return ReadArray(type);
            }
            if (c == '"')
            {
                return ToType(ReadString(), type);
            }
            // Literals are tried before numbers; null is returned whatever the target type, and a
            // partial word such as "nul" falls through to the unexpected-character error.
            if (ReadWord("null"))
            {
                return null;
            }
            if (ReadWord("true"))
            {
                return ToType(true, type);
            }
            if (ReadWord("false"))
            {
                return ToType(false, type);
            }
            // A number must start with '-' or a digit, so "+1" or ".5" is rejected here.
            if (c == '-' || char.IsDigit(c))
            {
                return ReadNumber(type);
            }
            throw Error("unexpected character '" + c + "'");
        }

        private object ReadObject(Type type)
        {
            // A Nullable struct target is built as its underlying struct.
            type = Nullable.GetUnderlyingType(type) ?? type;
            // For an untyped target the concrete type to build is the ElementType that JsonUtil's
            // array metadata records for object.
            if (type == typeof(object))
            {
                JsonUtil.SetArrayMetadata(type);
                type = JsonUtil.ArrayMetadata[type].ElementType;
            }
            JsonUtil.SetObjectMetadata(type);
            var metadata = JsonUtil.Metadata[type];
            object instance;
            try
            {
                // CreateInstance needs a public parameterless constructor; its failure is rethrown
                // as a FormatException at the '{' position.
                instance = Activator.CreateInstance(type);
            }
            catch (Exception ex)
            {
                throw Error("cannot create " + type.FullName + ": " + ex.Message);
            }

            // ReadStart consumes '{'; for "{}" the fresh instance is returned with no members set.
            if (!ReadStart('}'))
            {
                return instance;
            }
            do
            {
                SkipWhiteSpace();
                if (Peek() != '"')
                {
                    throw Error("member name expected");
                }
                var name = ReadString();
                SkipWhiteSpace();
                if (Peek() != ':')
                {
                    throw Error("':' expected");
                }
                _index++;

                // Dictionary targets store every member under its name with the element type, or
                // object if none; a repeated name overwrites the earlier value.
                if (metadata.IsDictionary)
                {
                    ((IDictionary)instance)[name] = Read(metadata.ElementType ?? typeof(object));
                }
                else if (metadata.Properties.ContainsKey(name))
                {
                    var property = metadata.Properties[name];
                    var value = Read(property.Type);
                    // The value is read before checking writability so the cursor always passes
                    // it; a read-only property's value is dropped.
                    if (property.IsField)
                    {
                        ((FieldInfo)property.Info).SetValue(instance, value);
                    }
                    else if (((PropertyInfo)property.Info).CanWrite)
                    {
                        ((PropertyInfo)property.Info).SetValue(instance, value, null);
                    }
                }
                else
                {
                    // Unknown members are parsed as untyped values and discarded, only to move the
                    // cursor on to the next ',' or '}'.
                    Read(typeof(object));
                }
            } while (ReadNext('}'));
            return instance;
        }

        private object ReadArray(Type type)
        {
            JsonUtil.SetArrayMetadata(type);
            var metadata = JsonUtil.ArrayMetadata[type];
            if (!metadata.IsArray && !metadata.IsList && !metadata.IsObject)
            {
                throw Error("cannot read an array into " + type.FullName);
            }
            // Element type: the array's own element type, object for untyped targets, otherwise
            // the list's ElementType or object.
            var elementType = metadata.IsArray ? type.GetElementType() : metadata.IsObject ? typeof(object) : metadata.ElementType ?? typeof(object);

            // Elements are gathered first because an array's length is only known at the closing
            // ']'.
            var items = new List<object>();
            if (ReadStart(']'))
            {
                do
                {
                    items.Add(Read(elementType));
                } while (ReadNext(']'));
            }

            if (metadata.IsArray)
            {
                var array = Array.CreateInstance(elementType, items.Count);
                for (var i = 0; i < items.Count; i++)
                {
                    array.SetValue(items[i], i);
                }
                return array;
            }
            // An untyped target gets the List<object> itself.
            if (metadata.IsObject)
            {
                return items;
            }
            // List types are created with their parameterless constructor and filled through the
            // non-generic IList.Add.
            var list = (IList)Activator.CreateInstance(type);
            items.ForEach(item => list.Add(item));
            return list;
        }

        private object ReadNumber(Type type)
        {
            var start = _index;
            // The scan only collects number-like characters, so "1-2" is taken whole and left for
            // the parse below to reject.
            while (_index < _json.Length && "+-0123456789.eE".IndexOf(_json[_index]) >= 0)
            {
                _index++;
            }
            var text = _json.Substring(start, _index - start);
            type = Nullable.GetUnderlyingType(type) ?? type;
            try
            {
                if (type.IsEnum)
                {
                    // Enums are read as a long and mapped with Enum.ToObject, so 2 gives the
                    // member whose value is 2, while "1.5" fails long.Parse.
                    return Enum.ToObject(type, long.Parse(text, CultureInfo.InvariantCulture));
                }
                if (type == typeof(object))
                {
                    int intValue;
                    long longValue;
                    // Untyped numbers take the narrowest fit: "42" gives int, "3000000000" exceeds
                    // int and gives long, "1.5" gives double.
                    if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out intValue)) return intValue;
                    if (long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out longValue)) return longValue;
                    return double.Parse(text, CultureInfo.InvariantCulture);
                }
                // Other types parse the text with the invariant culture, e.g. "1.5" becomes 1.5m
                // for decimal, while "1.5" for int throws.
                return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
            }
            catch (Exception ex)
            {
                // Rewinding to the number's start makes the reported position point at its first
                // character.
                _index = start;
                throw Error("cannot read number " + text + " as " + type.FullName + ": " + ex.Message);
            }
        }

        private object ToType(object value, Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            // Values already of the target type, or any value for an object target, pass through
            // unchanged.
            if (type == typeof(object) || type.IsInstanceOfType(value))
            {
                return value;
            }
            try
            {
                var text = value as string;
                // text is null for true or false, so the string-based branches below then fail and
                // are wrapped like any other conversion error.
                if (type == typeof(char) && text != null && text.Length == 1)
                {
                    return text[0];
                }
                if (type == typeof(Guid))
                {
                    return new Guid(text);
                }
                if (type == typeof(TimeSpan))
                {
                    return TimeSpan.Parse(text, CultureInfo.InvariantCulture);
                }
                // Enums from strings go through Enum.Parse, e.g. "Red" for a member named Red.
                if (type.IsEnum)
                {
                    return Enum.Parse(type, text);
                }
                // Everything else uses Convert.ChangeType, e.g. the string "42" for an int target
                // gives 42 and true for a string target gives "True".
                return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
            }
            catch (Exception ex)
            {
                throw Error("cannot read " + value + " as " + type.FullName + ": " + ex.Message);
            }
        }

        private string ReadString()
        {
            var sb = new StringBuilder();
            _index++;
            while (true)
            {
                if (_index >= _json.Length)
                {
                    throw Error("unterminated string");
                }
                var c = _json[_index++];
                if (c == '"')
                {
                    return sb.ToString();
                }
                if (c != '\\')
                {
                    sb.Append(c);
                    continue;
                }
                if (_index >= _json.Length)
                {
                    throw Error("unterminated string");
                }
                c = _json[_index++];
                switch (c)
                {
                    case '"':
                    case '\\':
                    case '/': sb.Append(c); break;
                    case 'b': sb.Append('\b'); break;
                    case 'f': sb.Append('\f'); break;
                    case 'n': sb.Append('\n'); break;
                    case 'r': sb.Append('\r'); break;
                    case 't': sb.Append('\t'); break;
                    case 'u':
                        int code;
                        if (_index + 4 > _json.Length ||
                            !int.TryParse(_json.Substring(_index, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out code))
                        {
                            throw Error("bad \\u escape");
                        }
                        sb.Append((char)code);
                        _index += 4;
                        break;
                    default:
                        // Steps back so the error position points at the bad escape character.
                        _index--;
                        throw Error("bad escape '\\" + c + "'");
                }
            }
        }

        /// <summary>
        /// 跳过 '{' 或 '['; 随即结束 (空对象或空数组) 时返回 false
        /// </summary>
        private bool ReadStart(char close)
        {
            _index++;
            SkipWhiteSpace();
            if (Peek() != close)
            {
                return true;
            }
            _index++;
            return false;
        }

        /// <summary>
        /// 读取成员之间的 ',' (返回 true) 或结束符 (返回 false)
        /// </summary>
        private bool ReadNext(char close)
        {
            SkipWhiteSpace();
            var c = Peek();
            if (c != ',' && c != close)
            {
                throw Error("',' or '" + close + "' expected");
            }
            // After ',' the caller reads another element, so "[1,]" fails in Read with unexpected
            // character ']'.
            _index++;
            return c == ',';
        }

        private bool ReadWord(string word)
        {
            // CompareOrdinal checks the word at the cursor and a shorter remainder never matches;
            // no word boundary is checked, so "nullx" reads null and fails later at 'x'.
            if (string.CompareOrdinal(_json, _index, word, 0, word.Length) != 0)
            {
                return false;
            }
            _index += word.Length;
            return true;
        }

        private char Peek()
        {
            // Returns '\0' past the end so callers hit their own "expected" errors instead of an
            // index exception.
            return _index < _json.Length ? _json[_index] : '\0';
        }

        private void SkipWhiteSpace()
        {
            while (_index < _json.Length && char.IsWhiteSpace(_json[_index]))
            {
                _index++;
            }
        }

        /// <summary>
        /// Only builds the exception; callers throw it, and the message carries the current _index.
        /// </summary>
        private FormatException Error(string message)
        {
            return new FormatException(string.Format("Invalid JSON at position {0}: {1}", _index, message));
        }
    }
}
