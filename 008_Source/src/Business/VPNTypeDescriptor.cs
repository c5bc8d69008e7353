namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Describes one VPN application and where an entry keeps the credentials for it.
    /// </summary>
    public abstract class VPNTypeDescriptor : BaseConnectionTypeDescriptor
    {
        public abstract VPNApplication Application { get; }

        public override object TypeValue
        {
            get { return Application; }
        }

        public abstract void SetUserName(Connection connection, string userName);

        public abstract void SetDomain(Connection connection, string domain);

        public abstract void SetPassword(Connection connection, string password);

        public Core.Graphics.IImage LargeImage => DefaultLargeImage;

        public Core.Graphics.IImage SmallImage => DefaultSmallImage;

        public virtual string ApplicationSubType => SubType;

        public virtual bool SupportCredentials => false;

        public virtual bool SupportDynamicPort => false;

        /// <summary>
        /// The opener that connects and disconnects VPNs of this type; none when the type opens nothing itself.
        /// </summary>
        public virtual VPNOpeners.VPNOpener CreateOpener()
        {
            return null;
        }

        public virtual bool IsOpened(Connection connection)
        {
            return false;
        }

        public virtual OpenedConnection[] GetOpenedConnections()
        {
            return null;
        }

        /// <summary>
        /// Points the VPN at the local port chosen for it; the types that support no dynamic port keep none.
        /// </summary>
        public virtual void SetDynamicPort(Connection connection, int port)
        {
        }
    }
}
