using System.Threading;

namespace XFrame.DB
{
	public class HSFWin : IHSF
	{
		public DBHelper GetDBConnection()
		{
			var connection = Thread.GetData(Thread.GetNamedDataSlot("CURRENT_DB_CONNECTION"));
			return connection as DBHelper;
		}

		public void SetDBConnection(DBHelper connection)
		{
			Thread.SetData(Thread.GetNamedDataSlot("CURRENT_DB_CONNECTION"), connection);
		}

		public void ClearSession()
		{
			var connection = GetDBConnection();
			if (connection != null)
			{
				connection.Close();
				SetDBConnection(null);
			}
		}
	}
}
