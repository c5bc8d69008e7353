/*
 * Provides the shared base for connection-type services. Host, port, type-name and setter members
 * have defaults that return null, 0, an empty string or false, or do nothing, while the core host
 * and credential getters are abstract. GetDescriptors and IsOfType both rely on the private
 * DescriptorInformationCount wrapper. Its constructor maps a ConnectionType to one family reader:
 * group, session tool, credential, data entry, document or contact, with anything else read as a
 * session. That reader gives the family's type and descriptor classes, which are used to resolve a
 * typed service from ServiceContainer. When a Connection has been attached, the reader also gives
 * the connection's own type and subtype from the matching part of the connection.
 */
using System;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using System.Security;

namespace Daldevel.RemoteDesktopManager.Services
{
    public abstract class BaseConnectionTypeService<T, D> : IBaseConnectionTypeService<T, D> where D : IConnectionTypeDescriptor
    {

        #region Properties

        /// <summary>
        /// Builds a new empty array on each read unless a derived service overrides it, so the base
        /// service lists no descriptors.
        /// </summary>
        public virtual IConnectionTypeDescriptor[] Descriptors
        {
            get 
			{
				return new IConnectionTypeDescriptor[0];
			}
        }

        public virtual string ServiceName
        {
            get { return "BaseConnectionService Service"; }
        }

        /// <summary>
        /// Converts the untyped descriptors with LINQ Cast, so an element that is not a D throws
        /// InvalidCastException when the array is built. An empty Descriptors yields an empty D
        /// array.
        /// </summary>
        D[] IBaseConnectionTypeService<T, D>.Descriptors // Explicit interface implementation
        {
            get { return Descriptors.Cast<D>().ToArray();}
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns default(D), which is null when D is a reference type, unless a derived service
        /// looks the descriptor up.
        /// </summary>
        public virtual D Find(T connectionType, string connectionSubType)
        {
            return default(D);
        }

        /// <summary>
        /// Asks another service, not this one, for its descriptors. The family for connectionType
        /// picks the closed generic service type, which ServiceContainer resolves.
        /// </summary>
        public IConnectionTypeDescriptor[] GetDescriptors(ConnectionType connectionType)
        {
            return (GetTypedService(connectionType)).Descriptors;
        }

        public virtual string GetHostExtended(Connection connection)
        {
            return null;
        }

        public virtual string GetHostFull(Connection connection)
        {
            return null;
        }

        public abstract string GetHost(Connection connection);

        public abstract string GetHostDomain(Connection connection, bool resolving = true);

        /// <summary>
        /// Returns 0 when a derived service does not supply a port.
        /// </summary>
        public virtual int GetHostPort(Connection connection)
        {
            return 0;
        }

        public abstract string GetHostPassword(Connection connection, bool resolving = true);

        public abstract string GetHostUserName(Connection connection, bool resolving = true);

        public abstract string GetHostWithPort(Connection connection);

        public virtual string GetTypeName(Connection connection)
        {
            return string.Empty;
        }

        /// <summary>
        /// The family reader is picked by the connectionType argument rather than by
        /// connection.ConnectionType, so the caller chooses which part of the connection is read.
        /// The reader's type and subtype are only read when type is non-null, and a null type gives
        /// false.
        /// </summary>
        public bool IsOfType(ConnectionType connectionType, Connection connection, IConnectionTypeDescriptor type)
        {
            var descriptor = new DescriptorInformationCount(connectionType, connection);

            if (type != null)
                return type.IsOfType(descriptor.ConnectionType, descriptor.ConnectionSubType);

            return false;
        }

        /// <summary>
        /// The family is taken from connection.ConnectionType inside the chained constructor, so
        /// connection must not be null. A null type gives false, as in the overload above.
        /// </summary>
        public bool IsOfType(Connection connection, IConnectionTypeDescriptor type)
        {
            var descriptor = new DescriptorInformationCount(connection);

            if (type != null)
                return type.IsOfType(descriptor.ConnectionType, descriptor.ConnectionSubType);

            return false;
        }

        public virtual void SetHost(Connection connection, string host)
        {
            return;
        }

        public virtual void SetHostDomain(Connection connection, string domain)
        {
            return;
        }

        public virtual void SetHostFull(Connection connection, string host)
        {
            return;
        }

        /// <summary>
        /// The base stores nothing and returns false for both the plain and the SecureString
        /// overloads.
        /// </summary>
        public virtual bool SetHostPassword(Connection connection, string password)
        {
            return false;
        }

        public virtual bool SetHostPassword(Connection connection, SecureString password)
        {
            return false;
        }

        public virtual void SetHostPort(Connection connection, int port)
        {
            return;
        }

        public virtual void SetHostUserName(Connection connection, string userName)
        {
            return;
        }

        public virtual void SetHostWithPort(Connection connection, string host)
        {
            return;
        }

        #region Private Utils

        /// <summary>
        /// Example: ConnectionType.Group gives the group reader, whose type classes are
        /// GroupConnectionType and GroupConnectionTypeDescriptor. MakeGenericType then builds
        /// IBaseConnectionTypeService&lt;GroupConnectionType, GroupConnectionTypeDescriptor&gt;,
        /// which is resolved and cast to the non-generic interface.
        /// </summary>
        private IBaseConnectionTypeService GetTypedService(ConnectionType connectionType)
        {
			// No Connection is attached here. This works because ConnectionTypeType and
			// ConnectionConcreteTypeType return fixed typeof values and never touch Connection.
			var typeInfo = new DescriptorInformationCount(connectionType);
            var type = typeof(IBaseConnectionTypeService<,>).MakeGenericType(typeInfo.ConnectionTypeType, typeInfo.ConnectionConcreteTypeType);
            var service = (IBaseConnectionTypeService)Daldevel.RemoteDesktopManager.ServiceContainer.Resolve(type);

            return service;
        }

        #endregion

        #region Descriptor Information Private classes

        private interface IDescriptorInformation
        {
            string ConnectionSubType { get; }
            Type ConnectionConcreteTypeType { get; }
            object ConnectionType { get; }
            Type ConnectionTypeType { get; }
        }

        /// <summary>
        /// Each subclass reads one family's type and subtype from a different part of Connection.
        /// ConnectionType is returned as object because each family uses a different type for it.
        /// ConnectionSubType and ConnectionType dereference Connection, so they need it set first.
        /// </summary>
        private abstract class DescriptorInformation : IDescriptorInformation
        {

            #region Properties

            public Connection Connection { get; set; }

            public abstract object ConnectionType { get; }
            public abstract Type ConnectionTypeType { get; }

            public abstract string ConnectionSubType { get; }
            public abstract Type ConnectionConcreteTypeType { get; }

            #endregion
        }

        /// <summary>
        /// Picks the family reader once, in the constructor, and forwards all four members to it.
        /// </summary>
        private class DescriptorInformationCount : IDescriptorInformation
        {
            /// <summary>
            /// Assigned in every branch of the type-only constructor, which the other two
            /// constructors chain to first.
            /// </summary>
            private DescriptorInformation information;

            #region Constructors

            /// <summary>
            /// The chained constructor runs first and creates the reader, so information exists
            /// before Connection is set on it.
            /// </summary>
            public DescriptorInformationCount(Connection connection) : this(connection.ConnectionType)
            {
                this.information.Connection = connection;
            }

            public DescriptorInformationCount(ConnectionType connectionType)
            {
                // Only six values get their own reader. Every other ConnectionType value falls to
                // default and is read as a session.
                switch (connectionType)
                {
                    case Daldevel.RemoteDesktopManager.ConnectionType.Group:
                        this.information = new DescriptorInformationGroup();
                        break;
                    case Daldevel.RemoteDesktopManager.ConnectionType.SessionTool:
                        this.information = new DescriptorInformationSessionTool();
                        break;
                    case Daldevel.RemoteDesktopManager.ConnectionType.Credential:
                        this.information = new DescriptorInformationCredential();
                        break;
                    case Daldevel.RemoteDesktopManager.ConnectionType.DataEntry:
                        this.information = new DescriptorInformationDataEntry();
                        break;
                    case Daldevel.RemoteDesktopManager.ConnectionType.Document:
                        this.information = new DescriptorInformationDocument();
                        break;
                    case Daldevel.RemoteDesktopManager.ConnectionType.Contact:
                        this.information = new DescriptorInformationContact();
                        break;
                    default:
                        this.information = new DescriptorInformationSession();
                        break;
                }
            }

            /// <summary>
            /// Attaches the connection to the reader chosen from the connectionType argument, even
            /// when it differs from connection.ConnectionType.
            /// </summary>
            public DescriptorInformationCount(ConnectionType connectionType, Connection connection) : this(connectionType)
            {
                this.information.Connection = connection;
            }
            #endregion

            #region Properties	

            public string ConnectionSubType
            {
                get { return this.information.ConnectionSubType; }
            }

            public Type ConnectionConcreteTypeType
            {
                get { return this.information.ConnectionConcreteTypeType; }
            }

            public object ConnectionType
            {
                get { return this.information.ConnectionType; }
            }

            public Type ConnectionTypeType
            {
                get { return this.information.ConnectionTypeType; }
            }

            #endregion
        }

        /// <summary>
        /// Reads type and subtype straight from the connection's own ConnectionType and
        /// ConnectionSubType.
        /// </summary>
        private class DescriptorInformationSession : DescriptorInformation
        {

            #region Properties	

            public override string ConnectionSubType
            {
                get { return Connection.ConnectionSubType; }
            }

            public override Type ConnectionConcreteTypeType
            {
                get { return typeof(ConnectionTypeDescriptor); }
            }

            public override object ConnectionType
            {
                get { return Connection.ConnectionType; }
            }

            public override Type ConnectionTypeType
            {
                get { return typeof(ConnectionType); }
            }

            #endregion
        }

        /// <summary>
        /// Reads from the connection's GroupDetails, using GroupType as the type.
        /// </summary>
        private class DescriptorInformationGroup : DescriptorInformation
        {

            #region Properties	

            public override string ConnectionSubType
            {
                get { return Connection.GroupDetails.ConnectionSubType; }
            }

            public override Type ConnectionConcreteTypeType
            {
                get { return typeof(GroupConnectionTypeDescriptor); }
            }

            public override object ConnectionType
            {
                get { return Connection.GroupDetails.GroupType; }
            }

            public override Type ConnectionTypeType
            {
                get { return typeof(GroupConnectionType); }
            }

            #endregion
        }

        /// <summary>
        /// Reads type and subtype from the connection's Tools.
        /// </summary>
        private class DescriptorInformationSessionTool : DescriptorInformation
        {

            #region Properties	

            public override string ConnectionSubType
            {
                get { return Connection.Tools.ConnectionSubType; }
            }

            public override Type ConnectionConcreteTypeType
            {
                get { return typeof(SessionToolConnectionTypeDescriptor); }
            }

            public override object ConnectionType
            {
                get { return Connection.Tools.ConnectionType; }
            }

            public override Type ConnectionTypeType
            {
                get { return typeof(SessionToolConnectionType); }
            }

            #endregion
        }

        /// <summary>
        /// Reads from the connection's Credentials, using CredentialType as the type.
        /// </summary>
        private class DescriptorInformationCredential : DescriptorInformation
        {

            #region Properties	

            public override string ConnectionSubType
            {
                get { return Connection.Credentials.ConnectionSubType; }
            }

            public override Type ConnectionConcreteTypeType
            {
                get { return typeof(CredentialResolverConnectionTypeDescriptor); }
            }

            public override object ConnectionType
            {
                get { return Connection.Credentials.CredentialType; }
            }

            public override Type ConnectionTypeType
            {
                get { return typeof(CredentialResolverConnectionType); }
            }

            #endregion
        }

        /// <summary>
        /// Reads from the connection's Document, using DocumentType as the type.
        /// </summary>
        private class DescriptorInformationDocument : DescriptorInformation
        {
            public override string ConnectionSubType
            {
                get { return Connection.Document.ConnectionSubType; }
            }

            public override Type ConnectionConcreteTypeType
            {
                get { return typeof(DocumentTypeDescriptor); }
            }

            public override object ConnectionType
            {
                get { return Connection.Document.DocumentType; }
            }

            public override Type ConnectionTypeType
            {
                get { return typeof(DocumentConnectionType); }
            }
        }

        /// <summary>
        /// Reads from the connection's MetaInformation, using ContactType as the type.
        /// </summary>
        private class DescriptorInformationContact : DescriptorInformation
        {
            public override string ConnectionSubType
            {
                get { return Connection.MetaInformation.ConnectionSubType; }
            }

            public override Type ConnectionConcreteTypeType
            {
                get { return typeof(ContactTypeDescriptor); }
            }

            public override object ConnectionType
            {
                get { return Connection.MetaInformation.ContactType; }
            }

            public override Type ConnectionTypeType
            {
                get { return typeof(ContactConnectionType); }
            }
        }

        /// <summary>
        /// Unlike the other readers, it gets type and subtype by calling CommonConnectionType and
        /// CommonConnectionSubType on the connection's DataEntry rather than reading properties.
        /// </summary>
        private class DescriptorInformationDataEntry : DescriptorInformation
        {

            #region Properties	

            public override string ConnectionSubType
            {
                get { return Connection.DataEntry.CommonConnectionSubType(); }
            }

            public override Type ConnectionConcreteTypeType
            {
                get { return typeof(DataEntryConnectionTypeDescriptor); }
            }

            public override object ConnectionType
            {
                get { return Connection.DataEntry.CommonConnectionType(); }
            }

            public override Type ConnectionTypeType
            {
                get { return typeof(DataEntryConnectionType); }
            }

            #endregion
        }

        #endregion

        #endregion
    }
}
