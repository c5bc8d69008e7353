namespace Daldevel.RemoteDesktopManager.Business
{
    public class DataEntryWebConnectionTypeDescriptor : DataEntryConnectionTypeDescriptor
    {
        public override DataEntryConnectionType ConnectionType
        {
            get { return DataEntryConnectionType.Web; }
        }

        public override string Name
        {
            get { return "Web"; }
        }

        public override ConnectionCustomAction[] ClipboardCustomActions
        {
            get
            {
                return new[]
                {
                    new ConnectionCustomAction("User name", c => c.DataEntry.WebUserName),
                    new ConnectionCustomAction("Domain", c => c.DataEntry.WebDomain),
                    new ConnectionCustomAction("Password", c => c.DataEntry.WebPassword)
                };
            }
        }
    }
}
