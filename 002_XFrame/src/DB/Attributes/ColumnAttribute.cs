/*
 * Attribute for entity properties giving the mapped column name, flags for mapping, insert and
 * update, an UpdateLimit flag and an untyped DbType value.
 */
using System;

namespace XFrame.DB.Attributes
{
    /// <summary>
    /// 属性对应的列
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ColumnAttribute : Attribute
    {
        /// <summary>
        /// These three backing fields start as true, so a bare [Column] is mapped, inserted and
        /// updated; UpdateLimit defaults to false.
        /// </summary>
        private bool _isColumn = true;
        private bool _insert = true;
        private bool _update = true;

        public string ColumnName { get; set; }

        public bool IsColumn
        {
            get { return _isColumn; }
            set { _isColumn = value; }
        }

        public bool Insert
        {
            get { return _insert; }
            set { _insert = value; }
        }

        public bool Update
        {
            get { return _update; }
            set { _update = value; }
        }

        public bool UpdateLimit { get; set; }

        public object DbType { get; set; }
    }
}
