/*
 * Builds EntityTable mappings by reflecting over a type's public properties and its TableAttribute
 * and ColumnAttribute. Each readable property becomes a PropertyColumn that defaults to its own
 * name with insert and update allowed, and a ColumnAttribute then overrides those values. Tables
 * built for write use are cached per type in a concurrent dictionary. Read-mode builds bypass the
 * cache in both directions, because they also admit properties that have no setter.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using XFrame.DB.Attributes;
using XFrame.Util;

namespace XFrame.DB.Extend
{
	public static class EntityUtil
	{
		private static ConcurrentDictionary<Type, EntityTable> _entityColumns = new ConcurrentDictionary<Type, EntityTable>();

		public static EntityTable GetPropertyColumns(Type type)
		{
			return GetPropertyColumns(type, false);
		}

		/// <summary>
		/// 获取实体类的参数名
		/// </summary>
		/// <param name="type"></param>
		/// <param name="forRead"></param>
		/// <returns></returns>
		public static EntityTable GetPropertyColumns(Type type, bool forRead)
		{
			// With forRead the cache is neither consulted here nor written below, so a read-mode
			// table never replaces the write-mode one.
			if (_entityColumns.ContainsKey(type) && !forRead)
			{
				return _entityColumns[type];
			}
			var tableName = type.Name;
			var order = string.Empty;
			var isTable = true;
			var attrs = type.GetCustomAttributes(typeof(TableAttribute), false);
			// Only the first TableAttribute declared directly on the type counts. An empty or
			// whitespace TableName or DefaultOrder keeps the type name or the empty order.
			if (attrs.Length > 0)
			{
				var attr = attrs[0] as TableAttribute;
				tableName = _v.IsNotEmpty(attr.TableName) ? attr.TableName : tableName;
				order = _v.IsNotEmpty(attr.DefaultOrder) ? attr.DefaultOrder : order;
				isTable = attr.IsTable;
			}
			
			
			var entityTable = new EntityTable(type, tableName, order, isTable);
			var properties = type.GetProperties();

			foreach (var propertyInfo in properties)
			{
				//可写，或者 当前操作是查询（将查询的结果放入属性，可能是报表的写法）
				if (propertyInfo.CanRead && (propertyInfo.CanWrite || forRead))
				{
					var ccs = new PropertyColumn()
					          {
					          	PropertyName = propertyInfo.Name,
					          	ColumnName = propertyInfo.Name,
					          	IsColumn = true,
					          	Insert = true,
					          	Update = true,
					          	UpdateLimit=false,
					          	DbType=DBUtil.GetDbType(propertyInfo.PropertyType),
					          	Property = propertyInfo
					          };
					
					var att = Attribute.GetCustomAttribute(propertyInfo, typeof(ColumnAttribute)) as ColumnAttribute;
					if (_v.IsNotNull(att))
					{
						if (_v.IsNotEmpty(att.ColumnName))
						{
							ccs.ColumnName = att.ColumnName;
						}
						
						ccs.IsColumn = att.IsColumn;
						ccs.Update = att.Update;
						ccs.Insert = att.Insert;
						ccs.UpdateLimit = att.UpdateLimit;
						
						// A null DbType on the attribute keeps the type derived from the property
						// type.
						if (att.DbType!=null)
						{
							ccs.DbType = att.DbType;
						}
					}
					entityTable.Add(ccs);
				}
			}
			if (!forRead)
			{
				_entityColumns[type] = entityTable;
			}
			return entityTable;
		}
	}
}
