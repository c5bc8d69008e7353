using System;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business.VPNOpeners
{
    /// <summary>
    /// Opens another entry of the data source as the VPN of an entry (an existing session or gateway): the VPN is up
    /// once that entry opened.
    /// </summary>
    public class EntryVPNOpener : DeviceVPNOpener
    {
        private readonly Func<VPNConnection, string> linkedEntryID;

        public EntryVPNOpener(VPNApplication application, string applicationSubType, Func<VPNConnection, string> linkedEntryID)
            : base(application, applicationSubType)
        {
            this.linkedEntryID = linkedEntryID;
        }

        public override VpnResult Open(Connection connection)
        {
            var linked = ConnectionManager.FindConnection(linkedEntryID(connection.VPN));
            if (linked == null || linked.ID == connection.ID)
            {
                return new VpnResult { Application = Application, ApplicationSubType = ApplicationSubType, Owner = connection, VPNConnection = connection };
            }

            if (!IsOpened(connection) && ConnectionManager.OpenConnection(linked, OpenConnectionMode.Default) == null)
            {
                return new VpnResult { Application = Application, ApplicationSubType = ApplicationSubType, Name = linked.Name, Owner = connection, VPNConnection = connection };
            }

            return base.Open(connection);
        }
    }
}
