namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A data-source system message the user chose not to see again: the data source's DBID and the message's hash.
    /// </summary>
    public class IgnoredSystemMessageInfo
    {
        public IgnoredSystemMessageInfo()
        {
        }

        public IgnoredSystemMessageInfo(string dbid)
        {
            DBID = dbid;
        }

        public string DBID { get; set; }

        public string Message { get; set; }
    }
}
