/*
 * Gives data-access classes a shared way to reach one DBHelper. Subclasses supply InitializeDB.
 * The DB property asks a static session holder for a stored helper, and creates and stores one
 * through InitializeDB only when none comes back. The holder is picked once, on first use, from a
 * check of HttpContext.Current, and every BaseDAO subclass in the process shares it. The logger,
 * transaction and execute members forward to that helper; the ...ByConfigKey methods first look up
 * the SQL text by key through SqlConfigUtil. CloseDB only calls ClearSession on the holder and
 * calls nothing on the helper directly.
 */
using System.Data;
using System.Web;
using XFrame.Data;
using XFrame.DB.Extend;
using XFrame.Util;

namespace XFrame.DB
{
    /// <summary>
    ///     基础数据处理相关 方法
    /// </summary>
    public abstract class BaseDAO
    {

        /// <summary>
        /// 当前 会话相关处理
        /// </summary>
        private static IHSF _hsf;

        /// <summary>
        /// 获取数据连接
        /// </summary>
        private DBHelper _db;

        /// <summary>
        /// 初始化
        /// </summary>
        /// <returns></returns>
        protected abstract DBHelper InitializeDB();


        /// <summary>
        /// 当前会话处理
        /// </summary>
        private static IHSF HSF {
            get {
                // The holder is created lazily and then kept in a static field, so the choice made
                // on the first access holds for all later callers, whatever context they run in.
                if (_hsf == null) {
                    if (!_v.IsNull(HttpContext.Current)) {
                        _hsf = new HSFWeb();
                    }
                    else {
                        _hsf = new HSFWin();
                    }
                }
                return _hsf;
            }
        }

        /// <summary>
        /// 当前数据处理，线程间保持同一个对象
        /// </summary>
        public virtual DBHelper DB {
            get {
                // The field is reloaded from the holder on every read, so the result is whatever
                // the holder has stored now, not a helper cached by this instance.
                _db = HSF.GetDBConnection();
                if (_db == null) {
                    // This is reached only when the holder returns nothing. The new helper is
                    // saved back, so later reads through the same holder get it until the session
                    // is cleared.
                    _db = InitializeDB();
                    HSF.SetDBConnection(_db);
                }


                return _db;
            }
        }

        /// <summary>
        /// 获取 日志 信息
        /// </summary>
        public virtual JLogger Logger {
            get {
                return DB.Logger;
            }
        }



        /// <summary>
        /// 情况日志扫描器
        /// </summary>
        public virtual void ClearLogger() {
            DB.Logger.Clear();
        }


        /// <summary>
        /// 关闭数据库 连接
        /// </summary>
        public virtual void CloseDB() {
            //去除会话链接.
            HSF.ClearSession();
        }

        /// <summary>
        /// 开启事务
        /// </summary>
        public virtual bool TransactionStart() {
            // Start, the execute methods and Commit share one transaction only if they all reach
            // the same helper, which holds while the holder keeps returning the stored one.
            return DB.TransactionStart();
        }

        /// <summary>
        /// 确认事务
        /// </summary>
        public virtual bool TransactionCommit() {
            return DB.TransactionCommit();
        }

        /// <summary>
        /// 取消事务
        /// </summary>
        public virtual bool TransactionRollback() {
            return DB.TransactionRollback();
        }

        /// <summary>
        /// 使用配置文件中的特定键值脚本执行更新类型操作,不返回任何结果
        /// </summary>
        /// <param name="key"> 配置文件的特定键值</param>
        /// <param name="parameters">参数集合 (自动加前缀)</param>
        /// <returns></returns>
        public virtual int ExecuteByConfigKey(string key, IDbDataParameter[] parameters) {
            // An unknown key or an empty script is not thrown to the caller. A message goes to the
            // logger's EMessages and -1 comes back, the same value DBHelper.Execute returns when a
            // statement fails.
            string sql = SqlConfigUtil.GetSql(key);
            if (_v.IsEmpty(sql)) {
                DB.Logger.EMessages.Add("指定Key的Sql脚本没配置");
                return -1;
            }
            return DB.Execute(sql, parameters);
        }

        /// <summary>
        /// 使用配置文件中的特定键值脚本执行更新类型操作,返回结果的第一行第一列
        /// </summary>
        /// <param name="key"> 配置文件的特定键值</param>
        /// <param name="parameters">参数集合 (自动加前缀)</param>
        /// <returns></returns>
        public virtual object ExecuteScalarByConfigKey(string key, IDbDataParameter[] parameters) {
            string sql = SqlConfigUtil.GetSql(key);
            if (_v.IsEmpty(sql)) {
                DB.Logger.EMessages.Add("指定Key的Sql脚本没配置");
                // The missing-script case yields the boxed int -1 here rather than null.
                return -1;
            }
            return DB.ExecuteScalar(sql, parameters);
        }

        /// <summary>
        /// 使用配置文件中的特定键值脚本执行更新类型操作,返回 DataTable
        /// </summary>
        /// <param name="key"> 配置文件的特定键值</param>
        /// <param name="parameters">参数集合 (自动加前缀)</param>
        /// <returns></returns>
        public virtual DataTable ExecuteDataTableByConfigKey(string key, IDbDataParameter[] parameters) {
            string sql = SqlConfigUtil.GetSql(key);
            if (_v.IsEmpty(sql)) {
                DB.Logger.EMessages.Add("指定Key的Sql脚本没配置");
                // Null means no script was found. A script that runs but fails still gets a table,
                // an empty one, from ExecuteDataTable, so null and an empty table mean different
                // things.
                return null;
            }
            // Passing 0 leaves the timeout to DBHelper.CommandTimeout, since only a positive value
            // overrides it.
            return DB.ExecuteDataTable(sql, parameters, 0);
        }

        /// <summary>
        /// 使用配置文件中的特定键值脚本执行更新类型操作,返回 DataSet
        /// </summary>
        /// <param name="key"> 配置文件的特定键值</param>
        /// <param name="parameters">参数集合 (自动加前缀)</param>
        /// <returns></returns>
        public virtual DataSet ExecuteDataSetByConfigKey(string key, IDbDataParameter[] parameters) {
            string sql = SqlConfigUtil.GetSql(key);
            if (_v.IsEmpty(sql)) {
                DB.Logger.EMessages.Add("指定Key的Sql脚本没配置");
                return null;
            }
            // The same 0 timeout rule applies; on failure DBHelper still returns a DataSet,
            // possibly empty, never null.
            return DB.ExecuteDataSet(sql, parameters, 0);
        }
    }
}
