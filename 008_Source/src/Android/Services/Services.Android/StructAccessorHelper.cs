/*
 * Keeps a registry of connection-type descriptors and routes per-connection queries and edits
 * (host, port, credentials, URL, connection string, feature flags) to the descriptor whose
 * IsOfType accepts the connection's type and subtype. The static constructor fills the shared list
 * with built-in descriptors in a fixed order and then calls AddOnManager.Load, and
 * RegisterConnectionType appends descriptors built from session add-ons. Lookup is a linear
 * first-match scan, so list order decides which descriptor wins. Many methods first send Group,
 * DataEntry, Credential, Document or Locator connections to their own managers and only then fall
 * back to the registry, returning a neutral value such as an empty string, 0, null, false or None
 * when nothing matches. Credential-type reads go through CredentialTypeManager.Resolve, and a flag
 * limits when that resolution happens.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using RemoteDesktopManager.AddOn;
using static Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Managers
{
    internal static partial class ConnectionTypeManager
    {
        /// <summary>
        /// Shared registry read by every lookup in this class. LoadConnectionTypes adds entries
        /// from the static constructor and RegisterConnectionType appends more; nothing here
        /// removes them. Because GetConnectionTypeDescriptor returns the first match, an entry's
        /// position is its priority.
        /// </summary>
        private static readonly List<ConnectionTypeDescriptor> _list = new List<ConnectionTypeDescriptor>();
        private static RDPConnectionTypeDescriptor _rdpConnectionTypeDescriptor = null;

        /// <summary>
        /// The runtime runs a static constructor once, before the first access to any static
        /// member, so every public method sees the built-in descriptors already loaded.
        /// </summary>
        static ConnectionTypeManager()
        {
            LoadConnectionTypes();
        }

        /// <summary>
        /// Locator, SessionTool, Group, Credential, DataEntry and Document connections are judged
        /// by their own managers, each given the part of the connection it reads. Any other type is
        /// supported only if a registered descriptor matches and SupportManager accepts it. A null
        /// connection or an unmatched type yields false.
        /// </summary>
        public static bool IsSupported(Connection connection)
        {
            if (connection == null) return false;

            if (connection.ConnectionType == ConnectionType.Locator) return LocatorTypeManager.IsSupported(connection);
            if (connection.ConnectionType == ConnectionType.SessionTool) return Daldevel.RemoteDesktopManager.Managers.SessionToolTypeManager.IsSupported(connection.Tools);
            if (connection.ConnectionType == ConnectionType.Group) return Daldevel.RemoteDesktopManager.Managers.GroupConnectionTypeManager.IsSupported(connection.GroupDetails);
            if (connection.ConnectionType == ConnectionType.Credential) return CredentialTypeManager.IsSupported(connection.Credentials);
            if (connection.ConnectionType == ConnectionType.DataEntry) return Daldevel.RemoteDesktopManager.Managers.DataEntryConnectionTypeManager.IsSupported(connection.DataEntry);
            if (connection.ConnectionType == ConnectionType.Document) return Managers.DocumentTypeManager.IsSupported(connection.Document);

            ConnectionTypeDescriptor desc = GetConnectionTypeDescriptor(connection);
            return desc != null ? Daldevel.RemoteDesktopManager.Services.SupportManager.IsSupported(desc) : false;
        }
        /// <summary>
        /// Type-only form for callers that have no Connection object. It goes straight to the
        /// registry with no per-type special cases and asks Kernel.SupportService rather than
        /// SupportManager, so the two overloads reach their answers through different services.
        /// </summary>
        public static bool IsSupported(ConnectionType connectionType, string connectionSubType)
        {
            ConnectionTypeDescriptor desc = GetConnectionTypeDescriptor(connectionType, connectionSubType);
            return desc != null ? Kernel.SupportService.IsSupported(desc) : false;
        }

        /// <summary>
        /// ToArray builds a new array on each read. Callers can enumerate or keep the result
        /// without seeing later registrations, and writing into the array leaves the registry
        /// untouched, though the descriptor objects themselves are shared.
        /// </summary>
        public static ConnectionTypeDescriptor[] ConnectionTypeDescriptors
        {
            get { return _list.ToArray(); }
        }

        /// <summary>
        /// Does nothing for a null connection or an unregistered type; otherwise the matching
        /// descriptor's AfterConnect hook runs.
        /// </summary>
        public static void AfterConnect(Connection connection)
        {
            if (connection == null) return;
            ConnectionTypeDescriptor info = GetConnectionTypeDescriptor(connection);
            if (info == null) return;
            info.AfterConnect(connection);
        }

        /// <summary>
        /// Returns true for every input without reading the connection.
        /// </summary>
        public static bool BypassEditStaticCredential(Connection connection)
        {
            return true;
        }

        /// <summary>
        /// When no descriptor matches, or the matching one reports SupportConnectionOverrides as
        /// false, a plain BaseConnectionOverride is returned. This fallback path never yields null,
        /// so callers still get an object to work with.
        /// </summary>
        public static BaseConnectionOverride CreateConnectionOverride(ConnectionType connectionType, string connectionSubType)
        {
            ConnectionTypeDescriptor desc = GetConnectionTypeDescriptor(connectionType, connectionSubType);
            if (desc == null || !desc.SupportConnectionOverrides)
                return new BaseConnectionOverride();

            return desc.CreateConnectionOverride();
        }

        /// <summary>
        /// Null-safe wrapper that takes the type and subtype from the connection and runs the
        /// registry lookup below.
        /// </summary>
        public static ConnectionTypeDescriptor GetConnectionTypeDescriptor(Connection connection)
        {
            if (connection == null) 
                return null;

            return GetConnectionTypeDescriptor(connection.ConnectionType, connection.ConnectionSubType);
        }        

        /// <summary>
        /// Walks the registry in insertion order and returns the first descriptor whose IsOfType
        /// accepts the pair, or null when none does. Built-ins are loaded first, so an add-on
        /// descriptor appended later is reached only when no built-in accepts the same type and
        /// subtype. The scan is linear over the whole list, and most methods in this class run it
        /// once per query.
        /// </summary>
        public static ConnectionTypeDescriptor GetConnectionTypeDescriptor(ConnectionType connectionType, String connectionSubType)
        {
            foreach (ConnectionTypeDescriptor info in _list)
            {
                if (info.IsOfType(connectionType, connectionSubType))
                    return info;
            }

            return null;
        }

        /// <summary>
        /// An unknown type and subtype pair maps to ConnectionCategory.None rather than null.
        /// </summary>
        public static ConnectionCategory GetConnectionCategory(ConnectionType connectionType, String connectionSubType)
        {
            ConnectionTypeDescriptor desc = GetConnectionTypeDescriptor(connectionType, connectionSubType);
            if (desc == null)
                return ConnectionCategory.None;
            return desc.ConnectionCategory;
        }

        /// <summary>
        /// Decided from ConnectionType alone, with no descriptor lookup. Credential maps to
        /// Credentials and SessionTool maps to Tools; every other type maps to None, as a null
        /// connection does.
        /// </summary>
        public static ConnectionRootType GetConnectionRootType(Connection connection)
        {
            if (connection == null) return ConnectionRootType.None;

            if (connection.ConnectionType == ConnectionType.Credential)
                return ConnectionRootType.Credentials;

            else if (connection.ConnectionType == ConnectionType.SessionTool)
                return ConnectionRootType.Tools;

            return ConnectionRootType.None;
        }

        /// <summary>
        /// Credential and Group connections build their connection string through their own
        /// managers. Any other type needs a matching descriptor, and null is returned for a null
        /// connection or an unregistered type.
        /// </summary>
        public static DataConnectionString GetConnectionString(Connection connection, bool EnableCredentialResolving = true)
        {
            if (connection == null)
                return null;

            if (connection.ConnectionType == ConnectionType.Credential)
            {
                return CredentialTypeManager.GetConnectionString(connection);
            }
            else if (connection.ConnectionType == ConnectionType.Group)
            {
                return GroupConnectionTypeManager.GetConnectionString(connection);
            }
            
            ConnectionTypeDescriptor desc = GetConnectionTypeDescriptor(connection.ConnectionType, connection.ConnectionSubType);
            if (desc == null)
                return null;

            return desc.GetConnectionString(connection);
        }

        /// <summary>
        /// An unregistered type gives an empty string, not null, so callers can compare or display
        /// the result directly.
        /// </summary>
        public static String GetDefaultOS(ConnectionType connectionType, String connectionSubType)
        {
            ConnectionTypeDescriptor desc = GetConnectionTypeDescriptor(connectionType, connectionSubType);
            if (desc == null)
                return string.Empty;
            return desc.DefaultOS;
        }

        /// <summary>
        /// Returns 0 both for a null connection and for an unregistered type; otherwise the
        /// descriptor computes the port from the connection itself.
        /// </summary>
        public static int GetDefaultPort(Connection connection)
        {
            if (connection == null) return 0;

            ConnectionTypeDescriptor desc = GetConnectionTypeDescriptor(connection.ConnectionType, connection.ConnectionSubType);
            if (desc == null)
                return 0;

            return desc.GetDefaultPort(connection);
        }

        /// <summary>
        /// Group and DataEntry hosts come from their managers. Every other type needs a descriptor,
        /// and a missing connection or descriptor yields an empty string.
        /// </summary>
        public static string GetHost(Connection connection)
        {
            if (connection == null)
                return string.Empty;

            if (connection.ConnectionType == ConnectionType.Group)
                return GroupConnectionTypeManager.GetHost(connection);

            if (connection.ConnectionType == ConnectionType.DataEntry)
                return DataEntryConnectionTypeManager.GetHost(connection);

            ConnectionTypeDescriptor desc = GetConnectionTypeDescriptor(connection.ConnectionType, connection.ConnectionSubType);
            if (desc == null)
                return string.Empty;

            return desc.GetHost(connection);
        }

        /// <summary>
        /// Always returns a CredentialInfo object, even for a null connection, and fields that no
        /// branch sets keep whatever the CredentialInfo constructor gives them. DataEntry and Group
        /// read the three parts from their managers, and Credential connections go through
        /// resolution. All other types ask the registry descriptor and leave the object unfilled
        /// when none matches.
        /// </summary>
        public static CredentialInfo GetHostCredential(Connection connection, bool EnableCredentialResolving = true)
        {
            CredentialInfo cred = new CredentialInfo();
            if (connection == null)
                return cred;

            // optimization, direct calls to sub classes instead of class instance
            if (connection.ConnectionType == ConnectionType.DataEntry)
            {
                cred.UserName = DataEntryConnectionTypeManager.GetHostUserName(connection);
                cred.Domain = DataEntryConnectionTypeManager.GetHostDomain(connection);
                cred.Password = DataEntryConnectionTypeManager.GetHostPassword(connection);
            }
            else if (connection.ConnectionType == ConnectionType.Group)
            {
                cred.UserName = GroupConnectionTypeManager.GetHostUserName(connection);
                cred.Domain = GroupConnectionTypeManager.GetHostDomain(connection);
                cred.Password = GroupConnectionTypeManager.GetHostPassword(connection);
            }
            else if (connection.ConnectionType == ConnectionType.Credential)
            {
                // Stays null unless one of the branches below resolves the credential; while it is
                // null, nothing is copied in at the end.
                Daldevel.RemoteDesktopManager.Business.CredentialResolver resolver = null;
                // With resolving enabled, the credential is resolved across all repositories in
                // QuickConnect mode, whatever its CredentialType.
                if (EnableCredentialResolving)
                {
                    resolver = CredentialTypeManager.Resolve(connection.Credentials, null, CredentialRepositoryDestination.All, CredentialResolveMode.QuickConnect);
                }
                else
                {
                    // With resolving disabled, only a credential of type None is examined; any
                    // other CredentialType leaves the resolver null and the returned object
                    // unfilled.
                    if (connection.Credentials.CredentialType == CredentialResolverConnectionType.None)
                    {
                        // Example: type None with PromptForPassword set copies the inline user
                        // name, domain and password straight from connection.Credentials and never
                        // creates a resolver, so the copy at the end is skipped.
                        if (connection.Credentials.PromptForPassword)
                        {
                            // We only manage the inline mode, we can't manage the stored inside the external database (connection.Credentials.PromptForPasswordMode)
                            cred.UserName = connection.Credentials.UserName;
                            cred.Domain = connection.Credentials.Domain;
                            cred.Password = connection.Credentials.Password;
                        }
                        else
                        {
                            resolver = CredentialTypeManager.Resolve(connection.Credentials, null, CredentialRepositoryDestination.All, CredentialResolveMode.QuickConnect);
                        }
                    }
                }

                // Reached from every Credential branch; the resolver's values fill the object only
                // when a resolution actually ran.
                if (resolver != null)
                {
                    cred.UserName = resolver.UserName;
                    cred.Domain = resolver.Domain;
                    cred.Password = resolver.Password;
                }
            }
            else
            {
                ConnectionTypeDescriptor desc = GetConnectionTypeDescriptor(connection.ConnectionType, connection.ConnectionSubType);
                if (desc != null)
                {
                    cred.UserName = desc.GetHostUserName(connection);
                    cred.Domain = desc.GetHostDomain(connection);
                    cred.Password = desc.GetHostPassword(connection);
                }
            }

            return cred;
        }


        /// <summary>
        /// Routing matches GetHostCredential but returns the domain alone. The empty result depends
        /// on the path: a null connection or an unmatched descriptor gives an empty string, while
        /// an unresolved Credential connection gives null.
        /// </summary>
        public static string GetHostDomain(Connection connection, bool EnableCredentialResolving = true)
        {
            if (connection == null)
                return string.Empty;

            // optimization, direct calls to sub classes instead of class instance
            if (connection.ConnectionType == ConnectionType.Group)
                return GroupConnectionTypeManager.GetHostDomain(connection);

            if (connection.ConnectionType == ConnectionType.DataEntry)
                return DataEntryConnectionTypeManager.GetHostDomain(connection);

            if (connection.ConnectionType == ConnectionType.Credential)
            {
                Daldevel.RemoteDesktopManager.Business.CredentialResolver resolver = null;
                // The two ifs cover both values of the flag. When it is enabled the second block
                // is skipped and the resolver from this call is used.
                if (EnableCredentialResolving)
                {
                    resolver = CredentialTypeManager.Resolve(connection.Credentials, null, CredentialRepositoryDestination.All, CredentialResolveMode.QuickConnect);
                }
                if (!EnableCredentialResolving)
                {
                    // Example: with resolving disabled and a CredentialType other than None, the
                    // resolver stays null, so the method returns null rather than an empty string.
                    if (connection.Credentials.CredentialType == CredentialResolverConnectionType.None)
                    {
                        // In prompt mode the stored inline domain is returned without any
                        // resolution.
                        if (connection.Credentials.PromptForPassword)
                        {
                            return connection.Credentials.Domain;
                        }
                        else
                        {
                            resolver = CredentialTypeManager.Resolve(connection.Credentials, null, CredentialRepositoryDestination.All, CredentialResolveMode.QuickConnect);
                        }
                    }
                }
                if (resolver == null)
                    return null;
                return resolver.Domain;
            }
            else
            {
                ConnectionTypeDescriptor desc = GetConnectionTypeDescriptor(connection.ConnectionType, connection.ConnectionSubType);
                if (desc == null)
                    return string.Empty;
                return desc.GetHostDomain(connection);
            }
        }

        /// <summary>
        /// For Group and DataEntry this gives the same value as GetHost; only descriptor-backed
        /// types can produce an extended form that differs.
        /// </summary>
        public static string GetHostExtended(Connection connection)
        {
            if (connection == null)
                return string.Empty;

            if (connection.ConnectionType == ConnectionType.Group)
                return GroupConnectionTypeManager.GetHost(connection);

            if (connection.ConnectionType == ConnectionType.DataEntry)
                return DataEntryConnectionTypeManager.GetHost(connection);

            ConnectionTypeDescriptor desc = GetConnectionTypeDescriptor(connection.ConnectionType, connection.ConnectionSubType);
            if (desc == null)
                return string.Empty;

            return desc.GetHostExtended(connection);
        }

        /// <summary>
        /// Group and DataEntry use their host-with-port form, so for them the result matches
        /// GetHostWithPort; for other types the descriptor decides what a full host is.
        /// </summary>
        public static string GetHostFull(Connection connection)
        {
            if (connection == null)
                return string.Empty;

            if (connection.ConnectionType == ConnectionType.Group)
                return GroupConnectionTypeManager.GetHostWithPort(connection);

            if (connection.ConnectionType == ConnectionType.DataEntry)
                return DataEntryConnectionTypeManager.GetHostWithPort(connection);

            ConnectionTypeDescriptor desc = GetConnectionTypeDescriptor(connection.ConnectionType, connection.ConnectionSubType);
            if (desc == null)
                return string.Empty;

            return desc.GetHostFull(connection);
        }

        /// <summary>
        /// Returns true when the credentials behind a connection may need input from the user,
        /// following the link to whichever source holds them. The early rules come first: null
        /// gives false, a non-empty CredentialDynamicValue gives false, and any prompt flag or a
        /// credential link equal to the empty-GUID string gives true. Credential-type entries ask
        /// their own resolver. Otherwise the credential ID, taken from DataEntry for DataEntry
        /// connections, is either a static ID mapped to a resolver below or the ID of another
        /// connection, whose answer is used instead.
        /// </summary>
        public static bool HasAccessEditCredentialPermission(Connection connection)
        {
            if (connection == null)
                return false;
            if (!string.IsNullOrEmpty(connection.CredentialDynamicValue))
                return false;
            // connection.Credentials is read unconditionally here, so it must be non-null for any
            // non-null connection that reaches this check.
            if (connection.PromptCredentials || connection.Credentials.PromptForCredential || connection.Credentials.PromptForPassword || connection.CredentialConnectionID == Guid.Empty.ToString())
                return true;

            if (connection.ConnectionType == ConnectionType.Credential)
            {
                Business.CredentialResolver res = CredentialTypeManager.ResolveBySelf(connection.Credentials);
                if (res == null)
                    return false;
                return res.HasPromptForCredentials(connection);
            }

            // DataEntry connections keep their credential link on the DataEntry object, so the ID
            // is read from there instead of from the connection.
            bool dataEntry = connection.ConnectionType == ConnectionType.DataEntry;
            string credId = dataEntry ? connection.DataEntry.CredentialConnectionID : connection.CredentialConnectionID;
            // IDs that IsStaticCredentialID accepts are handled by the switch over the named
            // constants below. Any other value is treated as the ID of another stored connection
            // and looked up with FindConnection.
            if (Business.Connection.IsStaticCredentialID(credId))
            {
                Daldevel.RemoteDesktopManager.Business.CredentialResolver res = null;

                switch (credId)
                {
                    case Business.Connection.CREDENTIAL_ID_ATTACHED:
                        res = CredentialTypeManager.ResolveBySelf(connection.Credentials);
                        break;
                    case Business.Connection.CREDENTIAL_ID_MY_PERSONAL_CREDENTIAL:
                        res = new CredentialMyPersonalCredentialResolver(connection.Credentials);
                        break;
                    case Business.Connection.CREDENTIAL_ID_PERSONAL_CREDENTIAL:
                        res = new CredentialPersonalCredentialResolver(connection.Credentials);
                        break;
                    case Business.Connection.CREDENTIAL_ID_NONE:
                        res = new CredentialNoneResolver(connection.Credentials);
                        break;
                    case Business.Connection.CREDENTIAL_ID_INHERITED:
                        res = new CredentialInheritedResolver(connection.Credentials);
                        break;
                    case Business.Connection.CREDENTIAL_ID_PARENT:
                        res = new CredentialParentResolver(connection.Credentials);
                        break;
                    case Business.Connection.CREDENTIAL_ID_PRIVATE_VAULT:

                        // When the private-vault ID came from DataEntry, it is not resolved and
                        // the answer is false.
                        if (dataEntry)
                            return false;

                        // This condition holds whenever the case is reached: the connection is not
                        // a DataEntry, so credId came from CredentialConnectionID and equals the
                        // private-vault ID.
                        if (connection.CredentialConnectionID == Business.Connection.CREDENTIAL_ID_PRIVATE_VAULT)
                        {
                            // The search string may contain variables, which are expanded against
                            // this connection before the lookup by name.
                            string search = Managers.VariableManager.ReplaceVariables(connection.CredentialPrivateVaultSearchString, connection);

                            // The found ID is written back into the connection passed in, so this
                            // permission check changes PersonalConnectionID on the caller's
                            // object.
                            connection.PersonalConnectionID = Daldevel.RemoteDesktopManager.Managers.PrivateConnectionManager.FindConnectionIDByName(search);
                        }

                        // No private-vault match, shown as an empty or empty-GUID ID, counts as
                        // needing user input and returns true.
                        if (connection.PersonalConnectionID == Guid.Empty.ToString() || string.IsNullOrEmpty(connection.PersonalConnectionID))
                            return true;

                        res = new CredentialPersonalCredentialResolver(connection.Credentials);
                        break;
                }

                // res stays null only for a static ID that none of the cases above handles, and
                // that returns false.
                if (res != null)
                    return res.HasPromptForCredentials(connection);
                return false;
            }
            else
            {
                // The credential lives on another connection, so that connection's rules decide.
                // Because the call is recursive, a chain of linked connections is followed until a
                // static ID, a Credential entry or a missing connection ends it.
                var conn = ConnectionManager.FindConnection(credId);

                if (conn == null)
                    return false;

                return HasAccessEditCredentialPermission(conn);
            }
        }

        /// <summary>
        /// Shaped like GetHostDomain, except that Locator connections get an empty string before
        /// any lookup. For a Credential connection the result is null when no resolution ran; that
        /// branch never returns an empty string.
        /// </summary>
        public static string GetHostPassword(Connection connection, bool EnableCredentialResolving = true)
        {
            if (connection == null)
                return string.Empty;

            if (connection.ConnectionType == ConnectionType.Locator)
                return string.Empty;

            if (connection.ConnectionType == ConnectionType.Group)
                return GroupConnectionTypeManager.GetHostPassword(connection);

            if (connection.ConnectionType == ConnectionType.DataEntry)
                return DataEntryConnectionTypeManager.GetHostPassword(connection);

            if (connection.ConnectionType == ConnectionType.Credential)
            {
                Daldevel.RemoteDesktopManager.Business.CredentialResolver resolver = null;
                if (EnableCredentialResolving)
                {
                    resolver = CredentialTypeManager.Resolve(connection.Credentials, null, CredentialRepositoryDestination.All, CredentialResolveMode.QuickConnect);
                }

                // Unlike the user name and domain getters, prompt mode has no inline fallback
                // here. Example: resolving disabled, CredentialType None and PromptForPassword
                // true leave the resolver null, so the password returned is null while
                // GetHostUserName returns Credentials.UserName.
                if (!EnableCredentialResolving)
                {
                    if (connection.Credentials.CredentialType == CredentialResolverConnectionType.None)
                    {
                        if (!connection.Credentials.PromptForPassword)
                        {
                            resolver = CredentialTypeManager.Resolve(connection.Credentials, null, CredentialRepositoryDestination.All, CredentialResolveMode.QuickConnect);
                        }
                    }
                }
                if (resolver == null)
                    return null;
                return resolver.Password;
            }
            else
            {
                ConnectionTypeDescriptor desc = GetConnectionTypeDescriptor(connection.ConnectionType, connection.ConnectionSubType);
                if (desc == null)
                    return string.Empty;
                return desc.GetHostPassword(connection);
            }
        }

        /// <summary>
        /// The two failure results differ: a null connection gives 0, but an unregistered type
        /// gives -1, so callers can tell them apart. Group has no special case here and goes
        /// through the registry like other types.
        /// </summary>
        public static int GetHostPort(Connection connection)
        {
            if (connection == null)
                return 0;

            if (connection.ConnectionType == ConnectionType.DataEntry)
                return DataEntryConnectionTypeManager.GetHostPort(connection);

            ConnectionTypeDescriptor desc = GetConnectionTypeDescriptor(connection.ConnectionType, connection.ConnectionSubType);
            if (desc == null)
                return -1;

            return desc.GetHostPort(connection);
        }

        /// <summary>
        /// No per-type special cases: the descriptor alone decides the URL, and an empty string
        /// covers a null connection or an unmatched type.
        /// </summary>
        public static string GetHostUrl(Connection connection)
        {
            if (connection == null)
                return string.Empty;

            ConnectionTypeDescriptor desc = GetConnectionTypeDescriptor(connection.ConnectionType, connection.ConnectionSubType);
            if (desc == null)
                return string.Empty;

            return desc.GetHostUrl(connection);
        }

        /// <summary>
        /// Routing matches GetHostUrl but asks the descriptor for its main URL.
        /// </summary>
        public static string GetHostUrlMain(Connection connection)
        {
            if (connection == null)
                return string.Empty;

            ConnectionTypeDescriptor desc = GetConnectionTypeDescriptor(connection.ConnectionType, connection.ConnectionSubType);
            if (desc == null)
                return string.Empty;

            return desc.GetHostUrlMain(connection);
        }
        /// <summary>
        /// Mirrors GetHostDomain for the user name. DataEntry and Group go to their managers.
        /// Credential connections resolve, except in prompt mode with resolving disabled, where the
        /// stored inline user name is returned. An unresolved Credential connection returns null.
        /// </summary>
        public static string GetHostUserName(Connection connection, bool EnableCredentialResolving = true)
        {
            if (connection == null)
                return string.Empty;

            if (connection.ConnectionType == ConnectionType.DataEntry)
                return DataEntryConnectionTypeManager.GetHostUserName(connection);

            if (connection.ConnectionType == ConnectionType.Group)
                return GroupConnectionTypeManager.GetHostUserName(connection);

            if (connection.ConnectionType == ConnectionType.Credential)
            {
                Daldevel.RemoteDesktopManager.Business.CredentialResolver resolver = null;
                if (EnableCredentialResolving)
                {
                    resolver = CredentialTypeManager.Resolve(connection.Credentials, null, CredentialRepositoryDestination.All, CredentialResolveMode.QuickConnect);
                }
                if (!EnableCredentialResolving)
                {
                    if (connection.Credentials.CredentialType == CredentialResolverConnectionType.None)
                    {
                        if (connection.Credentials.PromptForPassword)
                        {
                            return connection.Credentials.UserName;
                        }
                        else
                        {
                            resolver = CredentialTypeManager.Resolve(connection.Credentials, null, CredentialRepositoryDestination.All, CredentialResolveMode.QuickConnect);
                        }
                    }
                }
                if (resolver == null)
                    return null;
                return resolver.UserName;
            }
            else
            {
                ConnectionTypeDescriptor desc = GetConnectionTypeDescriptor(connection.ConnectionType, connection.ConnectionSubType);
                if (desc == null)
                    return string.Empty;
                return desc.GetHostUserName(connection);
            }
        }

        /// <summary>
        /// Group and DataEntry skip the registry scan. Every other type needs a matching
        /// descriptor, and an empty string covers a null connection or no match.
        /// </summary>
        public static string GetHostWithPort(Connection connection)
        {
            if (connection == null)
                return string.Empty;
            // optimization
            if (connection.ConnectionType == ConnectionType.Group)
                return GroupConnectionTypeManager.GetHostWithPort(connection);

            if (connection.ConnectionType == ConnectionType.DataEntry)
                return DataEntryConnectionTypeManager.GetHostWithPort(connection);

            ConnectionTypeDescriptor desc = GetConnectionTypeDescriptor(connection.ConnectionType, connection.ConnectionSubType);
            if (desc == null)
                return string.Empty;

            return desc.GetHostWithPort(connection);
        }

        /// <summary>
        /// An unknown type yields an empty array rather than null, so callers can loop over the
        /// result without a null check.
        /// </summary>
        public static IOpenedProcessAction[] GetOpenedProcessActions(ConnectionType connectionType, String connectionSubType)
        {
            ConnectionTypeDescriptor desc = GetConnectionTypeDescriptor(connectionType, connectionSubType);
            if (desc == null)
                return new IOpenedProcessAction[0];

            return desc.OpenedProcessActions;
        }

        /// <summary>
        /// Leading and trailing whitespace is trimmed from the descriptor's parameter string; a
        /// null or empty parameter is passed back unchanged.
        /// </summary>
        public static string GetParameter(Connection connection)
        {
            if (connection == null)
                return string.Empty;

            ConnectionTypeDescriptor desc = GetConnectionTypeDescriptor(connection.ConnectionType, connection.ConnectionSubType);
            if (desc == null)
                return string.Empty;

            string param = desc.GetParameter(connection);

            // removing extra spaces
            if (!string.IsNullOrEmpty(param))
                param = param.Trim();

            return param;
        }

        /// <summary>
        /// Credential connections take their key from CredentialTypeManager. Other types need a
        /// descriptor, and null covers both a null connection and an unregistered type.
        /// </summary>
        public static DataPrivateKey GetPrivateKey(Connection connection, bool EnableCredentialResolving = true)
        {
            if (connection == null)
                return null;

            if (connection.ConnectionType == ConnectionType.Credential)
                return CredentialTypeManager.GetPrivateKey(connection);

            ConnectionTypeDescriptor desc = GetConnectionTypeDescriptor(connection.ConnectionType, connection.ConnectionSubType);
            if (desc == null)
                return null;

            return desc.GetPrivateKey(connection);
        }

        /// <summary>
        /// As with opened-process actions, an unknown type yields an empty array, never null.
        /// </summary>
        public static ISessionAction[] GetSessionActions(ConnectionType connectionType, String connectionSubType)
        {
            ConnectionTypeDescriptor desc = GetConnectionTypeDescriptor(connectionType, connectionSubType);
            if (desc == null)
                return new ISessionAction[0];

            return desc.SessionActions;
        }

        /// <summary>
        /// A null connection gives null here, unlike most getters in this class, which give an
        /// empty string.
        /// </summary>
        public static string GetTypeName(Connection connection)
        {
            if (connection == null)
                return null;

            return GetTypeName(connection.ConnectionType, connection.ConnectionSubType);
        }

        /// <summary>
        /// Provide typename without accessing database, used when we only have access to the 2 field and need a fast way to get the type name
        /// </summary>
        /// <param name="connectionType"></param>
        /// <param name="connectionSubType"></param>
        /// <returns></returns>
        public static string GetTypeName(ConnectionType connectionType, string connectionSubType)
        {
            // Example: Group with a null or empty subtype gives "Group", and Group with subtype
            // "Abc" gives "GroupAbc", because the enum is converted to its member name before
            // concatenation. The registry is not consulted, so unregistered pairs still get a
            // name.
            if (string.IsNullOrEmpty(connectionSubType))
                return connectionType.ToString();

            return connectionType + connectionSubType;
        }

        /// <summary>
        /// Uses the wider lookup in GetBaseConnectionTypeDescriptor, which handles DataEntry,
        /// Group, Credential and tool sub-objects, and asks that descriptor for its name. No
        /// descriptor gives an empty string.
        /// </summary>
        public static string GetDescriptorTypeName(Connection connection)
        {
            BaseConnectionTypeDescriptor desc = GetBaseConnectionTypeDescriptor(connection);
            if (desc == null) return string.Empty;
            return desc.TypeName(connection);
        }

        /// <summary>
        /// DataEntry connections read UrlMain straight from their DataEntry object; other types use
        /// the descriptor's GetUrl.
        /// </summary>
        public static string GetUrl(Connection connection)
        {
            if (connection == null)
                return string.Empty;

            if (connection.ConnectionType == ConnectionType.DataEntry)               
                return connection.DataEntry.UrlMain;
            
            ConnectionTypeDescriptor desc = GetConnectionTypeDescriptor(connection.ConnectionType, connection.ConnectionSubType);
            if (desc == null)
                return string.Empty;

            return desc.GetUrl(connection);
        }

        /// <summary>
        /// A null connection yields false, but an unregistered type yields true, so opening
        /// proceeds for types that have no descriptor to prepare them.
        /// </summary>
        public static bool PrepareCustomOpen(Connection connection)
        {
            if (connection == null)
                return false;

            ConnectionTypeDescriptor desc = GetConnectionTypeDescriptor(connection.ConnectionType, connection.ConnectionSubType);
            if (desc == null)
                return true;

            return desc.PrepareCustomOpen(connection);
        }

        /// <summary>
        /// Scripts that are null or carry an empty AddOnID are ignored. The new descriptor is
        /// appended, so it is found only if no earlier entry accepts the same type and subtype.
        /// Registering the same script twice adds two entries, and lookups return the first.
        /// executeAfterInit is stored as the descriptor's IsAddOn flag.
        /// </summary>
        public static void RegisterConnectionType(ISessionAddOn script, bool executeAfterInit)
        {
            if (script == null || script.AddOnID == Guid.Empty)
                return;

            _list.Add(new AddOnConnectionTypeDescriptor(script) { IsAddOn = executeAfterInit });
        }

        /// <summary>
        /// Routing mirrors GetConnectionString: Credential and Group write through their managers
        /// and return, other types write through a matching descriptor, and null or unmatched
        /// connections are ignored.
        /// </summary>
        public static void SetConnectionString(Connection connection, DataConnectionString value)
        {
            if (connection == null)
                return;
            if (connection.ConnectionType == ConnectionType.Credential)
            {
                CredentialTypeManager.SetConnectionString(connection, value);
                return;
            }
            if (connection.ConnectionType == ConnectionType.Group)
            {
                GroupConnectionTypeManager.SetConnectionString(connection, value);
                return;
            }

            ConnectionTypeDescriptor desc = GetConnectionTypeDescriptor(connection.ConnectionType, connection.ConnectionSubType);
            if (desc == null)
                return;

            desc.SetConnectionString(connection, value);
        }

        /// <summary>
        /// This setter and the ones after it read connection.ConnectionType with no null check, so
        /// callers must pass a non-null connection. Group hosts are written through
        /// GroupConnectionTypeManager, and an unregistered type makes the call a no-op.
        /// </summary>
        public static void SetHost(Connection connection, string value)
        {
            if (connection.ConnectionType == ConnectionType.Group)
            {
                Managers.GroupConnectionTypeManager.SetHost(connection, value);
                return;
            }

            ConnectionTypeDescriptor desc = GetConnectionTypeDescriptor(connection.ConnectionType, connection.ConnectionSubType);
            if (desc == null)
                return;

            desc.SetHost(connection, value);
        }

        public static void SetHostDomain(Connection connection, string value)
        {
            if (connection.ConnectionType == ConnectionType.Group)
            {
                Managers.GroupConnectionTypeManager.SetHostDomain(connection, value);
                return;
            }

            ConnectionTypeDescriptor desc = GetConnectionTypeDescriptor(connection.ConnectionType, connection.ConnectionSubType);
            if (desc == null)
                return;

            desc.SetHostDomain(connection, value);
        }

        /// <summary>
        /// Group connections store a full host through the host-with-port setter, which matches how
        /// GetHostFull reads it back.
        /// </summary>
        public static void SetHostFull(Connection connection, string value)
        {
            if (connection.ConnectionType == ConnectionType.Group)
            {
                Managers.GroupConnectionTypeManager.SetHostWithPort(connection, value);
                return;
            }

            ConnectionTypeDescriptor desc = GetConnectionTypeDescriptor(connection.ConnectionType, connection.ConnectionSubType);
            if (desc == null)
                return;

            desc.SetHostFull(connection, value);
        }

        /// <summary>
        /// The SecureString is converted to a plain string with StringUtils.FromSecureString and
        /// passed to the string overload, which does the routing.
        /// </summary>
        public static bool SetHostPassword(Connection connection, SecureString value)
        {
            return SetHostPassword(connection, StringUtils.FromSecureString(value));
        }

        /// <summary>
        /// Returns the result from the Group manager or the descriptor, and false when no
        /// descriptor matches the type.
        /// </summary>
        public static bool SetHostPassword(Connection connection, string value)
        {
            if (connection.ConnectionType == ConnectionType.Group)
            {
                return GroupConnectionTypeManager.SetHostPassword(connection, value);
            }

            ConnectionTypeDescriptor desc = GetConnectionTypeDescriptor(connection.ConnectionType, connection.ConnectionSubType);
            if (desc == null)
                return false;

            return desc.SetHostPassword(connection, value);
        }

        /// <summary>
        /// No per-type special cases: even Group connections go through their registry descriptor,
        /// and an unregistered type is ignored.
        /// </summary>
        public static void SetHostPort(Connection connection, int value)
        {
            ConnectionTypeDescriptor desc = GetConnectionTypeDescriptor(connection.ConnectionType, connection.ConnectionSubType);
            if (desc == null)
                return;

            desc.SetHostPort(connection, value);
        }

        public static void SetHostUrl(Connection connection, string value)
        {
            ConnectionTypeDescriptor desc = GetConnectionTypeDescriptor(connection.ConnectionType, connection.ConnectionSubType);
            if (desc == null)
                return;

            desc.SetHostUrl(connection, value);
        }

        /// <summary>
        /// The Group manager reports a bool, but this setter returns nothing, so callers do not get
        /// that value.
        /// </summary>
        public static void SetHostUserName(Connection connection, string value)
        {
            if (connection.ConnectionType == ConnectionType.Group)
            {
                bool rservice = GroupConnectionTypeManager.SetHostUserName(connection, value);
                return;
            }

            ConnectionTypeDescriptor desc = GetConnectionTypeDescriptor(connection.ConnectionType, connection.ConnectionSubType);
            if (desc == null)
                return;

            desc.SetHostUserName(connection, value);
        }

        public static void SetHostWithPort(Connection connection, string value)
        {
            if (connection.ConnectionType == ConnectionType.Group)
            {
                Managers.GroupConnectionTypeManager.SetHostWithPort(connection, value);
                return;
            }

            ConnectionTypeDescriptor desc = GetConnectionTypeDescriptor(connection.ConnectionType, connection.ConnectionSubType);
            if (desc == null)
                return;

            desc.SetHostWithPort(connection, value);
        }

        /// <summary>
        /// Credential connections store the key through CredentialTypeManager. Other types need a
        /// descriptor, and null or unmatched connections are ignored.
        /// </summary>
        public static void SetPrivateKey(Connection connection, DataPrivateKey value)
        {
            if (connection == null)
                return;

            if (connection.ConnectionType == ConnectionType.Credential)
            {
                CredentialTypeManager.SetPrivateKey(connection, value);
                return;
            }

            ConnectionTypeDescriptor desc = GetConnectionTypeDescriptor(connection.ConnectionType, connection.ConnectionSubType);
            if (desc == null)
                return;

            desc.SetPrivateKey(connection, value);
        }

        /// <summary>
        /// This method and the capability checks after it share one rule: an unregistered type and
        /// subtype report false, and otherwise the descriptor's own flag is returned.
        /// </summary>
        public static bool SupportAfterDisconnectEvent(ConnectionType connectionType, String connectionSubType)
        {
            ConnectionTypeDescriptor desc = GetConnectionTypeDescriptor(connectionType, connectionSubType);
            return desc != null ? desc.SupportAfterDisconnectEvent : false;
        }

        public static bool SupportBatchEdit(ConnectionType connectionType, String connectionSubType)
        {
            ConnectionTypeDescriptor desc = GetConnectionTypeDescriptor(connectionType, connectionSubType);
            return desc != null ? desc.SupportBatchEdit : false;
        }

        /// <summary>
        /// A Group connection supports a connection string only when its group type is
        /// MultiRDPConnections. A Credential connection supports one only when its CredentialType
        /// equals Login after casting between the two enums. Other types use the descriptor flag.
        /// </summary>
        public static bool SupportConnectionString(Connection connection)
        {
            if (connection == null)
                return false;

            if (connection.ConnectionType == ConnectionType.Group)
            {
                return connection.GroupDetails.GroupType == GroupConnectionType.MultiRDPConnections;
            }
            if (connection.ConnectionType == ConnectionType.Credential)
            {
                return connection.Credentials.CredentialType == (CredentialResolverConnectionType)Business.CredentialType.Login;
            }
            else
            {
                var desc = GetConnectionTypeDescriptor(connection.ConnectionType, connection.ConnectionSubType);
                return desc != null ? desc.SupportConnectionString : false;
            }
        }

        public static bool SupportConsole(ConnectionType connectionType, String connectionSubType)
        {
            ConnectionTypeDescriptor desc = GetConnectionTypeDescriptor(connectionType, connectionSubType);
            return desc != null ? desc.SupportConsole : false;
        }

        public static bool SupportCredentialRepository(ConnectionType connectionType, String connectionSubType)
        {
            ConnectionTypeDescriptor desc = GetConnectionTypeDescriptor(connectionType, connectionSubType);
            return desc != null ? desc.SupportCredentialRepository : false;
        }

        public static bool SupportCredentials(ConnectionType connectionType, String connectionSubType)
        {
            ConnectionTypeDescriptor desc = GetConnectionTypeDescriptor(connectionType, connectionSubType);
            return desc != null ? desc.SupportCredentials : false;
        }

        public static bool SupportCustomOpen(ConnectionType connectionType, String connectionSubType)
        {
            ConnectionTypeDescriptor desc = GetConnectionTypeDescriptor(connectionType, connectionSubType);
            return desc != null ? desc.SupportCustomOpen : false;
        }

        public static bool SupportDualMonitor(ConnectionType connectionType, String connectionSubType)
        {
            ConnectionTypeDescriptor desc = GetConnectionTypeDescriptor(connectionType, connectionSubType);
            return desc != null ? desc.SupportDualMonitor : false;
        }

        /// <summary>
        /// Document connections are judged per connection by DocumentTypeManager; everything else
        /// goes to the type-level overload together with the connection's SubMode.
        /// </summary>
        public static bool SupportEmbedded(Connection connection)
        {
            if (connection == null) return false;
            if (connection.ConnectionType == ConnectionType.Document)
            {
                return DocumentTypeManager.SupportEmbedded(connection);
            }
            else
            {
                return SupportEmbedded(connection.ConnectionType, connection.ConnectionSubType, connection.SubMode);
            }
        }
        public static bool SupportEmbedded(ConnectionType connectionType, String connectionSubType, int subMode)
        {
            ConnectionTypeDescriptor desc = GetConnectionTypeDescriptor(connectionType, connectionSubType);
            // A positive subMode asks whether that specific sub-mode can be embedded, while zero
            // or a negative value uses the descriptor's general flag. Example: subMode 2 calls
            // SupportEmbeddedInSubMode(2), and subMode 0 reads SupportEmbedded.
            if (subMode > 0)
            {
                return desc != null ? desc.SupportEmbeddedInSubMode(subMode) : false;
            }
            else
            {
                return desc != null ? desc.SupportEmbedded : false;
            }
        }

        /// <summary>
        /// Splits the same way as SupportEmbedded: Document connections go to DocumentTypeManager,
        /// and everything else is judged by type, subtype and SubMode.
        /// </summary>
        public static bool SupportExternal(Connection connection)
        {
            if (connection == null) return false;
            if (connection.ConnectionType == ConnectionType.Document)
            {
                return DocumentTypeManager.SupportExternal(connection);
            }
            else
            {
                return SupportExternal(connection.ConnectionType, connection.ConnectionSubType, connection.SubMode);
            }
        }

        public static bool SupportExternal(ConnectionType connectionType, String connectionSubType, int subMode)
        {
            ConnectionTypeDescriptor desc = GetConnectionTypeDescriptor(connectionType, connectionSubType);
            // A positive subMode is checked per sub-mode, otherwise the general SupportExternal
            // flag applies; no descriptor means false.
            if (subMode > 0)
            {
                return desc != null ? desc.SupportExternalInSubMode(subMode) : false;
            }
            else
            {
                return desc != null ? desc.SupportExternal : false;
            }
        }

        public static bool SupportFullscreen(ConnectionType connectionType, String connectionSubType)
        {
            ConnectionTypeDescriptor desc = GetConnectionTypeDescriptor(connectionType, connectionSubType);
            return desc != null ? desc.SupportFullscreen : false;
        }

        /// <summary>
        /// Unlike most capability checks, this one passes the connection to the descriptor, so the
        /// answer can depend on the connection's settings as well as its type.
        /// </summary>
        public static bool SupportLinkableVPN(Connection connection)
        {
            if (connection == null)
                return false;

            var desc = GetConnectionTypeDescriptor(connection.ConnectionType, connection.ConnectionSubType);
            return desc != null ? desc.SupportLinkableVPN(connection) : false;
        }

        /// <summary>
        /// Returns None unless a descriptor exists and supports embedded mode, so a close-logging
        /// mode is reported only for types that can be embedded.
        /// </summary>
        public static ConnectionLogCloseMode SupportLogCloseEmbedded(ConnectionType connectionType, string connectionSubType)
        {
            ConnectionTypeDescriptor desc = GetConnectionTypeDescriptor(connectionType, connectionSubType);
            if (desc == null)
                return ConnectionLogCloseMode.None;
            if (desc.SupportEmbedded == false)
                return ConnectionLogCloseMode.None;
            return desc.SupportLogCloseEmbedded;
        }

        /// <summary>
        /// Applies the same gate to external sessions: None unless the descriptor exists and
        /// SupportExternal is true.
        /// </summary>
        public static ConnectionLogCloseMode SupportLogCloseExternal(ConnectionType connectionType, string connectionSubType)
        {
            ConnectionTypeDescriptor desc = GetConnectionTypeDescriptor(connectionType, connectionSubType);
            if (desc == null)
                return ConnectionLogCloseMode.None;
            if (desc.SupportExternal == false)
                return ConnectionLogCloseMode.None;
            return desc.SupportLogCloseExternal;
        }

        public static bool SupportLogoff(ConnectionType connectionType, String connectionSubType)
        {
            ConnectionTypeDescriptor desc = GetConnectionTypeDescriptor(connectionType, connectionSubType);
            return desc != null ? desc.SupportLogoff : false;
        }

        public static bool SupportNetworkScan(ConnectionType connectionType, String connectionSubType)
        {
            ConnectionTypeDescriptor desc = GetConnectionTypeDescriptor(connectionType, connectionSubType);
            return desc != null ? desc.SupportNetworkScan : false;
        }

        public static bool SupportNoConsole(ConnectionType connectionType, String connectionSubType)
        {
            ConnectionTypeDescriptor desc = GetConnectionTypeDescriptor(connectionType, connectionSubType);
            return desc != null ? desc.SupportNoConsole : false;
        }

        public static bool SupportNoCredentialLogon(ConnectionType connectionType, String connectionSubType)
        {
            ConnectionTypeDescriptor desc = GetConnectionTypeDescriptor(connectionType, connectionSubType);
            return desc != null ? desc.SupportNoCredentialLogon : false;
        }

        /// <summary>
        /// Every connection in the array must support logon without credentials. A null array gives
        /// false, and an empty array gives true because the loop never runs. Any element with an
        /// unregistered type ends the loop with false. Elements are read without a null check.
        /// </summary>
        public static bool SupportNoCredentialLogon(Connection[] connections)
        {
            if (connections == null)
                return false;

            foreach (Connection connection in connections)
            {
                if (!SupportNoCredentialLogon(connection.ConnectionType, connection.ConnectionSubType))
                    return false;
            }
            return true;
        }

        public static bool SupportOpen(ConnectionType connectionType, String connectionSubType)
        {
            ConnectionTypeDescriptor desc = GetConnectionTypeDescriptor(connectionType, connectionSubType);
            return desc != null ? desc.SupportOpen : false;
        }

        public static bool SupportParentHypervisorHost(ConnectionType connectionType, String connectionSubType)
        {
            ConnectionTypeDescriptor desc = GetConnectionTypeDescriptor(connectionType, connectionSubType);
            return desc != null ? desc.SupportParentHypervisorHost : false;
        }

        public static bool SupportPing(ConnectionType connectionType, String connectionSubType)
        {
            ConnectionTypeDescriptor desc = GetConnectionTypeDescriptor(connectionType, connectionSubType);
            return desc != null ? desc.SupportPing : false;
        }

        public static bool SupportPreConnect(ConnectionType connectionType, String connectionSubType)
        {
            ConnectionTypeDescriptor desc = GetConnectionTypeDescriptor(connectionType, connectionSubType);
            return desc != null ? desc.SupportPreConnect : false;
        }

        public static bool SupportReconnectEmbedded(ConnectionType connectionType, String connectionSubType)
        {
            ConnectionTypeDescriptor desc = GetConnectionTypeDescriptor(connectionType, connectionSubType);
            return desc != null ? desc.SupportReconnectEmbedded : false;
        }

        /// <summary>
        /// DataEntry and Group report true without any descriptor lookup. CreateConnectionOverride
        /// has no such exception and still checks the descriptor's flag, so for these two types the
        /// override object it creates depends on the descriptor.
        /// </summary>
        public static bool SupportConnectionOverrides(ConnectionType connectionType, String connectionSubType)
        {
            if((connectionType == ConnectionType.DataEntry))
            {
                return true;
            }
            if((connectionType == ConnectionType.Group))
            {
                return true;
            }
            ConnectionTypeDescriptor desc = GetConnectionTypeDescriptor(connectionType, connectionSubType);
            return desc != null ? desc.SupportConnectionOverrides : false;
        }

        /// <summary>
        /// Get the BaseConnectionTypeDescriptor. We do not support connection that can't be found in this function
        /// </summary>
        /// <param name="connection"></param>
        /// <returns></returns>
        private static BaseConnectionTypeDescriptor GetBaseConnectionTypeDescriptor(Connection connection)
        {
            if (connection == null)
                return null;

            BaseConnectionTypeDescriptor info = null;
            switch (connection.ConnectionType)
            {
                case ConnectionType.DataEntry:
                    // A DataEntry with no ConnectionTypeInfos returns null at once, skipping the
                    // registry fallback below; otherwise only the first entry's type and subtype
                    // are used.
                    if (connection.DataEntry.ConnectionTypeInfos.Length == 0)
                        return null;
                    info = DataEntryConnectionTypeManager.Find(connection.DataEntry.ConnectionTypeInfos[0].DataEntryConnectionType, connection.DataEntry.ConnectionTypeInfos[0].SubConnectionType);
                    break;
                case ConnectionType.Group:
                    info = GroupConnectionTypeManager.Find(connection.GroupDetails.GroupType, connection.GroupDetails.ConnectionSubType);
                    break;
                case ConnectionType.Credential:
                    info = CredentialTypeManager.GetConnectionTypeDescriptor(connection.Credentials.CredentialType, connection.Credentials.ConnectionSubType);
                    break;
                case ConnectionType.SessionTool:
                // MacroTool shares the SessionTool lookup and reads its type from
                // connection.Tools.
                case ConnectionType.MacroTool:
                    info = SessionToolTypeManager.Find(connection.Tools.ConnectionType, connection.Tools.ConnectionSubType);
                    break;
            }

            // The fallback covers both types with no case above and manager lookups that returned
            // null; its ConnectionTypeDescriptor result is stored in the
            // BaseConnectionTypeDescriptor variable.
            if(info == null)
            {
                info = GetConnectionTypeDescriptor(connection.ConnectionType, connection.ConnectionSubType);
            }

            return info;
        }

        /// <summary>
        /// Called once from the static constructor. It adds 78 built-in entries in a fixed order,
        /// and that order becomes lookup priority because GetConnectionTypeDescriptor returns the
        /// first descriptor that accepts a pair.
        /// </summary>
        private static void LoadConnectionTypes()
        {
            _list.Add(new RDPConnectionTypeDescriptor());
            _list.Add(new NativeFtpConnectionTypeDescriptor());
            _list.Add(new VNCConnectionTypeDescriptor());
            _list.Add(new AppleRemoteDesktopConnectionTypeDescriptor());
            _list.Add(new CommandLineConnectionTypeDescriptor());
            _list.Add(new WebBrowserConnectionTypeDescriptor());
            _list.Add(new TeamViewerConnectionTypeDescriptor());
            _list.Add(new LogMeInConnectionTypeDescriptor());
            _list.Add(new CitrixWebConnectionTypeDescriptor());
            _list.Add(new PuttyConnectionTypeDescriptor());
            _list.Add(new FtpConnectionTypeDescriptor());
            _list.Add(new CitrixConnectionTypeDescriptor());
            _list.Add(new VirtualPCConnectionTypeDescriptor());
            _list.Add(new WindowsVirtualPCConnectionTypeDescriptor());
            _list.Add(new VMwareConnectionTypeDescriptor());
            _list.Add(new HyperVConsoleConnectionTypeDescriptor());
            _list.Add(new XenServerConsoleConnectionTypeDescriptor());
            _list.Add(new VMwareConsoleConnectionTypeDescriptor());
            _list.Add(new HostConnectionTypeDescriptor());
            _list.Add(new GatewayConnectionTypeDescriptor());
            _list.Add(new XWindowConnectionTypeDescriptor());
            _list.Add(new DamewareConnectionTypeDescriptor());
            _list.Add(new RadminConnectionTypeDescriptor());
            _list.Add(new PCAnywhereConnectionTypeDescriptor());
            _list.Add(new RemoteAssistanceConnectionTypeDescriptor());
            _list.Add(new VPNConnectionTypeDescriptor());
            _list.Add(new VirtualBoxConnectionTypeDescriptor());
            _list.Add(new VMRCConnectionTypeDescriptor());
            _list.Add(new GroupTypeDescriptor());
            _list.Add(new RootTypeDescriptor());
            _list.Add(new CredentialTypeDescriptor());
            _list.Add(new ConnectionDocumentTypeDescriptor());
            _list.Add(new ContactDescriptor());
            _list.Add(new DataEntryDescriptor());
            _list.Add(new HpRGSConnectionTypeDescriptor());
            _list.Add(new DropBoxExplorerConnectionTypeDescriptor());
            _list.Add(new S3ConnectionTypeDescriptor());
            _list.Add(new DataReportConnectionTypeDescriptor());
            _list.Add(new DatabaseConnectionTypeDescriptor());
            _list.Add(new InventoryReportConnectionTypeDescriptor());
            _list.Add(new PowerShellConnectionTypeDescriptor());
            _list.Add(new IntelAMTConnectionTypeDescriptor());
            _list.Add(new AzureConnectionTypeDescriptor());
            _list.Add(new ScreenConnectConnectionTypeDescriptor());
            _list.Add(new AzureTableStorageConnectionTypeDescriptor());
            _list.Add(new AwsConsoleConnectionTypeDescriptor());
            _list.Add(new OneDriveExplorerConnectionTypeDescriptor());
            _list.Add(new SNMPReportConnectionTypeDescriptor());
            _list.Add(new SessionToolDescriptor());
            _list.Add(new ActiveDirectoryConsoleConnectionTypeDescriptor());
            _list.Add(new ConnectionSyncTypeDescriptor());
            _list.Add(new PlayListConnectionTypeDescriptor());
            _list.Add(new TerminalConsoleConnectionTypeDescriptor());
            _list.Add(new SshTerminalTunnelConnectionTypeDescriptor());
            _list.Add(new PortForwardConnectionTypeDescriptor());
            _list.Add(new SshTerminalConnectionTypeDescriptor());
            _list.Add(new TelnetTerminalConnectionTypeDescriptor());
            _list.Add(new ProxyServerConnectionTypeDescriptor());
            _list.Add(new IDracConnectionTypeDescriptor());
            _list.Add(new ILOConnectionTypeDescriptor());
            _list.Add(new WebDavConnectionTypeDescriptor());
            _list.Add(new ProxyTunnelConnectionTypeDescriptor());
            _list.Add(new ScpConnectionTypeDescriptor());
            _list.Add(new SFTPConnectionTypeDescriptor());
            _list.Add(new BeyondTrustPasswordSafeTypeDescriptor());
            _list.Add(new BeyondTrustPasswordSafeConsoleConnectionTypeDescriptor());
            _list.Add(new WaykConnectionTypeDescriptor());
            _list.Add(new SpiceworksConnectionTypeDescriptor());
            _list.Add(new SplunkConnectionTypeDescriptor());
            _list.Add(new ChromeRemoteDesktopConnectionTypeDescriptor());
            _list.Add(new ControlUpConnectionTypeDescriptor());
            _list.Add(new DeskRollConnectionTypeDescriptor());
            _list.Add(new GoogleDriveConnectionTypeDescriptor());
            _list.Add(new GoToAssistConnectionTypeDescriptor());
            _list.Add(new PowerShellRemoteConsoleConnectionTypeDescriptor());
            _list.Add(new RDCommanderConnectionTypeDescriptor());
            _list.Add(new TeamViewerConsoleConnectionTypeDescriptor());
            _list.Add(new NativeTftpConnectionTypeDescriptor());
            // Runs after every built-in is in the list, so any entry appended during this call
            // sits behind them in lookup order.
            AddOnManager.Load();
        }
    }
}
