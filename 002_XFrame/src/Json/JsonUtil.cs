/*
 * Converts objects and DataTable data to JSON text and JSON text back to objects, and keeps
 * per-type reflection caches. ObjectToJson hands data to the shared JsonWriter, and JsonToObject
 * hands text to a new JsonReader. The DataTable and DataRow helpers build the outer braces and
 * keys by hand and send each cell's string form through ObjectToJson. SetObjectMetadata and
 * SetArrayMetadata fill the type caches once per type, and the internal Metadata and ArrayMetadata
 * properties expose them. SerializationObject takes a separate path through
 * DataContractJsonSerializer.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Json;
using System.Text;

namespace XFrame.Json
{
    /// <summary>
    /// Object转换为Json
    /// </summary>
    public static class JsonUtil
    {
        #region Internal

        /// <summary>
        /// Expose the static caches filled by SetObjectMetadata and SetArrayMetadata, keyed by CLR
        /// type.
        /// </summary>
        internal static IDictionary<Type, ObjectMetadata> Metadata { get { return _objectMetadata; } }
        internal static IDictionary<Type, ArrayMetadata> ArrayMetadata { get { return _arrayMetadata; } }

        #endregion

        #region DataTable Row to Json

        /// <summary>
        /// 转换DataTable为Json数据格式
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        [Obsolete("此方法已过时，请使用Object2Json", true)]
        public static string DataTable2JSon(DataTable dt)
        {
            // A null table becomes the JSON literal null, not an empty array.
            if (dt == null)
            {
                return "null";
            }
            var sb = new StringBuilder();
            sb.Append("[");
            // Rows become objects separated by ", " and keys are lower-cased column names, so
            // columns Id and Name give [{"id":…, "name":…}, {…}].
            for (var i = 0; i < dt.Rows.Count; i++)
            {
                if (i != 0)
                {
                    sb.Append(", {");
                }
                else
                {
                    sb.Append("{");
                }
                for (var j = 0; j < dt.Columns.Count; j++)
                {
                    if (j != 0)
                    {
                        // Convert.ToString runs first, so ObjectToJson receives the cell's string
                        // form, and a DBNull cell becomes an empty string.
                        sb.AppendFormat(", \"{0}\":{1}", dt.Columns[j].ColumnName.ToLower(), ObjectToJson(Convert.ToString(dt.Rows[i][j])));
                    }
                    else
                    {
                        sb.AppendFormat("\"{0}\":{1}", dt.Columns[j].ColumnName.ToLower(), ObjectToJson(Convert.ToString(dt.Rows[i][j])));
                    }
                }
                sb.Append("}");
            }
            sb.Append("]");
            return sb.ToString();
        }
        /// <summary>
        /// 转换DataRow为Json数据格式
        /// </summary>
        /// <param name="dr"></param>
        /// <returns></returns>
        [Obsolete("此方法已过时，请使用Object2Json", true)]
        public static string DataRow2JSon(DataRow dr)
        {
            // Uses the same layout as one element of DataTable2JSon: a single object with
            // lower-cased column keys, or null for a null row.
            if (dr == null)
            {
                return "null";
            }
            var sb = new StringBuilder();
            sb.Append("{");
            for (var i = 0; i < dr.Table.Columns.Count; i++)
            {
                if (i != 0)
                {
                    sb.AppendFormat(", \"{0}\":{1}", dr.Table.Columns[i].ColumnName.ToLower(), ObjectToJson(Convert.ToString(dr[i])));
                }
                else
                {
                    sb.AppendFormat("\"{0}\":{1}", dr.Table.Columns[i].ColumnName.ToLower(), ObjectToJson(Convert.ToString(dr[i])));
                }
            }
            sb.Append("}");
            return sb.ToString();
        }

        /// <summary>
        /// 将Object转换为Json数据格式
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static string ObjectToJson(object data)
        {
            // The writer is one shared instance, so Reset and ToString run under a single lock.
            // Without it, another thread's Reset could land between them and this call would
            // return that thread's JSON.
            lock (JsonWriter.Instance)
            {
                JsonWriter.Instance.Reset(data);

                return JsonWriter.Instance.ToString();
            }
        }


        /// <summary>
        /// 将DataRow转换为Json数据格式
        /// </summary>
        /// <param name="dr"></param>
        /// <returns></returns>
        [Obsolete("此方法已过时，请使用Object2Json", true)]
        public static string DataRowToJson(DataRow dr)
        {
            // Delegates with no extra fields, so the output holds only the row's columns.
            return DataRowToJson(dr, string.Empty);
        }

        /// <summary>
        /// 将DataRow转换为Json数据格式，并追加其它字段
        /// </summary>
        /// <param name="dr"></param>
        /// <param name="joinOtherFields">b:"2"</param>
        /// <returns></returns>
        [Obsolete("此方法已过时，请使用Object2Json", false)]
        public static string DataRowToJson(DataRow dr, string joinOtherFields)
        {
            // dr must be non-null, since its Table is read at once; this overload is obsolete only
            // as a warning, unlike the others, which fail compilation.
            var dt = dr.Table;
            var sb = new StringBuilder();
            sb.Append("{");
            for (var i = 0; i < dt.Columns.Count; i++)
            {
                if (i == 0)
                {
                    sb.AppendFormat("\"{0}\":{1}", dt.Columns[i].ColumnName.ToLower(), ObjectToJson(Convert.ToString(dr[i])));
                }
                else
                    sb.AppendFormat(", \"{0}\":{1}", dt.Columns[i].ColumnName.ToLower(), ObjectToJson(Convert.ToString(dr[i])));
            }
            // joinOtherFields is raw text appended inside the braces. A comma is added unless its
            // trimmed form already starts with one, so b:"2" after column a gives {"a":…,b:"2"},
            // while ",b:1" is appended as it is.
            if (!string.IsNullOrEmpty(joinOtherFields)) sb.AppendFormat("{0}{1}", joinOtherFields.Trim().Substring(0, 1) == "," ? "" : ",", joinOtherFields);
            sb.Append("}");
            return sb.ToString();
        }
        #endregion

        /// <summary>
        /// Json字符串转换为对象
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="json"></param>
        /// <returns></returns>
        public static T JsonToObject<T>(string json)
        {
            // Parsing is left to JsonReader. The cast then turns its result into T and throws when
            // the returned object cannot be cast to T.
            var jsonReader = new JsonReader(json);

            return (T)jsonReader.ReadValue(typeof(T));
        }

        #region Private

        /// <summary>
        /// Entries are added under a lock on each dictionary, but the ContainsKey checks in the Set
        /// methods are made without one.
        /// </summary>
        private static IDictionary<Type, ObjectMetadata> _objectMetadata = new Dictionary<Type, ObjectMetadata>();
        private static IDictionary<Type, ArrayMetadata> _arrayMetadata = new Dictionary<Type, ArrayMetadata>();

        /// <summary>
        /// Builds the member map for a type once: its public instance properties and fields, minus
        /// delegate-typed ones, each keyed by its JSON name.
        /// </summary>
        internal static void SetObjectMetadata(Type type)
        {
            // Two threads can both pass this check and build the same metadata; the guarded Add at
            // the end settles which entry is kept.
            if (_objectMetadata.ContainsKey(type))
            {
                return;
            }

            var objectMetadata = new ObjectMetadata();

            // Types implementing the non-generic IDictionary are flagged so that their string
            // indexer can supply the value type.
            if (type.GetInterface("System.Collections.IDictionary") != null)
            {
                objectMetadata.IsDictionary = true;
            }

            objectMetadata.Properties = new Dictionary<string, PropertyMetadata>();

            foreach (var info in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (typeof(Delegate).IsAssignableFrom(info.PropertyType))
                {
                    continue;
                }

                // indexer[]
                else if (objectMetadata.IsDictionary && info.Name == "Item")
                {
                    // Only a one-parameter indexer counts. For Dictionary<string,int> the
                    // Item[string] indexer sets ElementType to int, while indexers keyed by other
                    // types are skipped.
                    var parameters = info.GetIndexParameters();

                    if (parameters.Length != 1)
                    {
                        continue;
                    }

                    if (parameters[0].ParameterType == typeof(string))
                    {
                        objectMetadata.ElementType = info.PropertyType;
                    }
                }

                // property
                else if (info.GetIndexParameters().Length == 0)
                {
                    // Only parameterless properties are registered here, so indexers on
                    // non-dictionary types are ignored.
                    var propertyName = info.Name;
                    MethodInfo convertMethod = null;

                    // Any reflection failure inside is swallowed, leaving the member's own name
                    // and no converter.
                    try
                    {
                        // The first JsonAttribute found, inherited ones included, may rename the
                        // member and name a converter. For properties, the converter is looked up
                        // case-insensitively among non-public instance methods declared on the
                        // type itself.
                        var attributes = info.GetCustomAttributes(typeof(JsonAttribute), true);
                        if (attributes.Length > 0)
                        {
                            var attribute = (JsonAttribute)attributes[0];
                            propertyName = attribute.PropertyName ?? propertyName;
                            if (!string.IsNullOrEmpty(attribute.ConvertHandler))
                            {
                                convertMethod = type.GetMethod(attribute.ConvertHandler, BindingFlags.IgnoreCase | BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.NonPublic);
                            }
                        }
                    }
                    catch { }

                    var propertyMetadata = new PropertyMetadata
                                               {
                                                   Info = info,
                                                   IsField = false,
                                                   Type = info.PropertyType,
                                                   Convert = convertMethod
                                               };
                    // If two members map to the same JSON name, Add throws ArgumentException, and
                    // this method does not catch it.
                    objectMetadata.Properties.Add(propertyName, propertyMetadata);
                }
            }

            // Fields follow the same naming and converter rules as properties, except that they
            // have no indexer case.
            foreach (var info in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                if (typeof(Delegate).IsAssignableFrom(info.FieldType))
                {
                    continue;
                }

                var propertyName = info.Name;
                MethodInfo convertMethod = null;

                try
                {
                    var attributes = info.GetCustomAttributes(typeof(JsonAttribute), true);
                    if (attributes.Length > 0)
                    {
                        var attribute = (JsonAttribute)attributes[0];
                        propertyName = attribute.PropertyName ?? propertyName;
                        if (!string.IsNullOrEmpty(attribute.ConvertHandler))
                        {
                            // Field converters use GetMethod with its default binding, which finds
                            // public methods only, unlike the property lookup above.
                            convertMethod = type.GetMethod(attribute.ConvertHandler);
                        }
                    }
                }
                catch { }

                var propertyMetadata = new PropertyMetadata
                                           {
                                               Info = info,
                                               IsField = true,
                                               Type = info.FieldType,
                                               Convert = convertMethod
                                           };
                objectMetadata.Properties.Add(propertyName, propertyMetadata);
            }

            // The entry is published under the lock. If another thread added the type first, the
            // duplicate ArgumentException is swallowed and the earlier entry is kept.
            lock (_objectMetadata)
            {
                try
                {
                    _objectMetadata.Add(type, objectMetadata);
                }
                catch (ArgumentException)
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Records once per type whether it is an array, implements the non-generic IList, or is
        /// exactly System.Object, plus an element type taken from a one-parameter int indexer.
        /// </summary>
        internal static void SetArrayMetadata(Type type)
        {
            if (_arrayMetadata.ContainsKey(type))
            {
                return;
            }

            var objectMetadata = new ArrayMetadata { IsArray = type.IsArray };

            if (type.GetInterface("System.Collections.IList") != null)
                objectMetadata.IsList = true;

            if ("System.Object".Equals(type.FullName, StringComparison.OrdinalIgnoreCase))
            {
                objectMetadata.IsObject = true;
            }

            // All public properties are scanned: List<string> yields ElementType string from
            // Item[int], while a Dictionary's Item[string] is skipped.
            foreach (var info in type.GetProperties())
            {
                // indexer[]
                if (!"Item".Equals(info.Name, StringComparison.OrdinalIgnoreCase)) continue;

                var parameters = info.GetIndexParameters();
                if (parameters.Length != 1) continue;

                if (parameters[0].ParameterType == typeof(int))
                    objectMetadata.ElementType = info.PropertyType;
            }

            // System.Object has no indexer, so it falls back to Dictionary<string, object> as its
            // element type.
            if (objectMetadata.IsObject && objectMetadata.ElementType == null)
            {
                objectMetadata.ElementType = typeof(Dictionary<string, object>);
            }

            // This uses the same publish rule as SetObjectMetadata: the first thread to add wins
            // and later duplicates are dropped.
            lock (_arrayMetadata)
            {
                try
                {
                    _arrayMetadata.Add(type, objectMetadata);
                }
                catch (ArgumentException)
                {
                    return;
                }
            }
        }

        #endregion

        /// <summary>
        /// 将一个对象转换为Json字符串
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="obj"></param>
        public static string SerializationObject<T>(T obj)
        {
            // The serializer is built for the runtime type of obj rather than T, so members of a
            // derived type are written; obj must not be null.
            var serializer = new DataContractJsonSerializer(obj.GetType());
            var ms = new MemoryStream();
            serializer.WriteObject(ms, obj);
            var json = new byte[ms.Length];
            // The stream is rewound and read back whole, then decoded as UTF-8, which is the
            // encoding this serializer writes by default.
            ms.Position = 0;
            ms.Read(json, 0, (int)ms.Length);
            return Encoding.UTF8.GetString(json);
        }
    }
}
