/*
 * Wraps one enum member so a list of choices can show it with its value and description, both
 * looked up through EnumUtil on every property read.
 */
using System;

namespace XFrame.Util
{
    /// <summary>
    /// 枚举的可选项
    /// </summary>
    public class EnumItem
    {
        private readonly Enum _item;

        public EnumItem(Enum item)
        {
            _item = item;
        }

        public Enum Item
        {
            get { return _item; }
        }

        public string Value
        {
            get { return EnumUtil.GetValue(_item); }
        }

        public string Description
        {
            get { return EnumUtil.GetDescription(_item); }
        }
    }
}
