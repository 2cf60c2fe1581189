/*
 * Plain holder pairing one entity property with its column settings; the flags and DbType carry
 * the same names as ColumnAttribute's, and Property keeps the reflected PropertyInfo beside the
 * names.
 */
using System.Reflection;

namespace XFrame.DB.Extend
{
    /// <summary>
    /// 实体属性与数据列的对应
    /// </summary>
    public class PropertyColumn
    {
        public string PropertyName { get; set; }
        public string ColumnName { get; set; }
        public bool IsColumn { get; set; }
        public bool Insert { get; set; }
        public bool Update { get; set; }
        public bool UpdateLimit { get; set; }
        public object DbType { get; set; }
        public PropertyInfo Property { get; set; }
    }
}
