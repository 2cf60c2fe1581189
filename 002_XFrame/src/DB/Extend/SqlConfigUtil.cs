using System.Configuration;

namespace XFrame.DB.Extend
{
    /// <summary>
    /// 配置文件 (appSettings) 中的 Sql 脚本
    /// </summary>
    public static class SqlConfigUtil
    {
        /// <summary>
        /// 获取指定Key的Sql脚本, 没配置时为空
        /// </summary>
        public static string GetSql(string key)
        {
            return ConfigurationManager.AppSettings[key] ?? string.Empty;
        }
    }
}
