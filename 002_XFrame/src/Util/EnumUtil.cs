/*
 * Resolves enum members from text and attaches a value and description to each member, using two
 * static caches that are filled lazily for each enum type on first use. Every public method first
 * calls GenerateCache for the type, then reads the caches. ToEnum looks members up by name or by
 * declared value. GetEnumDescription and its wrappers read the description cache, and GetOptions
 * wraps each member in an EnumItem.
 */
using System;
using System.ComponentModel;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using XFrame.Data;

namespace XFrame.Util
{
    /// <summary>
    /// 枚举辅助类
    /// </summary>
    public static class EnumUtil
    {

        #region 私有成员
        /// <summary>
        /// Per enum type, maps each member name, and each non-empty EnumDescriptionAttribute Value,
        /// to the boxed enum value. The inner dictionary is only added here after it has been fully
        /// built.
        /// </summary>
        private static ConcurrentDictionary<Type, Dictionary<string, Object>> _enumValues = new ConcurrentDictionary<Type, Dictionary<string, Object>>();
        /// <summary>
        /// Keyed by boxed enum value, so members sharing one underlying number compare equal and
        /// share a single entry; the first one scanned keeps it.
        /// </summary>
        private static ConcurrentDictionary<Enum, EnumDescriptionAttribute> _enumDescriptions = new ConcurrentDictionary<Enum, EnumDescriptionAttribute>();

        #endregion
        #region 私有方法
        private static void GenerateCache(Type type)
        {
            // The check and the final TryAdd are separate steps, so two threads may both build the
            // cache; TryAdd keeps whichever finishes first.
            if (!_enumValues.ContainsKey(type))
            {
                Dictionary<string, Object> values = new Dictionary<string, object>();
                string[] names = Enum.GetNames(type);
                foreach (string name in names)
                {
                    Object value = Enum.Parse(type, name);
                    Enum enumItem = (Enum)value;

                    // Names take precedence: if an earlier member's attribute Value equals this
                    // name, that alias is replaced by this member.
                    if (values.ContainsKey(name))
                    {
                        values.Remove(name);
                    }
                    values.Add(name, value);

                    FieldInfo fi = type.GetField(name);
                    List<EnumDescriptionAttribute> items = ClassUtil.FindAttributes<EnumDescriptionAttribute>(fi);
                    if (items.Count > 0)
                    {
                        EnumDescriptionAttribute edt = items[0];
                        // Adds the attribute Value as a second lookup key unless the key is
                        // already taken. For example, member Male with Value "M" lets ToEnum
                        // accept both "Male" and "M".
                        if (_v.IsNotEmpty(edt.Value))
                        {
                            //如果缓存没有该值，则添加到缓存中
                            if (!values.ContainsKey(edt.Value))
                                values.Add(edt.Value, value);
                        }
                        else
                        {
                            edt.Value = name;
                        }
                        //如果描述不为空
                        if (_v.IsNotEmpty(edt.Description)) {
                            if (!_enumDescriptions.ContainsKey(enumItem))
                                _enumDescriptions.TryAdd(enumItem, edt);
                        }
                    }
                    //如果说描述为空，则添加 Name 到 Description
                    if (!_enumDescriptions.ContainsKey(enumItem))
                    {
                        // Fallback record for members with no described EnumDescriptionAttribute.
                        // Its description comes from DescriptionAttribute if present, otherwise
                        // from the member name.
                        string enumValue = items.Count > 0 ? items[0].Value : name;
                        List<DescriptionAttribute> descs = ClassUtil.FindAttributes<DescriptionAttribute>(fi);
                        if (descs.Count > 0)
                        {
                            EnumDescriptionAttribute descEnumAttr = new EnumDescriptionAttribute(enumValue, descs[0].Description);
                            _enumDescriptions.TryAdd(enumItem, descEnumAttr);
                        }
                        else
                        {
                            EnumDescriptionAttribute descEnumAttr = new EnumDescriptionAttribute(enumValue, name);
                            _enumDescriptions.TryAdd(enumItem, descEnumAttr);
                        }
                    }
                }
                //填满后才放入缓存，其它线程不会读到一半的值
                _enumValues.TryAdd(type, values);
            }
        }
        private static void GenerateCache<T>()
        {
            Type type = typeof(T);
            GenerateCache(type);
        }
        #endregion
        #region 公开方法

        /// <summary>
        /// 转换值到枚举
        /// </summary>
        public static T ToEnum<T>(string value)
        {

            GenerateCache<T>();

            try
            {
                // A null value makes ContainsKey throw; the catch turns that into default(T).
                // Unknown text also yields default(T), which is the zero value even if no member
                // has it.
                Dictionary<string, object> values = _enumValues[typeof(T)];
                if (values.ContainsKey(value))
                {
                    return (T)values[value];
                }
            }
            catch { }
            return default(T);
        }
        /// <summary>
        /// 转换值到枚举
        /// </summary>
        /// <param name="type">枚举类型</param>
        /// <param name="value">枚举名称</param>
        /// <returns>枚举类型</returns>
        public static Enum ToEnum(Type type, string value)
        {
            // A non-enum type throws here, outside the try block.
            GenerateCache(type);
            try
            {
                Dictionary<string, object> values = _enumValues[type];
                if (values.ContainsKey(value))
                {
                    return (Enum)values[value];
                }
            }
            catch { }
            return null;
        }
        /// <summary>
        /// 获取枚举描述信息
        /// </summary>
        /// <param name="enumItem">枚举项</param>
        /// <returns>描述信息</returns>
        public static EnumDescriptionAttribute GetEnumDescription(Enum enumItem)
        {
            // Throws if enumItem is null.
            GenerateCache(enumItem.GetType());

            // A value that matches no member, such as (Gender)99, misses the cache and gets a
            // record whose value and description are both ToString(), here "99".
            if (_enumDescriptions.ContainsKey(enumItem))
                return _enumDescriptions[enumItem];
            else return new EnumDescriptionAttribute(enumItem.ToString(), enumItem.ToString());
        }
        /// <summary>
        /// 获取描述
        /// </summary>
        public static string GetDescription(Enum enumItem)
        {
            EnumDescriptionAttribute description = GetEnumDescription(enumItem);
            return description.Description;
        }
        /// <summary>
        /// 获取值
        /// </summary>
        public static string GetValue(Enum enumItem)
        {
            EnumDescriptionAttribute desc = GetEnumDescription(enumItem);
            return desc.Value;
        }
        /// <summary>
        /// 获取可供选择的选项
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static List<EnumItem> GetOptions(Type type)
        {

            List<EnumItem> list = new List<EnumItem>();
            //生成缓存
            GenerateCache(type);

            // Enum.GetValues returns one entry per member, so aliased members produce repeated
            // items that share one description.
            foreach (object item in Enum.GetValues(type))
            {
                Enum enumItem = (Enum)item;
                list.Add(new EnumItem(enumItem));
            }
            return list;
        }
        /// <summary>
        /// 获取可供选择的选项
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public static List<EnumItem> GetOptions<T>()
        {
            Type type = typeof(T);
            return GetOptions(type);
        }

        #endregion
    }
}
