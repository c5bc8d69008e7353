namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// Parameter names of the MySQL statements in <see cref="Queries"/>.
    /// </summary>
    public static class DataTableConstant
    {
        public const string ID = "ID";

        public static class Attachment
        {
            public const string Type = "Type";
        }
    }
}
