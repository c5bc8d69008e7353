namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Describes one kind of credential entry and makes the resolver that reads its credentials.
    /// </summary>
    public abstract class CredentialResolverConnectionTypeDescriptor : BaseConnectionTypeDescriptor
    {
        public abstract CredentialResolverConnectionType ConnectionType { get; }

        public override object TypeValue
        {
            get { return ConnectionType; }
        }

        /// <summary>
        /// The resolver for credentials of this kind, or null when they can't be resolved here.
        /// </summary>
        public virtual CredentialResolver CreateResolver(CredentialsConnection credentials)
        {
            return null;
        }

        public virtual bool SupportCredentialDynamicValue(Connection connection)
        {
            return false;
        }

        public virtual CredentialDynamicParameterBrowseResult BrowseDynamicValue(Connection connection, Connection credentialConnection, string fieldName, string currentValue)
        {
            return null;
        }

        /// <summary>
        /// The number of rows the credential entry takes in a CSV export.
        /// </summary>
        public virtual int GetCsvRowCount(Connection connection)
        {
            return 1;
        }
    }
}
