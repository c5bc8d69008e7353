using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// An entry type of the ConnectionType family (Business/ConnectionTypeDescriptor.cs holds the full descriptor).
    /// </summary>
    public class ConnectionTypeDescriptor : IConnectionTypeDescriptor
    {
        public ConnectionTypeDescriptor(ConnectionType connectionType, string name)
        {
            ConnectionType = connectionType;
            Name = name;
        }

        public ConnectionType ConnectionType { get; }

        public string Name { get; }

        public string TypeID => ConnectionType.ToString();

        public bool IsSupported => true;

        public object TypeValue => ConnectionType;

        public string SubType => string.Empty;

        public string[] ConnectionSubTypeValues => new string[0];

        public bool SupportPrivateKey => false;

        public bool IsOfType(object type, string subType)
        {
            return Equals(type, ConnectionType);
        }

        public void PreparePrivateKey(Connection connection)
        {
        }
    }
}
