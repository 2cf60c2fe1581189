/*
 * Reads enum metadata by reflection and converts between enum values and strings. GetDescription
 * and GetNameVlaueCollection both use the field's DescriptionAttribute when it has one and the
 * field name otherwise. The StringToEnum overloads rely on Enum.Parse, so they take either a
 * constant name or a numeric string.
 */
#region
using System;
using System.Collections.Specialized;
using System.ComponentModel;
#endregion

namespace XFrame.Util
{
    /// <summary>
    /// 枚举帮助类
    /// </summary>
    public class EnumHelper
    {
        /// <summary>
        /// 获取枚举OR属性的描述
        /// </summary>
        /// <param name="value">枚举值</param>
        /// <returns></returns>
        public static string GetDescription(Enum value)
        {
            // The enum value's name is used to look up the matching public static field. The first
            // DescriptionAttribute on that field is returned, or the plain name if there is none.
            // A combination of flags or a value without a named constant has no such field and
            // gives its ToString text.
            System.Reflection.FieldInfo field = value.GetType().GetField(value.ToString());
            if (field == null) return value.ToString();
            DescriptionAttribute[] attributes = (DescriptionAttribute[])field.GetCustomAttributes(typeof(DescriptionAttribute), false);
            return attributes.Length > 0 ? attributes[0].Description : value.ToString();
        }

        /// <summary>
        /// 获取枚举类型指定的键值对集合
        /// </summary>
        /// <param name="enumType">枚举类型</param>
        /// <returns></returns>
        public static NameValueCollection GetNameVlaueCollection(Type enumType)
        {
            // Each key is a description (or field name) and each value is the numeric value as a
            // string. Two constants with the same description share one key, and
            // NameValueCollection then joins their values with commas.
            var nameValueCollection = new NameValueCollection();
            Type typeDescription = typeof(DescriptionAttribute);
            //获取枚举类型包含的所有字段
            System.Reflection.FieldInfo[] fields = enumType.GetFields();
            foreach (System.Reflection.FieldInfo field in fields)
            {
                // GetFields also returns the enum's instance backing field, whose type is the
                // underlying integer type. Only fields typed as the enum itself are kept, so only
                // the declared constants are listed.
                if (field.FieldType.IsEnum)
                {
                    // The static field value is unboxed straight to int, so this only works for
                    // enums whose underlying type is int.
                    string value = ((int)enumType.InvokeMember(field.Name, System.Reflection.BindingFlags.GetField, null, null, null)).ToString();
                    object[] arr = field.GetCustomAttributes(typeDescription, true);

                    string name;
                    if (arr.Length > 0)
                    {
                        var attribute = (DescriptionAttribute)arr[0];
                        name = attribute.Description;
                    }
                    else
                    {
                        name = field.Name;
                    }
                    nameValueCollection.Add(name, value);
                }
            }
            return nameValueCollection;
        }

        #region 将枚举类型 转化为 string 类型
        /// <summary>
        /// 将枚举类型 转化为 string 类型
        /// </summary>
        /// <param name="enmu">枚举</param>
        /// <returns>string 类型，如果转换失败， 返回 null</returns>
        public static string EnumToString(Enum enmu)
        {
            // Enum.GetName returns null when no declared constant has this value, for example a
            // combination of flags.
            return Enum.GetName(enmu.GetType(), enmu);
        }
        #endregion


        #region 将 string 类型转换为 T 类型
        /// <summary>
        /// 将 string 类型转换为 T 类型
        /// </summary>
        /// <typeparam name="T">枚举类型</typeparam>
        /// <param name="enumValue">要转换的string 类型</param>
        /// <returns></returns>
        public static T StringToEnum<T>(string enumValue)
        {
            // Enum.Parse is case-sensitive here and throws for text that matches no constant name
            // or number.
            return (T)Enum.Parse(typeof(T), enumValue);
        }

        /// <summary>
        /// 将 string 类型转换为 T 类型
        /// </summary>
        /// <typeparam name="T">枚举类型</typeparam>
        /// <param name="enumValue">要转换的string 类型</param>
        /// <param name="defaultValue">转换失败时的默认值</param>
        /// <returns></returns>
        public static T StringToEnum<T>(string enumValue, T defaultValue)
        {
            // Only null or empty text returns defaultValue. Any other text that cannot be parsed
            // still reaches Enum.Parse and throws.
            if (string.IsNullOrEmpty(enumValue))
            {
                return defaultValue;
            }
            return (T)Enum.Parse(typeof(T), enumValue);
        }
        #endregion
    }
}
