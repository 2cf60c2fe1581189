/*
 * Contract for database-specific behaviour: the parameter prefix, current-time and concatenation
 * tokens, the ADO.NET factory, a DbType value for a CLR type, SQL text for a select over a start
 * and end record, for an insert and for the update limit, and conversion of values between
 * database and property form.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Reflection;
using XFrame.DB.Extend;

namespace XFrame.DB
{
    /// <summary>
    /// 特定数据库的 Sql 及类型处理, 由使用者实现 (见 DBUtil)
    /// </summary>
    public interface IDBProvider
    {
        string ParametePrefixChar { get; }

        string Sysdate { get; }

        string PlusChar { get; }

        DbProviderFactory GetFactoryInstance();

        object GetDbType(Type type);

        IDbDataParameter CreateParameter(string parameterName, object dbType);

        string GetSelectSql(EntityTable et, string conditionsSql, string orderSql, int startRecord, int endRecord);

        string GetInsertSql(string tableName, string fieldsSql, string valuesSql);

        string GetUpdateLimit(object data, EntityTable et, List<IDbDataParameter> paramers);

        object ToPropertyValue(object dbValue, PropertyInfo property);

        object ToDbValue(IDbDataParameter parameter, object value);
    }
}
