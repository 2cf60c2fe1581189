/*
 * Attribute for entity classes giving a table name, a default order text and an IsTable flag that
 * the _isTable field makes true unless set false.
 */
using System;

namespace XFrame.DB.Attributes
{
    /// <summary>
    /// 实体对应的表
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class TableAttribute : Attribute
    {
        private bool _isTable = true;

        public string TableName { get; set; }
        public string DefaultOrder { get; set; }

        public bool IsTable
        {
            get { return _isTable; }
            set { _isTable = value; }
        }
    }
}
