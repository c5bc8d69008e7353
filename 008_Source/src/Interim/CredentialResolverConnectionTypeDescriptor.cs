using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// An entry type of the CredentialResolverConnectionType family (Business/CredentialResolverConnectionTypeDescriptor.cs holds the full descriptor).
    /// </summary>
    public class CredentialResolverConnectionTypeDescriptor : IConnectionTypeDescriptor
    {
        public CredentialResolverConnectionTypeDescriptor(CredentialResolverConnectionType connectionType, string name)
        {
            ConnectionType = connectionType;
            Name = name;
        }

        public CredentialResolverConnectionType ConnectionType { get; }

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
