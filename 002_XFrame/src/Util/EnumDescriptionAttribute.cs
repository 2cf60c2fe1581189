/*
 * Attribute for enum fields that pairs each item with a text value and a description; the value
 * can be reassigned after construction, the description cannot.
 */
using System;

namespace XFrame.Util
{
    /// <summary>
    /// 枚举项的值及描述
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class EnumDescriptionAttribute : Attribute
    {
        private readonly string _description;

        public EnumDescriptionAttribute(string value, string description)
        {
            Value = value;
            _description = description;
        }

        public string Value { get; set; }

        public string Description
        {
            get { return _description; }
        }
    }
}
