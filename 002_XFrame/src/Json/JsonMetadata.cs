/*
 * Reflection data shared by JsonReader and JsonWriter through JsonUtil: ObjectMetadata lists a
 * type's JSON members keyed by name, ArrayMetadata classifies collection types, and
 * PropertyMetadata describes one member.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace XFrame.Json
{
    /// <summary>
    /// 对象 (类或字典) 的 Json 成员信息
    /// </summary>
    internal class ObjectMetadata
    {
        /// <summary>
        /// When true, JsonReader fills the instance through IDictionary and does not consult
        /// Properties.
        /// </summary>
        public bool IsDictionary { get; set; }
        public IDictionary<string, PropertyMetadata> Properties { get; set; }
        public Type ElementType { get; set; }
    }

    /// <summary>
    /// 数组及列表的元素信息
    /// </summary>
    internal class ArrayMetadata
    {
        public bool IsArray { get; set; }
        public bool IsList { get; set; }
        public bool IsObject { get; set; }
        public Type ElementType { get; set; }
    }

    /// <summary>
    /// 属性或字段
    /// </summary>
    internal class PropertyMetadata
    {
        public MemberInfo Info { get; set; }
        public bool IsField { get; set; }
        public Type Type { get; set; }
        /// <summary>
        /// When set, JsonWriter invokes this method on the owning object with the member's value
        /// and writes its return value instead.
        /// </summary>
        public MethodInfo Convert { get; set; }
    }
}
