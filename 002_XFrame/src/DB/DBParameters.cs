/*
 * Collects DbParameter objects whose names share one prefix, building each parameter from the Type
 * given at construction. The constructor is internal, and DBHelper.CreateParameters supplies the
 * factory's parameter type.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace XFrame.DB
{
    /// <summary>
    /// 参数集合
    /// </summary>
    public class DBParameters : List<DbParameter>
    {
        private readonly string _prefix;
        private readonly Type _type;

        /// <summary>
        /// 无法外部实例化
        /// </summary>
        /// <param name="prefix"></param>
        /// <param name="type"></param>
        internal DBParameters(string prefix, Type type) {
            _prefix = prefix;
            _type = type;
        }

        /// <summary>
        /// 压站数据，并返回集合对象
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        /// <param name="direction"></param>
        /// <returns></returns>
        public DBParameters Push(string name, object value, ParameterDirection direction = ParameterDirection.Input) {
            // Each call makes a new instance through the type's parameterless constructor. With
            // prefix '@', Push("id", 5) adds '@id' = 5 as an input parameter; returning this
            // allows chained calls.
            DbParameter p = Activator.CreateInstance(_type) as DbParameter;
            p.ParameterName = _prefix + name;
            p.Value = value;
            p.Direction = direction;
            Add(p);
            return this;
        }


        /// <summary>
        /// 获取指定参数的值
        /// </summary>
        /// <param name="name"> 参数名  可以'?'过滤 </param>
        /// <returns>参数的值</returns>
        public object GetValue(string name) {
            object value = null;
            this.ForEach(p => {
                             // Names are compared ignoring case, with the prefix added. The loop
                             // does not stop at a match, so with duplicate names the last value
                             // wins, and null comes back when nothing matches.
                             if (p.ParameterName.Equals(_prefix + name, StringComparison.OrdinalIgnoreCase)){
                                 value = p.Value;
                             }
                         });
            return value;
        }
    }
}
