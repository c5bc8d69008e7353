using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Describes one kind of contact entry: its contact type and sub-type.
    /// </summary>
    public abstract class ContactTypeDescriptor : IConnectionTypeDescriptor
    {
        public abstract ContactConnectionType ConnectionType { get; }

        public virtual string SubType
        {
            get { return string.Empty; }
        }

        public object TypeValue
        {
            get { return ConnectionType; }
        }

        public string[] ConnectionSubTypeValues
        {
            get { return new[] { SubType }; }
        }

        public bool IsOfType(object type, string subType)
        {
            return type is ContactConnectionType && (ContactConnectionType)type == ConnectionType
                && StringUtils.NullToEmpty(subType).ToUpper() == StringUtils.NullToEmpty(SubType).ToUpper();
        }
    }
}
