/*
 * Integration tests of DBHelper against the PostgreSQL database named by the XFrame connection
 * string. They cover parameterised reads and writes, and the empty results and logged errors that
 * bad SQL gives instead of exceptions. They also cover provider choice, transactions, calls by
 * function name, schema queries and pool clearing. Finally they check the per-thread sharing done
 * by BaseDAO and the per-request storage done by HSFWeb. Tables carry a per-test prefix (d1_, d2_,
 * ...) so tests do not see each other's rows, and the assembly turns off parallel runs.
 */
using System.Data;
using System.Data.Odbc;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Threading;
using System.Web;
using XFrame.DB;
using Xunit;

namespace Security.Tests
{
    public class DBHelperTests
    {
        /// <summary>
        /// xUnit builds a new class instance for every test, so each test gets a fresh helper with
        /// an empty error log; the EMessages counts asserted below rely on that.
        /// </summary>
        private readonly DBHelper _db = Db.Create();

        /// <summary>
        /// Drops and recreates the table so reruns start empty, and returns the shared helper.
        /// </summary>
        private DBHelper CreateTable(string name)
        {
            _db.Execute("DROP TABLE IF EXISTS " + name);
            _db.Execute("CREATE TABLE " + name + " (id INT PRIMARY KEY, name VARCHAR(20))");
            return _db;
        }

        /// <summary>
        /// Returns Execute's affected-row count: 1 for a successful insert, -1 when the statement
        /// fails.
        /// </summary>
        private int Insert(string table, int id, string name)
        {
            return _db.Execute("INSERT INTO " + table + " (id, name) VALUES (@id, @name)",
                               _db.CreateParameters("@").Push("id", id).Push("name", name).ToArray());
        }

        [Fact]
        public void RowsWrittenWithParametersComeBack()
        {
            CreateTable("d1_item");
            Assert.Equal(1, Insert("d1_item", 1, "one"));
            Insert("d1_item", 2, "two");

            var byId = _db.CreateParameters("@").Push("id", 2);
            Assert.Equal("two", _db.ExecuteString("SELECT name FROM d1_item WHERE id = @id", byId.ToArray()));
            // The builder can be read back by plain name without the "@" prefix, and an unknown
            // name gives null instead of throwing.
            Assert.Equal(2, byId.GetValue("id"));
            Assert.Null(byId.GetValue("name"));
            // PostgreSQL's count(*) is bigint, so the scalar comes back as a long, hence 2L.
            Assert.Equal(2L, _db.ExecuteScalar("SELECT count(*) FROM d1_item"));
            var table = _db.ExecuteDataTable("SELECT id, name FROM d1_item ORDER BY id");
            Assert.Equal(new object[] {"one", "two"}, table.Rows.Cast<DataRow>().Select(r => r["name"]).ToArray());
            Assert.Single(_db.ExecuteDataSet("SELECT * FROM d1_item").Tables);
            using (var reader = _db.ExecuteReader("SELECT name FROM d1_item WHERE id = 1"))
            {
                Assert.True(reader.Read());
                Assert.Equal("one", reader.GetString(0));
            }
            // Close reports true when no transaction is open, and TestConnect still succeeds on
            // the same helper afterwards.
            Assert.True(_db.Close());
            Assert.True(_db.TestConnect());
        }

        [Fact]
        public void BadSqlGivesEmptyResultsAndLogs()
        {
            // None of the six calls throws: each returns its empty value (-1, empty table, empty
            // set, null, empty string, null reader) and logs one message, hence the count of 6
            // below.
            Assert.Equal(-1, _db.Execute("SELEC nothing"));
            Assert.Equal(0, _db.ExecuteDataTable("SELEC nothing").Rows.Count);
            Assert.Empty(_db.ExecuteDataSet("SELEC nothing").Tables);
            Assert.Null(_db.ExecuteScalar("SELEC nothing"));
            Assert.Equal(string.Empty, _db.ExecuteString("SELEC nothing"));
            Assert.Null(_db.ExecuteReader("SELEC nothing"));
            Assert.Equal(6, _db.Logger.EMessages.Count);
            Assert.Contains("SELEC", _db.Logger.EMessages.ToString());

            // Port 1 has no server, so Open returns false and logs exactly one message.
            var unreachable = new DBHelper(Npgsql.NpgsqlFactory.Instance, "Host=localhost;Port=1;Username=x;Password=x");
            Assert.False(unreachable.Open());
            Assert.Single(unreachable.Logger.EMessages);
        }

        [Fact]
        public void ConstructorPicksTheProviderFromTheConnectionString()
        {
            // With no factory given, the connection string decides: a Provider keyword selects OLE
            // DB, a Driver keyword ODBC, anything else SqlClient; the DbProvider overloads select
            // directly.
            Assert.Same(OleDbFactory.Instance, new DBHelper("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=a.mdb;").Factory);
            Assert.Same(OdbcFactory.Instance, new DBHelper("Driver={SQL Server};Server=x;").Factory);
            Assert.Same(SqlClientFactory.Instance, new DBHelper("Server=x;Database=y;").Factory);
            Assert.Same(OdbcFactory.Instance, new DBHelper(DbProvider.Odbc, "").Factory);
            Assert.Same(OleDbFactory.Instance, new DBHelper(DbProvider.OleDb, "").Factory);
            Assert.Same(SqlClientFactory.Instance, new DBHelper(DbProvider.MsSql, "").Factory);
        }

        [Fact]
        public void RolledBackInsertIsGoneAndCommittedOneStays()
        {
            CreateTable("d2_item");
            Assert.True(_db.TransactionStart());
            Insert("d2_item", 1, "rolled back");
            Assert.True(_db.TransactionRollback());
            Assert.True(_db.TransactionStart());
            Insert("d2_item", 2, "committed");
            Assert.True(_db.TransactionCommit());

            // A second helper on its own connection sees only the committed row, which shows that
            // the rollback removed row 1.
            Assert.Equal("committed", Db.Create().ExecuteString("SELECT string_agg(name, ',') FROM d2_item"));
            // The deferred unique constraint accepts the duplicate rows and is only checked when
            // the transaction ends, so Close with this transaction still open is expected to
            // report failure.
            _db.Execute("CREATE TEMP TABLE d2_unique (id INT UNIQUE DEFERRABLE INITIALLY DEFERRED)");
            Assert.True(_db.TransactionStart());
            _db.Execute("INSERT INTO d2_unique VALUES (1), (1)");
            Assert.False(_db.Close());
        }

        [Fact]
        public void FunctionCalledByNameReturnsItsResult()
        {
            _db.Execute("CREATE OR REPLACE FUNCTION d3_add(a INT, b INT) RETURNS INT AS 'SELECT a + b' LANGUAGE sql");

            // The prefix is empty because the function is called by name with parameters bound by
            // name; 2 + 3 gives 5.
            Assert.Equal(5, _db.ExecuteScalarByPRC("d3_add", _db.CreateParameters("").Push("a", 2).Push("b", 3).ToArray()));
            var set = _db.ExecuteDataSetByPRC("d3_add", _db.CreateParameters("").Push("a", 4).Push("b", 5).ToArray());
            Assert.Equal(9, set.Tables[0].Rows[0][0]);
            _db.ExecuteStoreProcudure("d3_add", _db.CreateParameters("").Push("a", 1).Push("b", 1).ToArray());
            Assert.Empty(_db.Logger.EMessages);
            // A missing function returns -1 and logs one error, after the successful calls above
            // logged none.
            Assert.Equal(-1, _db.ExecuteStoreProcudure("d3_missing"));
            Assert.Single(_db.Logger.EMessages);
        }

        [Fact]
        public void SchemaListsTheTableAndItsColumns()
        {
            CreateTable("d4_item");

            // A fresh helper on another connection lists the new table, while asking only for the
            // VIEW type leaves it out.
            Assert.Contains(Db.Create().GetTables().Rows.Cast<DataRow>(), r => "d4_item".Equals(r["table_name"]));
            Assert.DoesNotContain(_db.GetTables("VIEW").Rows.Cast<DataRow>(), r => "d4_item".Equals(r["table_name"]));
            var columns = _db.GetColumns("d4_item").Rows.Cast<DataRow>().Select(r => r["column_name"]).ToArray();
            Assert.Equal(new object[] {"id", "name"}, columns);
            Assert.NotEmpty(_db.GetIndexes("d4_item").Rows);
            Assert.NotEmpty(_db.GetMetaDatas().Rows);
            Assert.NotNull(_db.GetForeignKeys("d4_item"));
            Assert.NotNull(_db.GetPrimaryKeys("d4_item"));

            // An unknown schema collection yields an empty table and a logged error instead of an
            // exception.
            Assert.Empty(_db.GetSchema("NoSuchCollection", null).Rows);
            Assert.NotEmpty(_db.Logger.EMessages);
        }

        [Fact]
        public void ClearPoolNeedsAProviderThatHasIt()
        {
            // The Npgsql factory can clear pools; the ODBC helper cannot, so it returns false and
            // logs this exact text.
            Assert.True(_db.ClearPool());

            var odbc = new DBHelper(DbProvider.Odbc, "");
            Assert.False(odbc.ClearPool());
            Assert.Equal("Factory not support clea pool ", odbc.Logger.EMessages.ToString());
        }

        /// <summary>
        /// Smallest possible DAO: BaseDAO gets its helper only through InitializeDB.
        /// </summary>
        private class NumberDAO : BaseDAO
        {
            protected override DBHelper InitializeDB()
            {
                return Db.Create();
            }
        }

        [Fact]
        public void DaosShareOneConnectionPerThreadAndRunConfiguredSql()
        {
            var dao = new NumberDAO();
            // Two DAOs on one thread get the same helper object, while a DAO created on another
            // thread gets a different one.
            Assert.Same(dao.DB, new NumberDAO().DB);
            DBHelper other = null;
            var thread = new Thread(() => other = new NumberDAO().DB);
            thread.Start();
            thread.Join();
            Assert.NotNull(other);
            Assert.NotSame(dao.DB, other);

            dao.DB.Execute("DROP TABLE IF EXISTS dao_number");
            dao.DB.Execute("CREATE TABLE dao_number (n INT)");
            Assert.True(dao.TransactionStart());
            dao.DB.Execute("INSERT INTO dao_number VALUES (1)");
            Assert.True(dao.TransactionCommit());
            // "CountNumbers" must be defined in the test configuration as a query counting
            // dao_number rows; after the committed insert it yields 1 as a long in all three
            // result forms.
            Assert.Equal(1L, dao.ExecuteScalarByConfigKey("CountNumbers", null));
            Assert.Equal(1L, dao.ExecuteDataTableByConfigKey("CountNumbers", null).Rows[0][0]);
            Assert.Equal(1L, dao.ExecuteDataSetByConfigKey("CountNumbers", null).Tables[0].Rows[0][0]);

            // Emptying the log first makes the four missing-key failures below the only messages.
            dao.ClearLogger();
            Assert.Equal(-1, dao.ExecuteByConfigKey("NoSuchKey", null));
            Assert.Equal(-1, dao.ExecuteScalarByConfigKey("NoSuchKey", null));
            Assert.Null(dao.ExecuteDataTableByConfigKey("NoSuchKey", null));
            Assert.Null(dao.ExecuteDataSetByConfigKey("NoSuchKey", null));
            Assert.Equal(4, dao.Logger.EMessages.Count);
            Assert.Equal("指定Key的Sql脚本没配置", dao.Logger.EMessages.First().ToString());
            // CloseDB closes the current helper's connection, the next DB read builds a new
            // helper, and a second CloseDB must not throw.
            var closed = dao.DB;
            dao.CloseDB();
            Assert.Equal(ConnectionState.Closed, closed.Connection.State);
            Assert.NotSame(closed, dao.DB);
            dao.CloseDB();
        }

        [Fact]
        public void WebSessionKeepsOneConnectionPerRequest()
        {
            // HttpContext is set inside a separate AppDomain through Isolated, so the other tests
            // keep reading their own configuration.
            Isolated.Run(() =>
                         {
                             var db = Db.Create();
                             // A bare request context gives HSFWeb a place to keep the helper, and
                             // nothing is stored before SetDBConnection.
                             HttpContext.Current = new HttpContext(new HttpRequest("", "http://localhost/", ""), new HttpResponse(new StringWriter()));
                             var hsf = new HSFWeb();
                             Assert.Null(hsf.GetDBConnection());
                             hsf.SetDBConnection(db);
                             Assert.Same(db, hsf.GetDBConnection());
                             db.Open();

                             // ClearSession both forgets the stored helper and closes its open
                             // connection.
                             hsf.ClearSession();
                             Assert.Null(hsf.GetDBConnection());
                             Assert.Equal(ConnectionState.Closed, db.Connection.State);
                         });
        }
    }
}
