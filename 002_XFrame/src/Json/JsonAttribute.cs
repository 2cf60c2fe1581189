using System;

namespace XFrame.Json
{
    /// <summary>
    /// Json 中的成员名称, 及输出时的转换方法 (本类的实例方法, 参数为成员的值)
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class JsonAttribute : Attribute
    {
        public string PropertyName { get; set; }
        public string ConvertHandler { get; set; }
    }
}
