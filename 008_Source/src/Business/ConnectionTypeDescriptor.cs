using System;
using RemoteDesktopManager.AddOn;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A session entry type: where its host, port and credentials are kept in an entry, and what it supports.
    /// The host is the entry's Host (a whole address for the types whose host is a URL), the port its HostPort
    /// (the type's default port when none is set), the credentials its HostUserName, HostDomain and HostPassword.
    /// </summary>
    public abstract class ConnectionTypeDescriptor : BaseConnectionTypeDescriptor
    {
        public abstract ConnectionType ConnectionType { get; }

        public override object TypeValue => ConnectionType;

        public virtual int DefaultPort => 0;

        public virtual bool HostIsUrl => false;

        public virtual ConnectionCategory ConnectionCategory => ConnectionCategory.None;

        public virtual string DefaultOS => string.Empty;

        public virtual IOpenedProcessAction[] OpenedProcessActions => new IOpenedProcessAction[0];

        public virtual ISessionAction[] SessionActions => new ISessionAction[0];

        public virtual bool SupportCredentials => true;

        /// <summary>
        /// Called when the application's language changes, for the type to translate its own texts again.
        /// </summary>
        public virtual void CultureChanged()
        {
        }

        public virtual bool SupportOpen => true;

        public virtual bool SupportPing => DefaultPort > 0;

        public virtual bool SupportAfterDisconnectEvent => false;

        public virtual bool SupportBatchEdit => false;

        public virtual bool SupportConnectionOverrides => false;

        public virtual bool SupportConnectionString => false;

        public virtual bool SupportConsole => false;

        public virtual bool SupportCredentialRepository => SupportCredentials;

        public virtual bool SupportCustomOpen => false;

        public virtual bool SupportDualMonitor => false;

        public virtual bool SupportEmbedded => false;

        public virtual bool SupportExternal => false;

        public virtual bool SupportFullscreen => false;

        public virtual bool SupportLogoff => false;

        public virtual bool SupportNetworkScan => false;

        public virtual bool SupportNoConsole => false;

        public virtual bool SupportNoCredentialLogon => false;

        public virtual bool SupportParentHypervisorHost => false;

        public virtual bool SupportPreConnect => false;

        public virtual bool SupportReconnectEmbedded => false;

        public virtual bool SupportUserSettings => false;

        public virtual ConnectionLogCloseMode SupportLogCloseEmbedded => ConnectionLogCloseMode.None;

        public virtual ConnectionLogCloseMode SupportLogCloseExternal => ConnectionLogCloseMode.None;

        public virtual void AfterConnect(Connection connection)
        {
        }

        public virtual BaseConnectionOverride CreateConnectionOverride()
        {
            return new BaseConnectionOverride();
        }

        public virtual bool PrepareCustomOpen(Connection connection)
        {
            return true;
        }

        public virtual bool SupportEmbeddedInSubMode(int subMode)
        {
            return false;
        }

        public virtual bool SupportExternalInSubMode(int subMode)
        {
            return false;
        }

        public virtual bool SupportLinkableVPN(Connection connection)
        {
            return false;
        }

        public virtual DataConnectionString GetConnectionString(Connection connection)
        {
            return null;
        }

        public virtual void SetConnectionString(Connection connection, DataConnectionString value)
        {
        }

        public virtual DataPrivateKey GetPrivateKey(Connection connection)
        {
            return null;
        }

        public virtual void SetPrivateKey(Connection connection, DataPrivateKey value)
        {
        }

        public virtual string GetParameter(Connection connection)
        {
            return null;
        }

        public virtual int GetDefaultPort(Connection connection)
        {
            return DefaultPort;
        }

        public virtual string GetHost(Connection connection)
        {
            if (HostIsUrl && Uri.TryCreate(connection.Host, UriKind.Absolute, out Uri uri))
                return uri.Host;

            return connection.Host ?? string.Empty;
        }

        public virtual void SetHost(Connection connection, string value)
        {
            connection.Host = value;
        }

        public virtual string GetHostExtended(Connection connection)
        {
            return GetHost(connection);
        }

        public virtual int GetHostPort(Connection connection)
        {
            if (connection.HostPort > 0)
                return connection.HostPort;

            if (HostIsUrl && Uri.TryCreate(connection.Host, UriKind.Absolute, out Uri uri))
                return uri.Port;

            return GetDefaultPort(connection);
        }

        public virtual void SetHostPort(Connection connection, int value)
        {
            connection.HostPort = value == GetDefaultPort(connection) ? 0 : value;
        }

        public virtual string GetHostWithPort(Connection connection)
        {
            string host = GetHost(connection);
            int port = GetHostPort(connection);
            if (string.IsNullOrEmpty(host) || port <= 0 || port == GetDefaultPort(connection))
                return host;

            return host + ":" + port;
        }

        public virtual void SetHostWithPort(Connection connection, string value)
        {
            int index = value == null ? -1 : value.LastIndexOf(':');
            if (!HostIsUrl && index > 0 && value.IndexOf(':') == index && int.TryParse(value.Substring(index + 1), out int port))
            {
                SetHost(connection, value.Substring(0, index));
                SetHostPort(connection, port);
                return;
            }

            SetHost(connection, value);
        }

        public virtual string GetHostFull(Connection connection)
        {
            return GetHostWithPort(connection);
        }

        public virtual void SetHostFull(Connection connection, string value)
        {
            SetHostWithPort(connection, value);
        }

        public virtual string GetUrl(Connection connection)
        {
            return connection.Host ?? string.Empty;
        }

        public virtual string GetHostUrl(Connection connection)
        {
            return GetUrl(connection);
        }

        public virtual string GetHostUrlMain(Connection connection)
        {
            return GetUrl(connection);
        }

        public virtual void SetHostUrl(Connection connection, string value)
        {
            connection.Host = value;
        }

        public virtual string GetHostUserName(Connection connection)
        {
            return SupportCredentials ? connection.HostUserName : string.Empty;
        }

        public virtual void SetHostUserName(Connection connection, string value)
        {
            if (SupportCredentials)
                connection.HostUserName = value;
        }

        public virtual string GetHostDomain(Connection connection)
        {
            return SupportCredentials ? connection.HostDomain : string.Empty;
        }

        public virtual void SetHostDomain(Connection connection, string value)
        {
            if (SupportCredentials)
                connection.HostDomain = value;
        }

        public virtual string GetHostPassword(Connection connection)
        {
            return SupportCredentials ? connection.HostPassword : string.Empty;
        }

        public virtual bool SetHostPassword(Connection connection, string value)
        {
            if (!SupportCredentials)
                return false;

            connection.HostPassword = value;
            return true;
        }

        public virtual bool SupportPrivateKey => false;

        public virtual void PreparePrivateKey(Connection connection)
        {
        }

        public virtual void ApplySubTemplate(Connection connection, string templateSubModeID)
        {
        }

        /// <summary>
        /// The entry's host, user name and (protected) password as rows of an HTML export.
        /// </summary>
        public virtual string ExportToHtml(Connection connection, HtmlExportParameters parameters)
        {
            var rows = new System.Text.StringBuilder();
            Managers.HtmlExportManager.WriteLabelRow("host", Properties.UIResources.lblHost, GetHost(connection), rows);
            Managers.HtmlExportManager.WriteLabelRow("username", Properties.UIResources.lblUserName, GetHostUserName(connection), rows);

            if (parameters.IncludeConnectionPassword)
            {
                Managers.HtmlExportManager.WriteLabelRow("password", Properties.UIResources.lblPassword, Managers.HtmlExportManager.GetProtectedBlock(GetHostPassword(connection), parameters), rows, false);
            }

            var div = new System.Text.StringBuilder();
            Managers.HtmlExportManager.WriteItemContent(rows, "default", null, div);
            return div.ToString();
        }

        /// <summary>
        /// The style of this type's icon in an HTML export.
        /// </summary>
        public virtual string GetHtmlStyle(HtmlExportMode mode)
        {
            return Managers.HtmlExportManager.GetDefaultHtmlStyle(null, ConnectionType.ToString() + SubType, mode);
        }

        /// <summary>
        /// The add-ons the entry needs that are not installed; an installed type needs none.
        /// </summary>
        public virtual string[] GetMissingAddOnID(Connection connection)
        {
            return new string[0];
        }
    }
}
