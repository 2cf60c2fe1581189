/*
 * Wraps one ADO.NET connection and at most one pending transaction behind execute, query,
 * stored-procedure and schema methods. The provider factory is fixed at construction, taken from
 * the DbProvider enum, from a supplied factory or from the connection string, and the connection
 * object is created from it lazily. Every command goes through CreateDbCommand, which opens the
 * connection on demand, applies CommandTimeout and attaches the pending transaction, so a
 * transaction begun with TransactionStart covers all later commands until it is committed or
 * rolled back. Most methods log failures through Logger and return a fallback value (-1, null or
 * an empty DataSet) instead of throwing.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.Odbc;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Reflection;
using System.Threading;
using XFrame.Data;
using XFrame.Util;
using _c = XFrame.Util.ValueConverter;

namespace XFrame.DB
{
    /// <summary>
    ///   这个类,提供常用数据库基本访问功能以及一些常用操作.
    ///   包括支持Odbc, SqlClient,OleDB等规范数据库操作.
    ///   2004-10-26  Remaked.
    ///   2007-11-15  添加连接字符串动态构造.
    /// </summary>
    public class DBHelper
    {
        internal const string CONNECTION_LASTING_KEY = "CURRENT_DB_CONNECTION";

        private JLogger _logger;

        /// <summary>
        /// 日志对象
        /// </summary>
        public JLogger Logger {
            get {
                // The logger is created on first use and kept for the life of this helper.
                if (_v.IsNull(_logger)){
                    _logger = new JLogger(typeof (DBHelper));
                }
                return _logger;
            }
        }

        private string _connectionString = string.Empty;

        /// <summary>
        /// -1 means no timeout is set, so each command keeps its provider's default. A value of 0
        /// or more is copied onto every command that CreateDbCommand builds.
        /// </summary>
        private int _commandTimeout = -1;



        /// <summary>
        /// 数据连接字符串
        /// </summary>
        public string ConnectionString {
            get {
                return _connectionString;
            }
            set {
                _connectionString = value;
            }
        }

        /// <summary>
        /// 命令执行超时时间
        /// </summary>
        public int CommandTimeout {
            get {
                return _commandTimeout;
            }
            set {
                _commandTimeout = value;
            }
        }


        #region .Net 内置链接对象.

        private DbProviderFactory _factory;
        private DbConnection _connection;
        private IDbTransaction _trans;

        /// <summary>
        /// 数据库连接与操控驱动生成对象.(读取）
        /// </summary>
        public DbProviderFactory Factory {
            get {
                return _factory;
            }
        }

        /// <summary>
        /// 数据库链接.
        /// </summary>
        public DbConnection Connection {
            get {
                // The connection is created from the factory with no connection string; Open
                // assigns the string just before opening.
                if (_connection==null){
                    _connection = Factory.CreateConnection();
                }
                return _connection;
            }
            set {
                _connection = value;
            }
        }

        #endregion

        /// <summary>
        /// 常用构造函数
        /// </summary>
        /// <param name="dbDriver">数据库类别,见csDbProvider</param>
        /// <param name="connectionString">数据库连接字符串</param>
        public DBHelper(DbProvider dbDriver, string connectionString) {
            // Any value other than the three handled ones falls back to SqlClient, the same as
            // MsSql.
            switch (dbDriver){
                case DbProvider.MsSql:
                    _factory = SqlClientFactory.Instance;
                    break;
                case DbProvider.Odbc:
                    _factory = OdbcFactory.Instance;
                    break;
                case DbProvider.OleDb:
                    _factory = OleDbFactory.Instance;
                    break;
                default:
                    _factory = SqlClientFactory.Instance;
                    break;
            }
            ConnectionString = connectionString;
        }

        /// <summary>
        /// 常用构造函数
        /// </summary>
        /// <param name="factory">可用的数据连接工厂.</param>
        /// <param name="connectionString">数据库连接字符串</param>
        public DBHelper(DbProviderFactory factory, string connectionString) {
            _factory = factory;
            ConnectionString = connectionString;
        }

        /// <summary>
        /// 默认构造函数，自动判断数据连接类型
        /// </summary>
        /// <param name="connectionString">连接字符串</param>
        public DBHelper(string connectionString) {
            // The Provider= check comes before the Driver= check, so a string containing both gets
            // OleDb. A string with neither, such as 'Server=x;Database=y;', gets SqlClient.
            if (_v.IsRegMatchIgnoreCase(connectionString, "Provider=.*;")){
                _factory = OleDbFactory.Instance;
            }
            else if (_v.IsRegMatchIgnoreCase(connectionString, "Driver=.*;")){
                _factory = OdbcFactory.Instance;
            }
            else{
                _factory = SqlClientFactory.Instance;
            }
            ConnectionString = connectionString;
        }

        /// <summary>
        /// 私文构造函数
        /// </summary>
        private DBHelper() {
        }


        #region 连接管理

        /// <summary>
        /// 创建数据库命令.
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public IDbCommand CreateDbCommand(string sql, IDbDataParameter[] parameters) {
            IDbCommand iDbCommand = null;
            try{
                // The command is created before the connection is tested. TestConnect reports a
                // failed open only by returning false, which is ignored here, so the error shows
                // up when the command is executed.
                iDbCommand = Connection.CreateCommand();
                TestConnect();
                iDbCommand.Connection = Connection;
                // With CommandTimeout 30 the command gets 30 seconds; the default -1 skips this
                // step.
                if (CommandTimeout >= 0){
                    iDbCommand.CommandTimeout = CommandTimeout;
                }

                iDbCommand.CommandText = sql;

                // A pending transaction must be set on each command that uses its connection,
                // because SqlClient rejects commands on a connection with a pending local
                // transaction when Transaction is unset.
                if (_v.IsNotNull(_trans)){
                    iDbCommand.Transaction = _trans;
                }
                if (_v.IsNotNull(parameters)){
                    foreach (IDbDataParameter dbpara in parameters){
                        iDbCommand.Parameters.Add(dbpara);
                    }
                }
            }
            catch (ThreadAbortException abortE) {
                Logger.Debug("DBHelper.CreateDbCommand", abortE.Message, abortE);
            }
            catch (Exception ex) {
                LoggingException(ex);
                Logger.Debug("DBHelper.CreateDbCommand", sql, ex);
                throw;
            }
            return iDbCommand;
        }

        /// <summary>
        /// 创建数据库命令.
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public IDbCommand CreateDbCommand(string sql) {
            return CreateDbCommand(sql, null);
        }

        /// <summary>
        /// 以当前类型创建Datatable .
        /// </summary>
        /// <returns>DataTable</returns>
        public DataTable CreateDataTable() {
            return new DataTable();
        }

        /// <summary>
        /// 开始数据库链接,新链接字符串.
        /// </summary>
        /// <param name="connectionString">连接字符串.</param>
        /// <returns>成功(true)  失败(false)</returns>
        public bool Open(string connectionString) {
            // The new string is stored before the old connection closes, so it stays the
            // ConnectionString for later TestConnect calls even when this open fails.
            ConnectionString = connectionString;
            //首先关闭原来的链接.
            try{
                // Close commits any pending transaction, so reopening a live connection commits
                // its work. The connection must also be closed before ADO.NET accepts a new
                // ConnectionString.
                Close();
                Connection.ConnectionString = ConnectionString;
                Connection.Open();
                return true;
            }
            catch (ThreadAbortException abortE) {
                Logger.Debug("DBHelper.Open", abortE.Message, abortE);
            }
            catch (Exception ex) {
                LoggingException(ex);
            }
            // A failed open is logged and reported only as false.
            return false; //无法连接.
        }



        /// <summary>
        /// 开始数据库链接.,使用默认连接字符串.
        /// </summary>
        /// <returns>成功(true)  失败(false)</returns>
        public bool Open() {
            return Open(ConnectionString);
        }


        /// <summary>
        /// 断开数据库连接.
        /// </summary>
        /// <returns>成功(true)  失败(false) </returns> 
        public bool Close() {
            try{
                // An already closed connection returns true without touching the transaction
                // field.
                if (Connection.State != ConnectionState.Closed){
                    // The commit runs before the close. If it fails, TransactionCommit has already
                    // tried a rollback; the connection is still closed and false is returned.
                    bool committed = TransactionCommit();
                    Connection.Close();
                    return committed;
                }
                return true;
            }
            catch (ThreadAbortException abortE)
            {
                Logger.Debug("DBHelper.Close", abortE.Message, abortE);
            }
            catch (Exception ex){
                LoggingException(ex);
            }
            return false;
        }

        /// <summary>
        /// 清空连接池
        /// </summary>
        /// <returns></returns>
        public bool ClearPool() {
            DbConnection conn = Connection;
            if (conn == null)
            {
                Logger.EMessages.Add("Connection is null ");
                return false;
            }
            // The method is found by reflection as a public static method named ClearPool on the
            // connection's runtime type. Providers whose connection class has no such method get
            // false and a logged message.
            MethodInfo method = conn.GetType().GetMethod("ClearPool", BindingFlags.Public | BindingFlags.Static);
            if (method == null)
            {
                Logger.EMessages.Add("Factory not support clea pool ");
                return false;
            }
            try
            {
                // The static method is called with a null target and this connection as its only
                // argument.
                method.Invoke(null, new object[]{conn});
                return true;
            }
            catch (Exception ex)
            {
                Logger.EMessages.Add(ex);
                return false;
            }
        } 

        #endregion

        #region 事物处理

        /// <summary>
        /// 开始一个Transaction支持的链接操作.
        /// </summary>
        /// <returns></returns>
        public bool TransactionStart() {
            // The connection is opened first so BeginTransaction has a live connection. If the
            // open failed, BeginTransaction throws and the catch returns false.
            TestConnect();
            // Only one transaction is held. A second Start while one is pending returns true and
            // reuses it, so the first Commit or Rollback ends all of the work.
            if (_v.IsNull(_trans)){
                try{
                    _trans = Connection.BeginTransaction();
                }
                catch (Exception ex){
                    LoggingException(ex);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 处理Transaction链接操作.
        /// </summary>
        /// <returns></returns>
        public bool TransactionCommit() {
            if (_v.IsNotNull(_trans)){
                try{
                    // Disposing the transaction and clearing the field let the next
                    // TransactionStart begin a fresh one. With nothing pending this method just
                    // returns true.
                    _trans.Commit();
                    _trans.Dispose();
                    _trans = null;
                }
                catch (Exception ex){
                    LoggingException(ex);
                    // A failed commit is followed by a rollback attempt, which also clears the
                    // field, and false is returned.
                    TransactionRollback();
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 放弃Transaction中所有操作.
        /// </summary>
        /// <returns></returns>
        public bool TransactionRollback() {
            if (_v.IsNotNull(_trans)){
                try{
                    _trans.Rollback();
                    _trans.Dispose();
                    _trans = null;
                }
                catch (Exception ex){
                    LoggingException(ex);
                    // The field is cleared even when the rollback fails, so the transaction is no
                    // longer attached to new commands.
                    _trans = null;
                    return false;
                }
            }
            return true;
        }

        #endregion

        #region 支持Sql语句 然参数集

        /// <summary>
        /// 执行脚本，不返回任何结果
        /// </summary>
        public int Execute(string sql, IDbDataParameter[] parameters) {
            // Returns the affected-row count from ExecuteNonQuery, or -1 when anything throws.
            // ExecuteNonQuery itself returns -1 for statements such as SELECT, so -1 alone does
            // not prove a failure.
            int result = 0;
            try{
                using (var cmd = CreateDbCommand(sql, parameters))
                    result = cmd.ExecuteNonQuery();
            }
            catch (ThreadAbortException abortE) {
                Logger.Debug("DBHelper.Execute", abortE.Message, abortE);
            }
            catch (Exception ex){
                result = -1;
                LoggingException(ex);
                // The SQL text is logged as the message of a new Exception, so the failing
                // statement appears next to the error.
                Logger.Debug("DBHelper.Execute", ex.Message, new Exception(sql));
            }
            return result;
        }

        /// <summary>
        /// 执行脚本，不返回任何结果
        /// </summary>
        public int Execute(string sql) {
            return Execute(sql, null);
        }

        /// <summary>
        /// DataSet SQL 返回 DataSet
        /// </summary>
        public DataSet ExecuteDataSet(string sql, IDbDataParameter[] parameters, int commTime = 0) {
            // The DataSet is created up front so callers never get null: on failure they get it
            // back, possibly empty.
            DataSet dataSet = new DataSet();
            try{
                using (IDbCommand selectCommand = CreateDbCommand(sql, parameters)){
                    // A positive commTime overrides CommandTimeout for this call only. A value of
                    // 0 or less keeps what CreateDbCommand set, so commTime 0 with CommandTimeout
                    // 30 runs with 30 seconds.
                    if (commTime > 0){
                        selectCommand.CommandTimeout = commTime;
                    }
                    // The adapter comes from the same factory as the connection, so it matches the
                    // command's provider.
                    IDbDataAdapter adapter = Factory.CreateDataAdapter();
                    adapter.SelectCommand = selectCommand;
                    adapter.Fill(dataSet);
                }
            }
            catch (ThreadAbortException abortE) {
                Logger.Debug("DBHelper.ExecuteDataSet", abortE.Message, abortE);
            }
            catch (Exception ex){
                LoggingException(ex);
                Logger.Debug("DBHelper.ExecuteDataSet", ex.Message, new Exception(sql));
            }
            return dataSet;
        }


        /// <summary>
        /// DataSet SQL 返回 DataSet
        /// </summary>
        public DataSet ExecuteDataSet(string sql) {
            return ExecuteDataSet(sql, null, 0);
        }

        /// <summary>
        /// 读取查询
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="parameters"></param>
        /// <param name="commTime"></param>
        /// <returns></returns>
        public DataTable ExecuteDataTable(string sql, IDbDataParameter[] parameters, int commTime = 0) {
            DataSet ds = ExecuteDataSet(sql, parameters, commTime);
            // Only the first result table is kept. When there are no tables, for example after a
            // failure, a new empty DataTable is returned instead of null.
            return (ds.Tables.Count > 0) ? ds.Tables[0] : CreateDataTable();
        }

        /// <summary>
        /// 读取查询
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="commTime"></param>
        /// <returns></returns>
        public DataTable ExecuteDataTable(string sql, int commTime = 0) {
            return ExecuteDataTable(sql, null, commTime);
        }


        /// <summary>
        /// SQL语句查询第一条结果不返回RecordSet对象.
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public object ExecuteScalar(string sql, IDbDataParameter[] parameters) {
            // Null comes back both on failure and when the query returns no rows; a database NULL
            // in the first cell comes back as DBNull.Value.
            object obj = null;
            try{
                using (IDbCommand cmd = CreateDbCommand(sql, parameters))
                    obj = cmd.ExecuteScalar();
            }
            catch (ThreadAbortException abortE) {
                Logger.Debug("DBHelper.ExecuteScalar", abortE.Message, abortE);
            }
            catch (Exception ex){
                LoggingException(ex);
                Logger.Debug("DBHelper.ExecuteScalar", ex.Message, new Exception(sql));
            }
            return obj;
        }

        /// <summary>
        /// 查询第一条结果不返回RecordSet对象.
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public object ExecuteScalar(string sql) {
            return ExecuteScalar(sql, null);
        }

        /// <summary>
        /// 查询执行一条记录并将结果转换为字符串
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public string ExecuteString(string sql,IDbDataParameter[] parameters) {
            // This goes through ExecuteScalar, so a failure and an empty result reach the
            // conversion as the same null.
            return _c.IfNull(ExecuteScalar(sql, parameters));
        }

        /// <summary>
        /// 查询执行一条记录并将结果转换为字符串
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public string ExecuteString(string sql)
        {
            return ExecuteString(sql, null);
        }


        /// <summary>
        ///  SQL语句获得 DataReader  不关闭数据库！！.
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public IDataReader ExecuteReader(string sql, IDbDataParameter[] parameters) {
            IDataReader dataReader = null;
            try{
                // The command is not disposed and no CommandBehavior is given, so the reader keeps
                // the connection open and busy until the caller closes it. Other commands on this
                // connection may fail while it is open.
                IDbCommand cmd = CreateDbCommand(sql, parameters);
                dataReader = cmd.ExecuteReader();
            }
            catch (ThreadAbortException abortE) {
                Logger.Debug("DBHelper.ExecuteReader", abortE.Message, abortE);
            }
            catch (Exception ex){
                LoggingException(ex);
                Logger.Debug("DBHelper.ExecuteReader", ex.Message, new Exception(sql));
            }
            // Null on failure, so callers must check before reading.
            return dataReader;
        }


        /// <summary>
        /// SQL语句获得 DataReader 不关闭数据库.
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public IDataReader ExecuteReader(string sql) {
            return ExecuteReader(sql, null);
        }


        #endregion

        #region Store Procedure 方式

        /// <summary>
        /// 执行存储过程并返回结果
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public int ExecuteStoreProcudure(string sql,IDbDataParameter[] parameters) {
            // sql holds the procedure name, since CommandType is switched to StoredProcedure after
            // the command is built. The result follows Execute: the affected-row count, or -1 on
            // error.
            int nRet = 0;
            IDbCommand cmd;
            try{
                using (cmd = CreateDbCommand(sql, parameters)){
                    cmd.CommandType = CommandType.StoredProcedure;
                    nRet = cmd.ExecuteNonQuery();
                }
            }
            catch (ThreadAbortException abortE)
            {
                Logger.Debug("DBHelper.ExecuteStoreProcudure", abortE.Message, abortE);
            }
            catch (Exception ex)
            {
                nRet = -1;
                LoggingException(ex);
                Logger.Debug("DBHelper.ExecuteStoreProcudure", ex.Message, new Exception(sql));
            }
            return nRet;
        }


        /// <summary>
        /// 执行存储过程并返回结果
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public int ExecuteStoreProcudure(string sql) {
            return ExecuteStoreProcudure(sql, null);
        }

        /// <summary>
        ///  指定存储过るt , 返回 DataSet
        /// </summary>
        public DataSet ExecuteDataSetByPRC(string prc, IDbDataParameter[] parameters) {
            // Same flow as ExecuteDataSet, but with the procedure name as command text and no
            // per-call timeout; a failure returns the DataSet, possibly empty.
            DataSet dataSet = new DataSet();
            try{
                using (IDbCommand cmd = CreateDbCommand(prc, parameters)){
                    cmd.CommandType = CommandType.StoredProcedure;
                    IDbDataAdapter adapter = Factory.CreateDataAdapter();
                    adapter.SelectCommand = cmd;
                    adapter.Fill(dataSet);
                }
            }
            catch (ThreadAbortException abortE) {
                Logger.Debug("DBHelper.ExecuteDataSetByPRC", abortE.Message, abortE);
            }
            catch (Exception ex){
                LoggingException(ex);
                Logger.Debug("DBHelper.ExecuteDataSetByPRC", ex.Message, new Exception(prc));
            }
            return dataSet;
        }

        /// <summary>
        /// 指定存储过程, 返回 DataSet
        /// </summary>
        public DataSet ExecuteDataSetByPRC(string prc) {
            return ExecuteDataSetByPRC(prc, null);
        }

        /// <summary>
        /// 执行存储过程并返回第一条结果指定列
        /// </summary>
        public object ExecuteScalarByPRC(string prc, IDbDataParameter[] parameters) {
            // Null on failure or when no rows come back, as with ExecuteScalar.
            object obj = null;
            try{
                using (IDbCommand cmd = CreateDbCommand(prc, parameters)){
                    cmd.CommandType = CommandType.StoredProcedure;
                    obj = cmd.ExecuteScalar();
                }
            }
            catch (ThreadAbortException abortE) {
                Logger.Debug("DBHelper.ExecuteScalarByPRC", abortE.Message, abortE);
            }
            catch (Exception ex){
                LoggingException(ex);
                Logger.Debug("DBHelper.ExecuteScalarByPRC", ex.Message, new Exception(prc));
            }
            return obj;
        }

        /// <summary>
        /// 执行存储过程并返回第一条结果指定列
        /// </summary>
        public object ExecuteScalarByPRC(string prc) {
            return ExecuteScalarByPRC(prc, null);
        }
        #endregion

        #region 数据管理方法

        /// <summary>
        /// 获取数据库架构信息
        /// </summary>
        /// <param name="collectionName">集合名称</param>
        /// <param name="restrictionValues">限制值</param>
        /// <returns></returns>
        public DataTable GetSchema(string collectionName, string[] restrictionValues) {
            // Opens the connection if needed. On any failure the error is logged and an empty
            // DataTable is returned, so callers see a failed lookup the same way as an empty
            // result.
            TestConnect();
            DataTable dt;
            try{
                dt = Connection.GetSchema(collectionName, restrictionValues);
            }
            catch (Exception ex){
                dt = CreateDataTable();
                LoggingException(ex);
            }
            return dt;
        }

        /// <summary>
        /// 获取表信息
        /// </summary>
        /// <param name="tableType">表类型</param>
        /// <returns></returns>
        public DataTable GetTables(string tableType) {
            TestConnect();
            // Restrictions are positional and a null slot does not filter, so a null tableType
            // lists every type. Unlike GetSchema, errors here are not caught and reach the caller.
            return Connection.GetSchema("Tables", new string[] {null, null, null, tableType});
        }

        /// <summary>
        /// 获取表信息
        /// </summary>
        /// <returns></returns>
        public DataTable GetTables() {
            return GetTables(null);
        }

        /// <summary>
        /// 根据表名获取结构
        /// </summary>
        /// <param name="tableName">表名</param>
        /// <returns></returns>
        public DataTable GetColumns(string tableName) {
            // The table name goes in the third restriction slot; the earlier slots stay null so
            // they do not filter.
            return GetSchema("Columns", new string[] {null, null, tableName});
        }

        /// <summary>
        /// 根据表名检索主码
        /// </summary>
        /// <param name="tableName">表名</param>
        /// <returns></returns>
        public DataTable GetPrimaryKeys(string tableName) {
            // For this collection the table name goes in the second restriction slot.
            return GetSchema("PrimaryKeys", new string[] {null, tableName});
        }

        /// <summary>
        /// 检索数据库数据列
        /// </summary>
        /// <returns></returns>
        public DataTable GetMetaDatas() {
            TestConnect();
            // Besides returning the collection list, this writes each row to the console, one line
            // per row, with cells separated by four spaces.
            DataTable dt = Connection.GetSchema(DbMetaDataCollectionNames.MetaDataCollections);
            foreach (DataRow dr in dt.Rows){
                foreach (DataColumn col in dt.Columns){
                    Console.Write(dr[col]);
                    Console.Write("    ");
                }
                Console.WriteLine();
            }
            return dt;
        }

        /// <summary>
        /// 检索指定表的引用列
        /// </summary>
        /// <param name="tableName">表名称</param>
        /// <returns></returns>
        public DataTable GetIndexes(string tableName) {
            // The table name goes in the third slot, as in GetColumns.
            return GetSchema("Indexes", new string[] {null, null, tableName});
        }

        /// <summary>
        /// 检索指定表的引用关系
        /// </summary>
        /// <param name="tableName">表名</param>
        /// <returns></returns>
        public DataTable GetForeignKeys(string tableName) {
            // The table name goes in the sixth slot, after five null restrictions.
            return GetSchema("ForeignKeys", new string[] {null, null, null, null, null, tableName});
        }

        #endregion

        #region 参数方法

        private Type _dbParameterType;

        /// <summary>
        /// 创建参数集合
        /// </summary>
        /// <param name="prefix"></param>
        /// <returns></returns>
        public DBParameters CreateParameters(string prefix) {
            // The parameter type is read once from a throwaway parameter made by the factory, for
            // example SqlParameter for SqlClient, and cached. Every DBParameters from this helper
            // therefore builds parameters of the provider's own class.
            if (_dbParameterType==null){
                _dbParameterType = Factory.CreateParameter().GetType();
            }
            return new DBParameters(prefix, _dbParameterType);
        }

        #endregion

        //保持连接
        public bool TestConnect() {
            //如果数据库链接没有打开，那么，就打开它。
            if (Connection.State == ConnectionState.Closed){
                // Only the Closed state triggers a reopen with the stored ConnectionString; any
                // other state returns true without further checks.
                return Open();
            }
            return true;
        }

        //Log方法.
        public void LoggingException(Exception err) {
            //保存日志
            try{
                // The error becomes the inner exception of a new one whose message is the current
                // stack trace, so the log also shows the calling path. Failures while logging are
                // swallowed so they never replace the original error.
                Logger.Error("DBHelper.LoggingException",
                         err.Message,
                         new Exception(Environment.StackTrace, err)
                    );
            }
            catch (Exception){
            }
        }
    }
}
