namespace XFrame.DB
{
    /// <summary>
    /// 数据库类别
    /// </summary>
    public enum DbProvider
    {
        MsSql,
        Odbc,
        OleDb
    }
}
