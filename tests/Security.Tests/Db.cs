using System.Configuration;
using Npgsql;
using XFrame.DB;

namespace Security.Tests
{
    /// <summary>
    /// The PostgreSQL database that the README's setup starts.
    /// </summary>
    static class Db
    {
        public static DBHelper Create()
        {
            return new DBHelper(NpgsqlFactory.Instance, ConfigurationManager.ConnectionStrings["XFrame"].ConnectionString);
        }
    }
}
