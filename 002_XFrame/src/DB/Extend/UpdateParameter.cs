/*
 * Holds an ordered list of property-name and value pairs for an update, filled through Add and
 * searched by name. Both lookups scan the list linearly with ordinal, case-sensitive comparison
 * and return the first match or null.
 */
using System.Data.Common;
using System.Collections.Generic;

namespace XFrame.DB.Extend
{
	/// <summary>
	/// 更新参数集合
	///</summary>
	public class UpdateParameter : List<UpdateParamterItem>
	{
		/// <summary>
		/// 通过属性名称获取值
		///</summary>
		public UpdateParamterItem this[string property]
		{
			get
			{
				foreach (UpdateParamterItem item in this)
				{
					if (item.PropertieName == property)
					{
						return item;
					}
				}
				return null;
			}
		}

		/// <summary>
		/// 构建一个更新参数集合
		///</summary>
		public static UpdateParameter Make()
		{
			return new UpdateParameter();
		}

		/// <summary>
		/// 追加一个需要更新的值
		///</summary>
		public void Add(string propertyName, object value)
		{
			// No duplicate check: after Add("Name", 1) and Add("Name", 2) both entries stay, and
			// lookups for "Name" return the first, value 1.
			this.Add(new UpdateParamterItem(propertyName, value));
		}

		/// <summary>
		/// 通过属性名获取值
		///</summary>
		public object GetValue(string propertyName)
		{
			foreach (UpdateParamterItem item in this)
			{
				if (item.PropertieName == propertyName)
				{
					return item.Value;
				}
			}
			// Null comes back both for an absent name and for a stored null value, so the two look
			// alike to callers.
			return null;
		}
	}
	/// <summary>
	///  更新参数项
	///</summary>
	public class UpdateParamterItem
	{
		private string _PropertieName;
		/// <summary>
		/// 属性名
		///</summary>
		public string PropertieName
		{
			get { return _PropertieName; }
			set { _PropertieName = value; }
		}

		private object _Value;
		/// <summary>
		/// 实体值
		///</summary>
		public object Value
		{
			get { return _Value; }
			set { _Value = value; }
		}

		/// <summary>
		/// 构建一个更新参数项
		///</summary>
		public UpdateParamterItem(string propertyName, object value)
		{
			PropertieName = propertyName;
			Value = value;
		}
	}
}
