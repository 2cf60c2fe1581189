/*
 * Contract for storing, fetching and clearing the DBHelper connection kept for a session.
 */
namespace XFrame.DB
{
    /// <summary>
    /// 会话中保持的数据连接
    /// </summary>
    public interface IHSF
    {
        DBHelper GetDBConnection();

        void SetDBConnection(DBHelper connection);

        void ClearSession();
    }
}
