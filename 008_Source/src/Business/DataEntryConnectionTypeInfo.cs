namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// One of the kinds a data entry is of.
    /// </summary>
    public class DataEntryConnectionTypeInfo
    {
        public DataEntryConnectionTypeInfo()
        {
        }

        public DataEntryConnectionTypeInfo(DataEntryConnectionType dataEntryConnectionType, string subConnectionType)
        {
            DataEntryConnectionType = dataEntryConnectionType;
            SubConnectionType = subConnectionType;
        }

        public DataEntryConnectionType DataEntryConnectionType { get; set; }

        public string SubConnectionType { get; set; }
    }
}
