/*
 * Implements IHSF by keeping one DBHelper per web request in HttpContext.Current.Items under
 * DBHelper.CONNECTION_LASTING_KEY, so each call needs a current HTTP request.
 */
using System.Web;

namespace XFrame.DB
{
    /// <summary>
    /// 在当前 Web 请求中保持数据连接
    /// </summary>
    public class HSFWeb : IHSF
    {
        public DBHelper GetDBConnection()
        {
            // The as cast yields null when nothing, or something other than a DBHelper, is stored
            // under the key.
            return HttpContext.Current.Items[DBHelper.CONNECTION_LASTING_KEY] as DBHelper;
        }

        public void SetDBConnection(DBHelper connection)
        {
            HttpContext.Current.Items[DBHelper.CONNECTION_LASTING_KEY] = connection;
        }

        public void ClearSession()
        {
            // With nothing stored this does nothing; otherwise the connection is closed before its
            // entry is removed.
            var connection = GetDBConnection();
            if (connection != null)
            {
                connection.Close();
                HttpContext.Current.Items.Remove(DBHelper.CONNECTION_LASTING_KEY);
            }
        }
    }
}
