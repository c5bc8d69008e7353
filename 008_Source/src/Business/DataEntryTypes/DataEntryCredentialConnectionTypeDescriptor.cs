namespace Daldevel.RemoteDesktopManager.Business
{
    public class DataEntryCredentialConnectionTypeDescriptor : DataEntryConnectionTypeDescriptor
    {
        public override DataEntryConnectionType ConnectionType
        {
            get { return DataEntryConnectionType.Credential; }
        }

        public override string Name
        {
            get { return "Credential"; }
        }

        public override ConnectionCustomAction[] ClipboardCustomActions
        {
            get
            {
                return new[]
                {
                    new ConnectionCustomAction("User name", c => c.DataEntry.UserName),
                    new ConnectionCustomAction("Domain", c => c.DataEntry.Domain),
                    new ConnectionCustomAction("Password", c => c.DataEntry.Password)
                };
            }
        }
    }
}
