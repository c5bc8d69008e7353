using Daldevel.RemoteDesktopManager.Business.VPNOpeners;

namespace Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors
{
    /// <summary>
    /// A VPN type that opens another entry of the data source, which holds its own credentials.
    /// </summary>
    public abstract class EntryVPNTypeDescriptor : DeviceVPNTypeDescriptor
    {
        private EntryVPNOpener opener;

        public override bool SupportCredentials => false;

        protected virtual string LinkedEntryID(VPNConnection vpn)
        {
            return vpn.ExistingSessionID;
        }

        public override VPNOpener CreateOpener()
        {
            return opener ?? (opener = new EntryVPNOpener(Application, ApplicationSubType, LinkedEntryID));
        }

        public override bool IsOpened(Connection connection)
        {
            return opener != null && opener.IsOpened(connection);
        }

        public override OpenedConnection[] GetOpenedConnections()
        {
            return opener?.GetOpenedConnections();
        }
    }
}
