/*
 * Maps one entity type to its database table: the table name, a default order, a table flag and a
 * set of PropertyColumn entries. Each entry is indexed twice. One index uses the property name
 * exactly as given, the other the column name in upper case, so column lookups ignore case while
 * property lookups do not. Add and Clear keep both indexes in step.
 */
using System;
using System.Collections.Generic;
using XFrame.Util;
using _c = XFrame.Util.ValueConverter;

namespace XFrame.DB.Extend
{
	public class EntityTable
	{
		/// <summary>
		/// Keyed by property name using the default ordinal, case-sensitive comparison.
		/// </summary>
		private Dictionary<string, PropertyColumn> _propertyColumns = new Dictionary<string, PropertyColumn>();
		/// <summary>
		/// Keyed by ColumnName.ToUpper(). Two entries whose column names differ only in case share
		/// one slot here, and the later one wins, while both stay in the property index.
		/// </summary>
		private Dictionary<string, PropertyColumn> _columnProperties = new Dictionary<string, PropertyColumn>();

		public Type EntityType { get { return _entityType; } }

		public string TableName { get { return _tableName; } }
		public string DefaultOrder { get { return _defaultOrder; } }

		public bool IsTable{get{return _isTable;}}
		
		/// <summary>
		/// 注意返回的字典只读
		/// </summary>
		public Dictionary<string, PropertyColumn> PropertyColumns
		{
			get{return _propertyColumns;}
		}
		
		private Type _entityType;
		private string _tableName;
		private string _defaultOrder;
		private bool _isTable;

		public EntityTable(Type entityType, string tableName,string order,bool isTable)
		{
			this._entityType = entityType;
			this._tableName = tableName;
			this._defaultOrder = order;
			this._isTable = isTable;
		}

		public void Add(PropertyColumn info)
		{
			this._columnProperties[info.ColumnName.ToUpper()] = info;
			this._propertyColumns[info.PropertyName] = info;
		}

		/// <summary>
		/// 无视大小写进行查询
		/// </summary>
		/// <param name="columnName"></param>
		/// <returns></returns>
		public PropertyColumn GetByColumn(string columnName)
		{
			columnName = _c.IfNull(columnName);
			// Upper-casing matches the keys that Add writes, so "user_id" finds a column stored
			// from "User_Id".
			columnName = columnName.ToUpper();
			
			if (_columnProperties.ContainsKey(columnName))
			{
				return _columnProperties[columnName];
			}
			return null;
		}

		/// <summary>
		/// 对属性名称查询
		/// </summary>
		/// <param name="propertyName"></param>
		/// <returns></returns>
		public PropertyColumn GetByProperty(string propertyName)
		{
			if (_propertyColumns.ContainsKey(propertyName))
			{
				return _propertyColumns[propertyName];
			}
			return null;
		}

		public bool ContainsColumn(string columnName)
		{
			columnName = _c.IfNull(columnName);
			columnName = columnName.ToUpper();
			return this._columnProperties.ContainsKey(columnName);
		}

		public bool ContainsProperty(string propertyName)
		{
			return this._propertyColumns.ContainsKey(propertyName);
		}

		public void Clear()
		{
			this._columnProperties.Clear();
			this._propertyColumns.Clear();
		}
	}
}
