/*
 * Keeps one DBHelper per thread in a named thread data slot, so each thread sees only the
 * connection it stored. ClearSession closes that connection and then empties the slot.
 */
using System.Threading;

namespace XFrame.DB
{
	public class HSFWin : IHSF
	{
		public DBHelper GetDBConnection()
		{
			var connection = Thread.GetData(Thread.GetNamedDataSlot(DBHelper.CONNECTION_LASTING_KEY));
			return connection as DBHelper;
		}

		public void SetDBConnection(DBHelper connection)
		{
			Thread.SetData(Thread.GetNamedDataSlot(DBHelper.CONNECTION_LASTING_KEY), connection);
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
