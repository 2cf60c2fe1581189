/*
 * Tests of DBUtil's SQL-text and parameter helpers and of EntityUtil's attribute mapping. DBUtil
 * holds one process-wide provider. With none set, it answers with SQL Server forms. SetProvider
 * swaps in an IDBProvider whose answers are used instead, and a DBProvider app setting of
 * "assembly,type" selects one in a new AppDomain. Tests that set a provider reset it to null in a
 * finally block so later tests see the defaults again.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.IO;
using System.Reflection;
using Npgsql;
using XFrame.DB;
using XFrame.DB.Attributes;
using XFrame.DB.Extend;
using Xunit;

namespace Security.Tests
{
    public class DBUtilTests
    {
        /// <summary>
        /// Mapping fixture: ID maps to person_id, is kept out of UPDATE but used as the update
        /// limit; Name maps by its own name; Note is not a column; Label is read-only.
        /// </summary>
        [Table(TableName = "t_person", DefaultOrder = "person_id")]
        public class Person
        {
            [Column(ColumnName = "person_id", Update = false, UpdateLimit = true, DbType = SqlDbType.Int)]
            public int ID { get; set; }

            public string Name { get; set; }

            [Column(IsColumn = false, Insert = false)]
            public string Note { get; set; }

            public string Label
            {
                get { return Name + "!"; }
            }
        }

        /// <summary>
        /// IsTable = false marks a type that maps no table, and its TableName falls back to the
        /// class name.
        /// </summary>
        [Table(IsTable = false)]
        public class PersonView
        {
            public string Name { get; set; }
        }

        /// <summary>
        /// A provider as the library's caller writes one.
        /// </summary>
        private class PostgresProvider : IDBProvider
        {
            public string ParametePrefixChar { get { return ":"; } }
            public string Sysdate { get { return "now()"; } }
            public string PlusChar { get { return "||"; } }
            public DbProviderFactory GetFactoryInstance() { return NpgsqlFactory.Instance; }
            public object GetDbType(Type type) { return NpgsqlTypes.NpgsqlDbType.Text; }
            public IDbDataParameter CreateParameter(string parameterName, object dbType) { return new NpgsqlParameter(":" + parameterName, dbType); }
            /// <summary>
            /// LIMIT takes endRecord - startRecord, so 0 and 10 give LIMIT 10; an empty condition
            /// and order leave the extra spaces asserted below.
            /// </summary>
            public string GetSelectSql(EntityTable et, string conditionsSql, string orderSql, int startRecord, int endRecord)
            {
                return string.Format("SELECT * FROM {0} {1} {2} LIMIT {3}", et.TableName, conditionsSql, orderSql, endRecord - startRecord);
            }
            public string GetInsertSql(string tableName, string fieldsSql, string valuesSql) { return "INSERT " + tableName; }
            /// <summary>
            /// Returns fixed text and ignores its arguments, so the test can pass null for the data
            /// and the parameter list.
            /// </summary>
            public string GetUpdateLimit(object data, EntityTable et, List<IDbDataParameter> paramers) { return " id=:id"; }
            public object ToPropertyValue(object dbValue, PropertyInfo property) { return "property " + dbValue; }
            public object ToDbValue(IDbDataParameter parameter, object value) { return "db " + value; }
        }

        [Fact]
        public void WithoutAProviderTheSqlServerTextsAreUsed()
        {
            var et = EntityUtil.GetPropertyColumns(typeof(Person));

            Assert.Equal("@", DBUtil.ParametePrefixChar);
            Assert.Equal("+", DBUtil.PlusChar);
            Assert.Same(SqlClientFactory.Instance, DBUtil.GetFactoryInstance());
            // Without a provider, string maps to SqlDbType.VarChar, and a new parameter gets the
            // "@" prefix and no value yet.
            Assert.Equal(SqlDbType.VarChar, DBUtil.GetDbType(typeof(string)));
            var parameter = DBUtil.GetParameter("name", SqlDbType.VarChar);
            Assert.Equal("@name", parameter.ParameterName);
            Assert.Equal(SqlDbType.VarChar, ((SqlParameter) parameter).SqlDbType);
            Assert.Null(parameter.Value);
            // The default SELECT aliases the table as this_, which the caller's condition must
            // use; start 0 and end 10 add no paging text here.
            Assert.Equal("SELECT * FROM t_person this_ WHERE this_.Name='a' ORDER BY person_id",
                         DBUtil.GetSelectSql(et, "WHERE this_.Name='a'", "ORDER BY person_id", 0, 10));
            // The default INSERT is followed in the same batch by select @@IDENTITY so the new
            // identity is returned.
            Assert.StartsWith("INSERT INTO t_person (Name) VALUES (@Name);", DBUtil.GetInsertSql("t_person", "Name", "@Name"));
            Assert.EndsWith("select @@IDENTITY;", DBUtil.GetInsertSql("t_person", "Name", "@Name"));
            var parameters = new List<IDbDataParameter>();
            // The WHERE text comes from the UpdateLimit columns, with one parameter appended per
            // column: ID 42 gives " person_id=@person_id" and one parameter holding 42.
            Assert.Equal(" person_id=@person_id", DBUtil.GetUpdateLimit(new Person {ID = 42}, et, parameters));
            Assert.Equal(42, Assert.Single(parameters).Value);
            // With no provider, values pass through unchanged in both directions.
            Assert.Equal(7, DBUtil.ToPropertyValue(7, null));
            Assert.Equal(7, DBUtil.ToDbValue(null, 7));
            Assert.Throws<NullReferenceException>(() => DBUtil.Sysdate);
        }

        [Fact]
        public void ProviderGivenWithSetProviderAnswersInstead()
        {
            // The provider is static state, so the finally block must reset it even when an
            // assertion fails, or later tests would see ":".
            DBUtil.SetProvider(new PostgresProvider());
            try
            {
                var et = new EntityTable(typeof(Person), "t_person", "", true);
                Assert.Equal(":", DBUtil.ParametePrefixChar);
                Assert.Equal("||", DBUtil.PlusChar);
                Assert.Equal("now()", DBUtil.Sysdate);
                Assert.Same(NpgsqlFactory.Instance, DBUtil.GetFactoryInstance());
                Assert.Equal(NpgsqlTypes.NpgsqlDbType.Text, DBUtil.GetDbType(typeof(string)));
                Assert.Equal(":id", DBUtil.GetParameter("id", NpgsqlTypes.NpgsqlDbType.Integer).ParameterName);
                Assert.Equal("SELECT * FROM t_person   LIMIT 10", DBUtil.GetSelectSql(et, "", "", 0, 10));
                Assert.Equal("INSERT t_person", DBUtil.GetInsertSql("t_person", "", ""));
                Assert.Equal(" id=:id", DBUtil.GetUpdateLimit(null, et, null));
                Assert.Equal("property 1", DBUtil.ToPropertyValue(1, null));
                Assert.Equal("db 1", DBUtil.ToDbValue(null, 1));
            }
            finally
            {
                DBUtil.SetProvider(null);
            }
            Assert.Equal("@", DBUtil.ParametePrefixChar);
        }

        [Fact]
        public void ProviderNamedInTheSettingIsLoadedFromTheApplicationFolder()
        {
            var config = Path.GetTempFileName();
            // The setting names the provider as "assembly,full type name", where + marks the
            // nested class.
            File.WriteAllText(config, "<configuration><appSettings><add key=\"DBProvider\" " +
                                      "value=\"Security.Tests,Security.Tests.DBUtilTests+PostgresProvider\" /></appSettings></configuration>");
            // ApplicationBase is the test folder so the assembly can be found, and the temporary
            // file becomes the new domain's configuration.
            var setup = new AppDomainSetup {ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = config};
            // Each run is a fresh AppDomain, so DBUtil reads the setting anew: with it the answer
            // is ":", without it the "@" default.
            Isolated.Run(() => Assert.Equal(":", DBUtil.ParametePrefixChar), setup);
            File.WriteAllText(config, "<configuration />");
            Isolated.Run(() => Assert.Equal("@", DBUtil.ParametePrefixChar), setup);
            File.Delete(config);
        }

        [Fact]
        public void AttributesNameTablesAndColumns()
        {
            var et = EntityUtil.GetPropertyColumns(typeof(Person));

            // Mappings are cached per type, so a second call returns the same object.
            Assert.Same(et, EntityUtil.GetPropertyColumns(typeof(Person)));
            Assert.Equal("t_person", et.TableName);
            Assert.Equal("person_id", et.DefaultOrder);
            Assert.True(et.IsTable);
            // Column lookup ignores case: "PERSON_ID" finds the same entry as property ID.
            var id = et.GetByColumn("PERSON_ID");
            Assert.Same(id, et.GetByProperty("ID"));
            // Update = false leaves Insert at its default of true.
            Assert.False(id.Update);
            Assert.True(id.Insert);
            Assert.True(id.UpdateLimit);
            Assert.Equal(SqlDbType.Int, id.DbType);
            var name = et.GetByProperty("Name");
            Assert.Equal("Name", name.ColumnName);
            // A property without an attribute is a plain column named after itself, insertable and
            // updatable but not part of the update limit.
            Assert.True(name.IsColumn && name.Insert && name.Update && !name.UpdateLimit);
            Assert.Equal(SqlDbType.VarChar, name.DbType);
            Assert.False(et.GetByProperty("Note").IsColumn);
            Assert.False(et.GetByProperty("Note").Insert);
            // Get-only Label is left out of the default mapping but included when the second
            // argument is true, in a different mapping object.
            Assert.False(et.ContainsProperty("Label"));
            // A null column name returns null instead of throwing.
            Assert.Null(et.GetByColumn(null));

            var forRead = EntityUtil.GetPropertyColumns(typeof(Person), true);
            Assert.NotSame(et, forRead);
            Assert.True(forRead.ContainsProperty("Label"));

            var view = EntityUtil.GetPropertyColumns(typeof(PersonView));
            Assert.False(view.IsTable);
            Assert.Equal("PersonView", view.TableName);
        }

        [Fact]
        public void UpdateValuesFirstMatchWins()
        {
            // When a name is added twice, lookups return the first value; names match
            // case-sensitively, and a missing name gives null.
            var update = UpdateParameter.Make();
            update.Add("Name", 1);
            update.Add("Name", 2);
            update.Add("Note", null);

            Assert.Equal(1, update.GetValue("Name"));
            Assert.Equal(1, update["Name"].Value);
            Assert.Null(update.GetValue("name"));
            Assert.Null(update["Missing"]);
            Assert.Null(update.GetValue("Note"));
        }
    }
}
