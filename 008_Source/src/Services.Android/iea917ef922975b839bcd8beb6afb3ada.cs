/*
 * Resolves which stored credential a connection should use and copies the resulting user name,
 * domain, password and private-key data onto it. A static list of credential resolver descriptors
 * is filled once by the static constructor, and every lookup by credential type and sub-type
 * searches that list. ResolveCredentialInfo turns a credential id into a CredentialInfo: it either
 * matches one of the reserved ids handled by dedicated resolvers, or finds a stored entry and runs
 * it through ResolveCredentials, which picks a descriptor, substitutes variables and executes its
 * resolver. ApplyCredentials and ApplyDomain call ResolveCredentialInfo and then write the result
 * into the fields for the chosen destination. The remaining methods are small helpers that read or
 * write credential-specific data only when a connection is of the Credential type.
 */
namespace Daldevel.RemoteDesktopManager.Managers
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
    using System.Xml.Serialization;
    using System.Collections;
    using System.Data;
    using System.Windows.Forms;
    using Daldevel.Utils;
    using Daldevel.RemoteDesktopManager;
    using Daldevel.RemoteDesktopManager.Services;
    using Daldevel.RemoteDesktopManager.Business;
    using Daldevel.RemoteDesktopManager.Business.Connections;
    using Daldevel.RemoteDesktopManager.Managers;
    using Daldevel.RemoteDesktopManager.Properties;

	internal static partial class CredentialTypeManager
	{
        /// <summary>
        /// Registered descriptors, filled by RegisterDescriptors from the static constructor.
        /// GetDescriptor returns the first entry that matches, so the order of registration decides
        /// which descriptor wins if two share a type and sub-type.
        /// </summary>
        private static readonly List<CredentialResolverConnectionTypeDescriptor> descriptors = new List<CredentialResolverConnectionTypeDescriptor>();

        /// <summary>
        /// Runs once, before the first use of any static member, so the descriptor list is
        /// populated before any lookup.
        /// </summary>
        static CredentialTypeManager()
        {
            RegisterDescriptors();
        }

        /// <summary>
        /// Returns a new array on each call, so callers can enumerate or hold it without affecting
        /// the internal list.
        /// </summary>
        public static CredentialResolverConnectionTypeDescriptor[] Descriptors
        {
            get
            {
                return descriptors.ToArray();
            }
        }

        /// <summary>
        /// Detaches the connection from its current credential source by clearing its credentials
        /// and the link id, then links it to credentialConnection's ID if one is given. Passing
        /// null for credentialConnection leaves the connection with an empty
        /// CredentialConnectionID.
        /// </summary>
        public static void SetCredentialSource(Connection credentialConnection, Connection connection)
        {
            if (connection == null)
            {
                return;
            }

            connection.ClearCredential();
            connection.CredentialConnectionID = string.Empty;

            if (credentialConnection != null)
            {
                connection.CredentialConnectionID = credentialConnection.ID.ToString();
            }
        }

        /// <summary>
        /// Lets the descriptor that handles credentialConnection's type supply a value for a
        /// dynamic field. It returns null when credentialConnection is not of the Credential type
        /// or no registered descriptor matches its type and sub-type.
        /// </summary>
        public static CredentialDynamicParameterBrowseResult BrowseDynamicValue(Connection connection, Connection credentialConnection, string fieldName, string currentValue)
        {
            CredentialResolverConnectionTypeDescriptor descriptor = GetDescriptor(credentialConnection);
            if (descriptor == null)
            {
                return null;
            }

            return descriptor.BrowseDynamicValue(connection, credentialConnection, fieldName, currentValue);
        }

        /// <summary>
        /// Linear search over the registered descriptors. The connection type must match exactly,
        /// while the sub-type comparison ignores case and treats null the same as an empty string.
        /// For example, a descriptor with SubType null matches a request with subType "" or null,
        /// and a SubType of "abc" matches "ABC".
        /// </summary>
        public static CredentialResolverConnectionTypeDescriptor GetDescriptor(CredentialResolverConnectionType connectionType, string subType)
        {
            foreach (var descriptor in descriptors)
            {
                if (descriptor.ConnectionType == connectionType)
                {
                    if (StringUtils.NullToEmpty(descriptor.SubType).ToUpper() == StringUtils.NullToEmpty(subType).ToUpper())
                    {
                        return descriptor;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Only connections of the Credential type have a descriptor. For those, the lookup uses
        /// the credential type and sub-type stored on the connection's Credentials.
        /// </summary>
        public static CredentialResolverConnectionTypeDescriptor GetDescriptor(Connection connection)
        {
            if (connection.ConnectionType != ConnectionType.Credential)
            {
                return null;
            }

            return GetDescriptor(connection.Credentials.CredentialType, connection.Credentials.ConnectionSubType);
        }

        /// <summary>
        /// Returns null for a null connection or one that is not of the Credential type, so callers
        /// can pass any connection.
        /// </summary>
        public static DataConnectionString GetConnectionString(Connection connection)
        {
            if (connection == null)
            {
                return null;
            }

            if (connection.ConnectionType != ConnectionType.Credential)
            {
                return null;
            }

            return connection.Credentials.ToConnectionString();
        }

        /// <summary>
        /// Turns a credential id into a CredentialInfo in three stages. First, it may show a picker
        /// so the user can choose a credential. Next, it matches the id against the reserved ids,
        /// each handled by its own resolver, or otherwise looks up a stored entry. Last, it copies
        /// the resolver's output into the result. It returns null when the input is missing, the
        /// user cancels the picker, or no entry is found. It can throw
        /// UserCancelConnectionException from the private-vault prompt.
        /// </summary>
        public static CredentialInfo ResolveCredentialInfo(Connection connection, string credentialId, CredentialRepositoryDestination destination, CredentialResolveMode resolveMode = CredentialResolveMode.FullResolve)
        {
            if (connection == null)
            {
                return null;
            }

            if (string.IsNullOrEmpty(credentialId))
            {
                return null;
            }

            Connection selectedConnection = null;
            string id = credentialId;
            // Compared before upper-casing, unlike the reserved-id checks further down, which
            // compare upperId.
            bool isPrivateVault = id == EncryptedStrings.Get(15775);

            // Decides whether the user should pick a personal credential. The id must be the
            // personal id or the private-vault id, and no personal connection may be recorded yet,
            // meaning the recorded id equals the string form of Guid.Empty. For VPN the recorded
            // id is read from the VPN settings. For every other destination it is read from the
            // connection itself.
            bool selectPersonal;
            if (destination == CredentialRepositoryDestination.VPN)
            {
                selectPersonal = (id == EncryptedStrings.Get(15483) || isPrivateVault) && connection.VPN.PersonalConnectionID == Guid.Empty.ToString();
            }
            else
            {
                selectPersonal = (id == EncryptedStrings.Get(15483) || isPrivateVault) && connection.PersonalConnectionID == Guid.Empty.ToString();
            }

            // The && binds tighter than ||, so the picker opens in two cases. One is an empty-Guid
            // id with any destination other than UserName. The other is when selectPersonal is
            // true, whatever the destination.
            if (id == Guid.Empty.ToString()
                && destination != CredentialRepositoryDestination.UserName || selectPersonal)
            {
                // The group limits the picker's list. It stays empty for the private vault and for
                // any destination the switch does not name.
                string group = string.Empty;
                if (!isPrivateVault)
                {
                    switch (destination)
                    {
                        case CredentialRepositoryDestination.Host:
                        case CredentialRepositoryDestination.UserDepot:
                            group = connection.CredentialConnectionGroup;
                            break;
                        case CredentialRepositoryDestination.VPN:
                            group = connection.VPN.CredentialConnectionGroup;
                            break;
                        case CredentialRepositoryDestination.Gateway:
                            group = connection.RDP.GatewayCredentialConnectionGroup;
                            break;
                        case CredentialRepositoryDestination.DataEntry:
                            group = connection.DataEntry.CredentialConnectionGroup;
                            break;
                        case CredentialRepositoryDestination.Jump:
                            group = connection.Tools.CredentialConnectionGroup;
                            break;
                    }

                }
                else
                {
                    // In the private-vault case, a picker here means no personal id was recorded
                    // for the connection, typically after a vault search by ApplyCredentials. If a
                    // search string exists and the option is on, the user must confirm with Yes to
                    // continue. Any other answer cancels the whole connection by throwing.
                    if (!string.IsNullOrEmpty(connection.CredentialPrivateVaultSearchString))
                    {
                        if (OptionManager.Options.PromptForCredentialsOnEmptyPrivateVaultSearchResult)
                        {
                            if (Kernel.UIService.ShowYesNoQuestionMessage(string.Format(MsgResources.UnableToFindThePrivateVaultCredentialXDoYouWantToSelectAnotherCredential, connection.CredentialPrivateVaultSearchString)) != DialogResult.Yes)
                            {
                                throw new UserCancelConnectionException();
                            }
                        }
                    }
                }

                // The chosen entry's ID replaces the reserved id, so the rest of the method
                // resolves the picked entry. If the picker returns nothing, the method returns
                // null.
                selectedConnection = Kernel.UIService.ShowSelectCredentialsFromList(group, selectPersonal, isPrivateVault);
                if (selectedConnection != null)
                {
                    id = selectedConnection.ID.ToString();
                }
                else
                {
                    return null;
                }
            }

            if (string.IsNullOrEmpty(id))
            {
                return null;
            }

            CredentialInfo info = new CredentialInfo();
            CredentialResolver resolver;
            // The reserved ids are compared against the upper-cased id, so a lower-case id still
            // matches them.
            string upperId = id.ToUpper();

            if (upperId == EncryptedStrings.Get(14454))
            {
                // Serializes the connection's own credentials to text, replaces variables using
                // this connection, and loads the result back. It then assigns the result to
                // connection.Credentials, so the caller's connection keeps the substituted values.
                string serialized = SerializationManager.SaveObjectToString(connection.Credentials);
                serialized = VariableManager.ReplaceVariables(serialized, connection, 0, true);

                connection.Credentials = SerializationManager.LoadObjectFromString<CredentialsConnection>(serialized, false);
                info.UserName = connection.Credentials.UserName;
                info.Domain = connection.Credentials.Domain;
                resolver = ResolveCredentials(connection.Credentials, connection, destination, CredentialResolveMode.FullResolve);
            }
            else if (upperId == EncryptedStrings.Get(15410))
            {
                // Each of these reserved ids builds its resolver from the connection's own
                // Credentials and executes it directly, without going through a descriptor. The
                // private-vault id at 15775 uses the same personal resolver as the id at 15483.
                resolver = new CredentialMyPersonalCredentialResolver(connection.Credentials);
                resolver.Execute(connection.Credentials, connection, destination);
            }
            else if (upperId == EncryptedStrings.Get(15483))
            {
                resolver = new CredentialPersonalCredentialResolver(connection.Credentials);
                resolver.Execute(connection.Credentials, connection, destination);
            }
            else if (upperId == EncryptedStrings.Get(15556))
            {
                resolver = new CredentialNoneResolver(connection.Credentials);
                resolver.Execute(connection.Credentials, connection, destination);
            }
            else if (upperId == EncryptedStrings.Get(15629))
            {
                resolver = new CredentialInheritedResolver(connection.Credentials);
                resolver.Execute(connection.Credentials, connection, destination);
            }
            else if (upperId == EncryptedStrings.Get(15702))
            {
                resolver = new CredentialParentResolver(connection.Credentials);
                resolver.Execute(connection.Credentials, connection, destination);
            }
            else if (upperId == EncryptedStrings.Get(15775))
            {
                resolver = new CredentialPersonalCredentialResolver(connection.Credentials);
                resolver.Execute(connection.Credentials, connection, destination);
            }
            else
            {
                // Any other id is treated as the ID of a stored entry.
                Connection credentialConnection = ConnectionManager.FindConnection(id);

                if (credentialConnection == null)
                {
                    // When no stored entry is found, one case still succeeds: a picked connection
                    // with the specific name tested here. For that case the literal user name,
                    // domain and password are read from the picked connection, and no resolver
                    // runs.
                    if (selectedConnection != null && selectedConnection.Name == EncryptedStrings.Get(17107))
                    {
                        resolver = null;

                        info.UserName = selectedConnection.Credentials.UserName;
                        info.Domain = selectedConnection.Credentials.Domain;
                        info.Password = selectedConnection.Credentials.Password;
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    // Records that the credential entry was used for this connection and
                    // destination, before any values are read from it.
                    DataEntryConnectionTypeManager.TouchCredentialUsed(credentialConnection, connection, destination);

                    // For a data entry, the user name and domain are taken from its DataEntry
                    // section. Its resolver runs with null credentials and the data entry itself
                    // as the owner.
                    if (credentialConnection.ConnectionType == ConnectionType.DataEntry)
                    {
                        info.UserName = credentialConnection.DataEntry.UserName;
                        info.Domain = credentialConnection.DataEntry.Domain;

                        resolver = new DataEntryCredentialResolver(credentialConnection.Credentials);
                        resolver.Execute(null, credentialConnection, destination);
                    }
                    else
                    {
                        // Serializes the credential entry, replaces variables using the target
                        // connection, and loads the result back. Everything after this point works
                        // on the loaded object, not the one FindConnection returned.
                        string str = SerializationManager.SaveObjectToString(credentialConnection);
                        str = VariableManager.ReplaceVariables(str, connection, 0, true);

                        credentialConnection = SerializationManager.LoadObjectFromString<Connection>(str, false);

                        // A credential-source override on the entry takes priority over the
                        // entry's own credentials.
                        BaseConnectionOverride credentialSource = OverrideManager.FindByTarget(credentialConnection, OverrideMode.CredentialSource);
                        if (credentialSource != null)
                        {
                            if (credentialSource.CredentialsConnection != null)
                            {
                                info.UserName = credentialSource.CredentialsConnection.Credentials.UserName;
                                info.Domain = credentialSource.CredentialsConnection.Credentials.Domain;
                                resolver = ResolveCredentials(credentialSource.CredentialsConnection.Credentials, connection, destination, resolveMode);
                            }
                            else
                            {
                                // When the override has no credentials connection, a temporary
                                // credential connection is built from the override's link fields
                                // and a clone of its credentials. Any of user name, domain or
                                // password left blank in that clone is filled from the override's
                                // own fields. The result is then prepared with full resolve before
                                // its credentials are resolved.
                                var overrideConnection = ConnectionManager.CreateConnectionInstance(ConnectionType.Credential, false);

                                overrideConnection.CredentialConnectionID = credentialSource.CredentialConnectionID;
                                overrideConnection.CredentialConnectionGroup = credentialSource.CredentialConnectionGroup;
                                overrideConnection.CredentialDynamicDescription = credentialSource.CredentialDynamicDescription;
                                overrideConnection.CredentialDynamicValue = credentialSource.CredentialDynamicValue;
                                overrideConnection.PersonalConnectionID = credentialSource.PersonalCredentialConnectionID;

                                overrideConnection.Credentials = credentialSource.Credentials.Clone();
                                if (string.IsNullOrEmpty(overrideConnection.Credentials.UserName))
                                {
                                    overrideConnection.Credentials.UserName = credentialSource.UserName;
                                }
                                if (string.IsNullOrEmpty(overrideConnection.Credentials.Domain))
                                {
                                    overrideConnection.Credentials.Domain = credentialSource.Domain;
                                }
                                if (string.IsNullOrEmpty(overrideConnection.Credentials.Password))
                                {
                                    overrideConnection.Credentials.Password = credentialSource.Password;
                                }

                                overrideConnection = ConnectionManager.Prepare(overrideConnection, true, false, false, true, true, CredentialResolveMode.FullResolve);

                                info.UserName = overrideConnection.Credentials.UserName;
                                info.Domain = overrideConnection.Credentials.Domain;
                                resolver = ResolveCredentials(overrideConnection.Credentials, connection, destination, resolveMode);
                            }
                        }
                        else
                        {
                            info.UserName = credentialConnection.Credentials.UserName;
                            info.Domain = credentialConnection.Credentials.Domain;
                            resolver = ResolveCredentials(credentialConnection.Credentials, connection, destination, resolveMode);

                            // Only this branch returns null when resolution fails. In the two
                            // override branches above, a null resolver leaves info with the user
                            // name and domain already set and no password.
                            if (resolver == null)
                            {
                                return null;
                            }
                        }
                    }
                }
            }

            // Resolver output overwrites any user name and domain set earlier, and adds the
            // password, description and private-key fields. The key type is stored as an int, and
            // ApplyCredentials casts it back.
            if (resolver != null)
            {
                info.UserName = resolver.UserName;
                info.Domain = resolver.Domain;
                info.Password = resolver.Password;
                info.Description = resolver.Description;

                if (resolver.DataPrivateKey != null)
                {
                    info.PrivateKeyConnectionID = resolver.DataPrivateKey.PrivateKeyConnectionID;
                    info.PrivateKeyFileName = resolver.DataPrivateKey.PrivateKeyFileName;
                    info.PrivateKeyData = resolver.DataPrivateKey.PrivateKeyData;
                    info.PrivateKeyOverridePassword = resolver.DataPrivateKey.PrivateKeyOverridePassword;
                    info.PrivateKeyOverrideUsername = resolver.DataPrivateKey.PrivateKeyOverrideUsername;
                    info.PrivateKeyPassPhrase = resolver.DataPrivateKey.PrivateKeyPassPhrase;
                    info.PrivateKeyPromptForPassPhrase = resolver.DataPrivateKey.PrivateKeyPromptForPassPhrase;
                    info.PrivateKeyType = (int)resolver.DataPrivateKey.PrivateKeyType;
                }

                // Copied only when a resolver ran. Otherwise it keeps the default value of a new
                // CredentialInfo.
                info.CanUseInsecure = resolver.CanUseInsecure;
            }

            return info;
        }

		/// <summary>
		/// Builds a five-column table with one row per Credential-type connection whose group
		/// starts with groupFilter. A null or empty filter keeps every credential connection. The
		/// filter prefix and any leading backslashes are removed from the group, and a fixed prefix
		/// is added. For example, filter "A\B" and group "A\B\C" give Substring(3) = "\C", then
		/// "C", then that prefix plus "C".
		/// </summary>
		public static Core.DataTable CreateCredentialTable(IEnumerable<Connection> connections, string groupFilter)
		{
			var dataTable = new Core.DataTable();
			
			dataTable.Columns.Add(new Core.DataColumn(EncryptedStrings.Get(17120)));
			dataTable.Columns.Add(new Core.DataColumn(EncryptedStrings.Get(9339)));
			dataTable.Columns.Add(new Core.DataColumn(EncryptedStrings.Get(1519)));
			dataTable.Columns.Add(new Core.DataColumn(EncryptedStrings.Get(17131)));
			dataTable.Columns.Add(new Core.DataColumn(EncryptedStrings.Get(17148)));

			foreach (var connection in connections)
			{
				if (connection.ConnectionType == ConnectionType.Credential)
				{
					if (string.IsNullOrEmpty(groupFilter) || StringUtils.NullToEmpty(connection.Group).StartsWith(groupFilter))
					{
						// A null filter removes nothing, because length is 0. An empty filter also
						// has length 0.
						var length = groupFilter == null ? 0 : groupFilter.Length;
						var group = StringUtils.NullToEmpty(connection.Group).Substring(length);
						group = EncryptedStrings.Get(17161) + group.TrimStart(new[]
						{
							'\\'
						});
						// Values are added in the same order as the columns added above: group,
						// ID, formatted name, user name, domain.
						dataTable.Rows.Add(new object[]
						{
							group,
							connection.ID,
							connection.NameFormatted,
							connection.Credentials.UserName,
							connection.Credentials.Domain
						});
					}
				}
			}

			return dataTable;
        }

        /// <summary>
        /// A null connection gives Normal. An Inherited default action is replaced by the global
        /// option before being mapped to a mode.
        /// </summary>
        public static OpenConnectionMode GetOpenConnectionMode(Connection connection)
        {
            if (connection == null)
            {
                return OpenConnectionMode.Normal;
            }

            CredentialEntryAction entry = connection.Credentials.DefaultAction;

            if (entry == CredentialEntryAction.Inherited)
            {
                entry = OptionManager.Options.DefaultCredentialEntryAction;
            }

            return ToOpenConnectionMode(entry);
        }

        /// <summary>
        /// Finds the entry that supplies a connection's credentials. A Credential override is
        /// checked first, then a UserName override, and if either exists the entry it names is
        /// returned. Without an override, a link that is not the inherited id is looked up
        /// directly. With the inherited id, the inherited groups are searched instead.
        /// </summary>
        public static Connection FindCredentialSource(Connection connection)
        {
            var connectionOverride = OverrideManager.FindByTarget(connection, OverrideMode.Credential);
            if (connectionOverride == null)
            {
                connectionOverride = OverrideManager.FindByTarget(connection, OverrideMode.UserName);
            }

            if (connectionOverride != null)
            {
                return ConnectionManager.FindConnection(connectionOverride.CredentialConnectionID);
            }
            else
            {
                if (connection.CredentialConnectionID != EncryptedStrings.Get(15629))
                {
                    return ConnectionManager.FindConnection(connection.CredentialConnectionID);
                }
                else
                {
                    var groups = GroupConnectionTypeManager.GetInheritedGroups(connection, true, false);

                    // The groups are walked from the last array element to the first. At each
                    // group the same override checks are made, and the first override found
                    // decides the result. A group whose link is also the inherited id passes the
                    // search on to the next group. A group with an empty link ends the search with
                    // null, and null group entries are skipped.
                    for (int index = groups.Length - 1; index > -1; index--)
                    {
                        var group = groups[index];

                        connectionOverride = OverrideManager.FindByTarget(group, OverrideMode.Credential);
                        if (connectionOverride == null)
                        {
                            connectionOverride = OverrideManager.FindByTarget(group, OverrideMode.UserName);
                        }

                        if (connectionOverride != null)
                        {
                            return ConnectionManager.FindConnection(connectionOverride.CredentialConnectionID);
                        }
                        else if (group != null)
                        {
                            if (group.CredentialConnectionID != EncryptedStrings.Get(15629))
                            {
                                if (string.IsNullOrEmpty(group.CredentialConnectionID))
                                {
                                    return null;
                                }

                                return ConnectionManager.FindConnection(group.CredentialConnectionID);
                            }
                        }
                    }

                    // Every group inherited, or the array was empty, so no source was found.
                    return null;
                }
            }
        }

        /// <summary>
        /// Returns null unless the connection is of the Credential type, in which case the key
        /// comes from its Credentials.
        /// </summary>
        public static DataPrivateKey GetPrivateKey(Connection connection)
        {
            if (connection == null)
            {
                return null;
            }

            if (connection.ConnectionType != ConnectionType.Credential)
            {
                return null;
            }

            return connection.Credentials.ToPrivateKey();
        }

        /// <summary>
        /// Returns null for null credentials or an unregistered type and sub-type. The descriptor
        /// receives a clone, so the resolver is not built on the caller's credentials object.
        /// </summary>
        public static CredentialResolver CreateResolver(CredentialsConnection credentials)
        {
            if (credentials == null)
            {
                return null;
            }

            CredentialResolverConnectionTypeDescriptor descriptor = GetDescriptor(credentials.CredentialType, credentials.ConnectionSubType);
            if (descriptor == null)
            {
                return null;
            }

            credentials = credentials.Clone();

            return descriptor.CreateResolver(credentials);
        }

        /// <summary>
        /// Builds a string key from the type and sub-type. The Null type always gets a fixed prefix
        /// in front of its name and ignores the sub-type. Otherwise the enum name is used alone
        /// when there is no sub-type, or with the sub-type appended directly. For example, a type
        /// named T with sub-type "X" gives "TX".
        /// </summary>
        public static string GetTypeKey(CredentialResolverConnectionType connectionType, string subType)
        {
            if (connectionType == CredentialResolverConnectionType.Null)
            {
                return EncryptedStrings.Get(17166) + connectionType;
            }

            if (string.IsNullOrEmpty(subType))
            {
                return connectionType.ToString();
            }
            else
            {
                return connectionType + subType;
            }
        }

        /// <summary>
        /// False when no descriptor is registered for the credentials' type. Otherwise
        /// SupportManager decides.
        /// </summary>
        public static bool IsSupported(CredentialsConnection credentials)
        {
            CredentialResolverConnectionTypeDescriptor descriptor = GetDescriptor(credentials.CredentialType, credentials.ConnectionSubType);

            if (descriptor != null)
            {
                return SupportManager.IsSupported(descriptor);
            }

            return false;
        }

        /// <summary>
        /// Same check as the overload above, using a type and sub-type passed in directly instead
        /// of read from credentials.
        /// </summary>
        public static bool IsSupported(CredentialResolverConnectionType connectionType, string subType)
        {
            CredentialResolverConnectionTypeDescriptor descriptor = GetDescriptor(connectionType, subType);

            if (descriptor != null)
            {
                return SupportManager.IsSupported(descriptor);
            }

            return false;
        }

        /// <summary>
        /// Resolves a credential id and writes the literal result into the fields for the given
        /// destination. Those fields replace any link to a credential entry. Returns false when
        /// resolution gives no result, and true otherwise, even for destinations the final switch
        /// does not handle.
        /// </summary>
        public static bool ApplyCredentials(Connection connection, string credentialId, CredentialRepositoryDestination destination, string privateVaultSearchString = null, CredentialResolveMode resolveMode = CredentialResolveMode.FullResolve)
        {
            // For the private-vault id, the vault is searched by name first. The search string
            // comes from the argument, or from the connection if the argument is null, and has its
            // variables replaced. The found id is stored on the destination-specific personal
            // field before ResolveCredentialInfo runs, so its picker check sees the search result.
            if (credentialId == EncryptedStrings.Get(15775))
            {
                string myPrivateVaultSearchString = privateVaultSearchString ?? connection.CredentialPrivateVaultSearchString;
                myPrivateVaultSearchString = VariableManager.ReplaceVariables(myPrivateVaultSearchString, connection, 0, true);

                if (destination == CredentialRepositoryDestination.VPN)
                {
                    connection.VPN.PersonalConnectionID = PrivateConnectionManager.FindConnectionIDByName(myPrivateVaultSearchString, true);
                }
                else if (destination == CredentialRepositoryDestination.Gateway)
                {
                    connection.RDP.GatewayPersonalConnectionID = PrivateConnectionManager.FindConnectionIDByName(myPrivateVaultSearchString, true);
                }
                else if (destination == CredentialRepositoryDestination.DataEntry)
                {
                    connection.DataEntry.PersonalConnectionID = PrivateConnectionManager.FindConnectionIDByName(myPrivateVaultSearchString, true);
                }
                else
                {
                    connection.PersonalConnectionID = PrivateConnectionManager.FindConnectionIDByName(myPrivateVaultSearchString, true);
                }
            }

            var info = ResolveCredentialInfo(connection, credentialId, destination, resolveMode);
            if (info == null)
            {
                return false;
            }

            // With Automatic user-name format, the format of the entry that supplied the
            // credentials is copied. The reserved ids that have no single source entry leave the
            // format unchanged.
            if (connection.UserNameFormat == ConnectionUserNameFormat.Automatic)
            {
                Connection source = null;

                if (credentialId == EncryptedStrings.Get(15483))
                {
                    source = PrivateConnectionManager.FindConnection(connection.PersonalConnectionID);
                }
                else if (credentialId == EncryptedStrings.Get(15410))
                {
                    source = TemplateManager.CreateMyPersonalCredentials(false);
                }
                else if (credentialId == EncryptedStrings.Get(15556) || credentialId == EncryptedStrings.Get(14454) || credentialId == EncryptedStrings.Get(15629))
                {
                    source = null;
                }
                else if (credentialId == EncryptedStrings.Get(15775))
                {
                    source = PrivateConnectionManager.FindConnection(connection.PersonalConnectionID);
                }
                else
                {
                    source = ConnectionManager.FindConnection(credentialId);
                }

                if (source != null)
                {
                    connection.UserNameFormat = source.UserNameFormat;
                }
            }

            // For inherited credentials, the resolved private-key fields are rebuilt into a
            // DataPrivateKey. The key is written through the connection's type descriptor only
            // when it differs from a default, empty key, so an inherited entry without a key does
            // not overwrite the connection's own.
            if (credentialId == EncryptedStrings.Get(15629))
            {
                DataPrivateKey key = new DataPrivateKey();

                key.PrivateKeyConnectionID = info.PrivateKeyConnectionID;
                key.PrivateKeyFileName = info.PrivateKeyFileName;
                key.PrivateKeyData = info.PrivateKeyData;
                key.PrivateKeyOverridePassword = info.PrivateKeyOverridePassword;
                key.PrivateKeyOverrideUsername = info.PrivateKeyOverrideUsername;
                key.PrivateKeyPassPhrase = info.PrivateKeyPassPhrase;
                key.PrivateKeyPromptForPassPhrase = info.PrivateKeyPromptForPassPhrase;
                key.PrivateKeyType = (PrivateKeyType)info.PrivateKeyType;

                if (!DataPrivateKey.IsEqual(key, new DataPrivateKey()))
                {
                    var privateKey = TypeDescriptorManager.GetConnectionTypeDescriptorInfo(connection);

                    privateKey.SetPrivateKey(connection, key);
                }
            }

            // This can only switch the insecure flag off, never on.
            if (!info.CanUseInsecure)
            {
                connection.Credentials.CanUseInsecure = false;
            }

            // For each handled destination, the link fields are cleared and the resolved user
            // name, domain and password are written as literal values. The connection then keeps
            // working even if the credential entry changes or disappears.
            switch (destination)
            {
                case CredentialRepositoryDestination.Host:
                    connection.CredentialConnectionID = string.Empty;
                    connection.PersonalConnectionID = string.Empty;
                    connection.CredentialDynamicValue = string.Empty;
                    connection.HostUserName = info.UserName;
                    connection.HostDomain = info.Domain;
                    connection.HostPassword = info.Password;
                    break;

                // VPN fields are set through the VPN type's descriptor, and nothing changes when
                // the VPN application type is not found.
                case CredentialRepositoryDestination.VPN:
                    var vpnDescriptor = Kernel.VPNService.Find(connection.VPN.Application, connection.VPN.ApplicationSubType);

                    if (vpnDescriptor != null)
                    {
                        connection.VPN.VPNCredentialConnectionID = string.Empty;
                        connection.VPN.PersonalConnectionID = string.Empty;
                        connection.VPN.CredentialDynamicValue = string.Empty;

                        vpnDescriptor.SetUserName(connection, info.UserName);
                        vpnDescriptor.SetDomain(connection, info.Domain);
                        vpnDescriptor.SetPassword(connection, info.Password);
                    }
                    break;

                case CredentialRepositoryDestination.Gateway:
                    connection.RDP.GatewayCredentialConnectionID = string.Empty;
                    connection.RDP.GatewayPrivateVaultSearchString = string.Empty;
                    connection.RDP.GatewayPersonalConnectionID = string.Empty;
                    connection.RDP.GatewayCredentialDynamicValue = string.Empty;
                    connection.RDP.GatewayUserName = info.UserName;
                    connection.RDP.GatewayDomain = info.Domain;
                    connection.RDP.GatewayPassword = info.Password;
                    break;

                case CredentialRepositoryDestination.Jump:
                    connection.Tools.CredentialConnectionID = string.Empty;
                    connection.Tools.PersonalConnectionID = string.Empty;
                    connection.Tools.CredentialDynamicValue = string.Empty;

                    connection.Tools.UserName = info.UserName;
                    connection.Tools.Domain = info.Domain;
                    connection.Tools.Password = info.Password;
                    break;

                // A data entry can have both the Credential and the Website type, in which case
                // both sets of fields receive the same values.
                case CredentialRepositoryDestination.DataEntry:
                    if (connection.DataEntry.HasType(DataEntryConnectionType.Credential))
                    {
                        connection.DataEntry.UserName = info.UserName;
                        connection.DataEntry.Domain = info.Domain;
                        connection.DataEntry.Password = info.Password;
                    }

                    if (connection.DataEntry.HasType(DataEntryConnectionType.Website))
                    {
                        connection.DataEntry.WebUserName = info.UserName;
                        connection.DataEntry.WebDomain = info.Domain;
                        connection.DataEntry.WebPassword = info.Password;
                    }
                    break;

                case CredentialRepositoryDestination.ApplicationSendKey:
                    if (connection.DataEntry.HasType(DataEntryConnectionType.Application))
                    {
                        connection.DataEntry.ApplicationSendKeyUsername = info.UserName;
                        connection.DataEntry.ApplicationSendKeyPassword = info.Password;
                    }
                    break;

                case CredentialRepositoryDestination.Putty:
                    connection.Putty.ProxyUserName = info.UserName;
                    connection.Putty.ProxyDomain = info.Domain;
                    connection.Putty.ProxyPassword = info.Password;
                    break;
            }

            return true;
        }

        /// <summary>
        /// Sets only the domain, and only when credentialId names a stored Credential entry of the
        /// Null type. Resolution uses the UserName destination, so an empty-Guid id does not open
        /// the picker unless the personal condition in ResolveCredentialInfo applies.
        /// </summary>
        public static void ApplyDomain(Connection connection, string credentialId, CredentialRepositoryDestination destination)
        {
            if (!IsDefaultCredentialEntry(credentialId))
            {
                return;
            }

            var info = ResolveCredentialInfo(connection, credentialId, CredentialRepositoryDestination.UserName, CredentialResolveMode.FullResolve);
            if (info == null)
            {
                return;
            }

            switch (destination)
            {
                case CredentialRepositoryDestination.Host:
                    connection.HostDomain = info.Domain;
                    break;

                case CredentialRepositoryDestination.VPN:
                    var vpnDescriptor = VPNManager.Find(connection.VPN.Application, connection.VPN.ApplicationSubType);

                    if (vpnDescriptor != null)
                    {
                        vpnDescriptor.SetDomain(connection, info.Domain);
                    }
                    break;

                case CredentialRepositoryDestination.Gateway:
                    connection.RDP.GatewayDomain = info.Domain;
                    break;

                case CredentialRepositoryDestination.DataEntry:
                    connection.DataEntry.Domain = info.Domain;
                    break;
            }
        }

        /// <summary>
        /// Builds a resolver for the credentials, sets its resolve mode and lets it inject a
        /// dynamic value. The credentials are then serialized, the owner's linked variables are
        /// replaced, and the result is loaded back before Execute runs on it. Returns null when no
        /// descriptor matches or Execute reports failure, otherwise the executed resolver, whose
        /// properties hold the results.
        /// </summary>
        public static CredentialResolver ResolveCredentials(CredentialsConnection credentials, Connection owner, CredentialRepositoryDestination destination, CredentialResolveMode resolveMode = CredentialResolveMode.FullResolve)
        {
            var resolver = CreateResolver(credentials);

            if (resolver == null)
            {
                return null;
            }

            resolver.CredentialResolveMode = resolveMode;
            resolver.InjectDynamicValue(credentials, owner, destination);
            // InjectDynamicValue runs before this round trip, so anything it wrote into
            // credentials is carried into the copy that Execute receives.
            credentials = SerializationManager.LoadObjectFromString<CredentialsConnection>(VariableManager.ResolveLinkedOwnerVariables(SerializationManager.SaveObjectToString(credentials), owner), false);

            if (!resolver.Execute(credentials, owner, destination))
            {
                return null;
            }

            return resolver;
        }

        /// <summary>
        /// Changes credential connections only. Calls with any other connection, or null, do
        /// nothing.
        /// </summary>
        public static void SetConnectionString(Connection connection, DataConnectionString connectionString)
        {
            if (connection == null)
            {
                return;
            }

            if (connection.ConnectionType != ConnectionType.Credential)
            {
                return;
            }

            connection.Credentials.SetConnectionString(connectionString);
        }

        /// <summary>
        /// Same check as SetConnectionString: only Credential-type connections receive the key.
        /// </summary>
        public static void SetPrivateKey(Connection connection, DataPrivateKey privateKey)
        {
            if (connection == null)
            {
                return;
            }

            if (connection.ConnectionType != ConnectionType.Credential)
            {
                return;
            }

            connection.Credentials.SetPrivateKey(privateKey);
        }

        /// <summary>
        /// Looks the id up in the private store when isPrivate is true, otherwise in the main
        /// store. Returns false when the entry is missing, not of the Credential type, or has no
        /// registered descriptor.
        /// </summary>
        public static bool SupportsDynamicValue(string connectionId, bool isPrivate = false)
        {
            var connection = isPrivate ? PrivateConnectionManager.FindConnection(connectionId) : ConnectionManager.FindConnection(connectionId);

            if (connection == null)
            {
                return false;
            }

            var descriptor = GetDescriptor(connection);

            if (descriptor == null)
            {
                return false;
            }

            return descriptor.SupportCredentialDynamicValue(connection);
        }

        /// <summary>
        /// Maps a credential entry action to an open mode with the same name. An unlisted action,
        /// such as Inherited reaching here, maps to ApplyEntry.
        /// </summary>
        private static OpenConnectionMode ToOpenConnectionMode(CredentialEntryAction action)
        {
            switch (action)
            {
                case CredentialEntryAction.ApplyEntry:
                    return OpenConnectionMode.ApplyEntry;

                case CredentialEntryAction.Skip:
                    return OpenConnectionMode.Skip;

                case CredentialEntryAction.Normal:
                    return OpenConnectionMode.Normal;

                case CredentialEntryAction.ForcedResolve:
                    return OpenConnectionMode.ForcedResolve;

                case CredentialEntryAction.FullCredentialResolve:
                    return OpenConnectionMode.FullCredentialResolve;

                default:
                    return OpenConnectionMode.ApplyEntry;
            }
        }

        /// <summary>
        /// True only for a stored Credential-type entry whose credential type is Null.
        /// </summary>
        private static bool IsDefaultCredentialEntry(string connectionId)
        {
            var connection = ConnectionManager.FindConnection(connectionId);

            if (connection == null || connection.ConnectionType != ConnectionType.Credential)
            {
                return false;
            }

            return connection.Credentials.CredentialType == CredentialResolverConnectionType.Null;
        }

        /// <summary>
        /// The first five descriptors are always registered. The rest are added only when the
        /// ApplicationManager flag tested here is true, so on other builds those types have no
        /// descriptor: GetDescriptor returns null for them and IsSupported returns false.
        /// </summary>
        private static void RegisterDescriptors()
        {
            descriptors.Add(new DefaultCredentialResolverConnectionTypeDescriptor());
            descriptors.Add(new ConnectionStringCredentialResolverConnectionTypeDescriptor());
            descriptors.Add(new PrivateKeyCredentialResolverConnectionTypeDescriptor());
            descriptors.Add(new OTPCredentialResolverConnectionTypeDescriptor());
            descriptors.Add(new PasswordListResolverConnectionTypeDescriptor());

            if (ApplicationManager.IsRemoteDesktopManager)
            {
                descriptors.Add(new AppleKeyChainCredentialResolverConnectionTypeDescriptor());
                descriptors.Add(new LastPassCredentialResolverConnectionTypeDescriptor());
                descriptors.Add(new PasswordBoxCredentialResolverConnectionTypeDescriptor());
                descriptors.Add(new FirefoxCredentialResolverConnectionTypeDescriptor());
                descriptors.Add(new GoogleChromeCredentialResolverConnectionTypeDescriptor());
                descriptors.Add(new KeePassCredentialResolverConnectionTypeDescriptor());
                descriptors.Add(new PasswordSafeCredentialResolverConnectionTypeDescriptor());
                descriptors.Add(new SecretServerCredentialResolverConnectionTypeDescriptor());
                descriptors.Add(new PasswordVaultManagerCredentialResolverConnectionTypeDescriptor());
                descriptors.Add(new PasswordstateCredentialResolverConnectionTypeDescriptor());
                descriptors.Add(new PleasantPasswordServerCredentialResolverConnectionTypeDescriptor());
                descriptors.Add(new DashlaneCredentialResolverConnectionTypeDescriptor());
                descriptors.Add(new ZohoVaultCredentialResolverConnectionTypeDescriptor());
                descriptors.Add(new StickyPasswordCredentialResolverConnectionTypeDescriptor());
                descriptors.Add(new CyberArkAimCredentialResolverConnectionTypeDescriptor());
                descriptors.Add(new TeamPassCredentialResolverConnectionTypeDescriptor());
                descriptors.Add(new TrueKeyCredentialResolverConnectionTypeDescriptor());
                descriptors.Add(new RoboFormCredentialResolverConnectionTypeDescriptor());
            }
        }
    }
}
