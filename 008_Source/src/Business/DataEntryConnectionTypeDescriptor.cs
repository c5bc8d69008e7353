namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Describes one kind of data entry and the values of it that can be copied to the clipboard.
    /// </summary>
    public abstract class DataEntryConnectionTypeDescriptor : BaseConnectionTypeDescriptor
    {
        public abstract DataEntryConnectionType ConnectionType { get; }

        public override object TypeValue
        {
            get { return ConnectionType; }
        }

        public override string SubType
        {
            get { return string.Empty; }
        }

        public virtual ConnectionCustomAction[] ClipboardCustomActions
        {
            get { return new ConnectionCustomAction[0]; }
        }
    }
}
