/*
 * Example run against PostgreSQL through the XFrame connection string: it recreates a small table,
 * inserts two rows with "@"-prefixed parameters, reads them back ordered by id, prints the
 * DataTable as JSON and closes the connection.
 */
using System;
using System.Configuration;
using Npgsql;
using XFrame.DB;
using XFrame.Json;

namespace XFrame.Example
{
    static class Program
    {
        static void Main()
        {
            var db = new DBHelper(NpgsqlFactory.Instance, ConfigurationManager.ConnectionStrings["XFrame"].ConnectionString);

            db.Execute("DROP TABLE IF EXISTS example_person");
            db.Execute("CREATE TABLE example_person (id INT PRIMARY KEY, name VARCHAR(50))");
            // Each Push returns the builder, so names and values chain before ToArray hands them
            // to Execute.
            db.Execute("INSERT INTO example_person (id, name) VALUES (@id, @name)",
                       db.CreateParameters("@").Push("id", 1).Push("name", "Alice").ToArray());
            db.Execute("INSERT INTO example_person (id, name) VALUES (@id, @name)",
                       db.CreateParameters("@").Push("id", 2).Push("name", "Bob").ToArray());

            var table = db.ExecuteDataTable("SELECT id, name FROM example_person ORDER BY id");
            Console.WriteLine(JsonUtil.ObjectToJson(table));
            db.Close();
        }
    }
}
