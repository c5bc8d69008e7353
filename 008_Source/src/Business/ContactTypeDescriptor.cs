namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Describes one kind of contact entry.
    /// </summary>
    public abstract class ContactTypeDescriptor : BaseConnectionTypeDescriptor
    {
        public abstract ContactConnectionType ConnectionType { get; }

        public override object TypeValue
        {
            get { return ConnectionType; }
        }
    }
}
