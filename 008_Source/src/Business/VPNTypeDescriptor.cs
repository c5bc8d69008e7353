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
    }
}
