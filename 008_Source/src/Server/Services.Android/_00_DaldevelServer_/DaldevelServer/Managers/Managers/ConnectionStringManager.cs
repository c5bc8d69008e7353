/*
 * Maps connection-string data source and data provider types to and from their display names, and
 * reads or rewrites single keys such as host, user id and password inside a connection string. The
 * lookups build on one another: a data source type gives its allowed provider types, and those are
 * turned into display names by the same switch used for a single provider. Reading and writing
 * both parse with SqlConnectionStringBuilder. The public update first looks for an alias the
 * string already uses; only when none is found does it use a per-provider default name, chosen by
 * the first entry of the alias list. Parse failures are caught and returned as an empty string,
 * and the only shared state is the cached SQL Compact probe result.
 */
namespace Daldevel.RemoteDesktopManager.Managers
{
    using System;
    using System.Collections.Generic;
    using System.Data.SqlClient;
    using System.Reflection;
    using Daldevel.RemoteDesktopManager.Business;
    using Daldevel.Utils;

    public static class ConnectionStringManager
    {
        public const string DataProviderOdbcDataProviderDisplayName = ".NET Framework Data Provider for ODBC";
        public const string DataProviderOleDBDataProviderDisplayName = ".NET Framework Data Provider for OLE DB";
        public const string DataProviderOracleDataProviderDisplayName = ".NET Framework Data Provider for Oracle";
        public const string DataProviderSqlDataProviderDisplayName = ".NET Framework Data Provider for SQL Server";
        public const string DataSourceAccessDataSourceDisplayName = "Microsoft Access Database File";
        public const string DataSourceOdbcDataSourceDisplayName = "Microsoft ODBC Data Source";
        public const string DataSourceOracleDataSourceDisplayName = "Oracle Database";
        public const string DataSourceSqlDataSourceDisplayName = "Microsoft SQL Server";
        public const string DataSourceSqlFileDataSourceDisplayName = "Microsoft SQL Server Database File";

        /// <summary>
        /// Null means the probe has not run yet; once set, true or false is the stored result of
        /// the first probe and every later read returns it.
        /// </summary>
        private static bool? _isSqlCompactInstalled;
        /// <summary>
        /// Read by both display-name lists and by the lookup methods; when non-empty it adds SQL
        /// Compact entries to the lists and to the name-to-type mappings.
        /// </summary>
        private static readonly string _sqlCeDataProviderDisplayName = string.Empty;
        private static readonly string _sqlCeDataSourceDisplayName = string.Empty;

        public static string[] DataProviderDisplayNames
        {
            get
            {
                // Each read builds a fresh array, so a caller may change the result without
                // affecting other callers; the SQL Compact provider name is added last only when
                // it is non-empty.
                if (string.IsNullOrEmpty(SqlCeDataProviderDisplayName))
                {
                    return new[]
                    {
                        DataProviderSqlDataProviderDisplayName,
                        DataProviderOracleDataProviderDisplayName,
                        DataProviderOleDBDataProviderDisplayName,
                        DataProviderOdbcDataProviderDisplayName,
                    };
                }
                else
                {
                    return new[]
                    {
                        DataProviderSqlDataProviderDisplayName,
                        DataProviderOracleDataProviderDisplayName,
                        DataProviderOleDBDataProviderDisplayName,
                        DataProviderOdbcDataProviderDisplayName,
                        SqlCeDataProviderDisplayName,
                    };
                }
            }
        }

        public static string[] DataSourceDisplayNames
        {
            get
            {
                // The same rule applies here, based on the SqlCe provider name: the SQL Compact
                // source entry is added last only when that name is non-empty.
                if (string.IsNullOrEmpty(SqlCeDataProviderDisplayName))
                {
                    return new[]
                    {
                        DataSourceSqlDataSourceDisplayName,
                        DataSourceSqlFileDataSourceDisplayName,
                        DataSourceOracleDataSourceDisplayName,
                        DataSourceAccessDataSourceDisplayName,
                        DataSourceOdbcDataSourceDisplayName,
                    };
                }
                else
                {
                    return new[]
                    {
                        DataSourceSqlDataSourceDisplayName,
                        DataSourceSqlFileDataSourceDisplayName,
                        DataSourceOracleDataSourceDisplayName,
                        DataSourceAccessDataSourceDisplayName,
                        DataSourceOdbcDataSourceDisplayName,
                        SqlCeDataSourceDisplayName,
                    };
                }
            }
        }

        /// <summary>
        /// Aliases are tried in this order when reading or finding the host key. Element 0 must
        /// stay "Data Source", because GetDefaultParamNameFromProvider compares a caller's first
        /// list entry against it to recognize a host lookup.
        /// </summary>
        public static string[] HostParamNames
        {
            get
            {
                return new[]
                {
                    @"Data Source",
                    "User ID",
                    "server",
                    "host",
                    "Dsn",
                    "Address",
                    "Addr",
                    "Network Address",
                };
            }
        }

        public static bool IsSqlCompactInstalled
        {
            get
            {
                if (_isSqlCompactInstalled == null)
                {
                    try
                    {
                        // LoadWithPartialName returns null when no matching assembly is found, and
                        // any exception during the attempt also counts as not installed; either
                        // result is cached.
                        var assembly = Assembly.LoadWithPartialName("System.Data.SqlServerCe");
                        _isSqlCompactInstalled = assembly != null;
                    }
                    catch
                    {
                        _isSqlCompactInstalled = false;
                    }
                }

                return _isSqlCompactInstalled.GetValueOrDefault();
            }
        }

        /// <summary>
        /// Element 0, "Password", is what GetDefaultParamNameFromProvider uses to recognize a
        /// password lookup.
        /// </summary>
        public static string[] PasswordParamNames
        {
            get
            {
                return new[]
                {
                    "Password",
                    @"Pwd",
                };
            }
        }

        public static string SqlCeDataProviderDisplayName
        {
            get
            {
                return _sqlCeDataProviderDisplayName;
            }
        }

        public static string SqlCeDataSourceDisplayName
        {
            get
            {
                return _sqlCeDataSourceDisplayName;
            }
        }

        /// <summary>
        /// Element 0, "Uid", is what GetDefaultParamNameFromProvider uses to recognize a user id
        /// lookup.
        /// </summary>
        public static string[] UserIdParamNames
        {
            get
            {
                return new[]
                {
                    "Uid",
                    "User ID",
                    "User",
                };
            }
        }

        /// <summary>
        /// Enum values with no case here fall through and return an empty string.
        /// </summary>
        public static string GetDataProviderDisplayNameFromType(ConnectionStringDataProviderType providerType)
        {
            switch (providerType)
            {
                case ConnectionStringDataProviderType.OdbcProvider:
                    return DataProviderOdbcDataProviderDisplayName;

                case ConnectionStringDataProviderType.OleDbProvider:
                    return DataProviderOleDBDataProviderDisplayName;

                case ConnectionStringDataProviderType.OracleProvider:
                    return DataProviderOracleDataProviderDisplayName;

                case ConnectionStringDataProviderType.SqlProvider:
                    return DataProviderSqlDataProviderDisplayName;

                case ConnectionStringDataProviderType.SqlCePrivider:
                    return SqlCeDataProviderDisplayName;

                default:
                    break;
            }

            return string.Empty;
        }

        public static ConnectionStringDataProviderType GetDataProviderTypeFromDisplayName(string displayName)
        {
            // Names are compared exactly and case-sensitively with ==. A name that matches none of
            // them, null included, falls back to SqlProvider, so callers cannot tell an unknown
            // name from the SQL Server one.
            if (DataProviderSqlDataProviderDisplayName == displayName)
            {
                return ConnectionStringDataProviderType.SqlProvider;
            }

            // This check comes second, so if the SqlCe name ever equalled the ODBC, OLE DB or
            // Oracle name, SqlCe would be returned instead.
            if (SqlCeDataProviderDisplayName == displayName)
            {
                return ConnectionStringDataProviderType.SqlCePrivider;
            }

            if (DataProviderOdbcDataProviderDisplayName == displayName)
            {
                return ConnectionStringDataProviderType.OdbcProvider;
            }

            if (DataProviderOleDBDataProviderDisplayName == displayName)
            {
                return ConnectionStringDataProviderType.OleDbProvider;
            }

            if (DataProviderOracleDataProviderDisplayName == displayName)
            {
                return ConnectionStringDataProviderType.OracleProvider;
            }

            return ConnectionStringDataProviderType.SqlProvider;
        }

        public static ConnectionStringDataProviderType[] GetDataProviderTypesFromDataSource(ConnectionStringDataSourceType sourceType)
        {
            // Returns the providers that can serve each source, in the order listed. Oracle and
            // SQL Server sources accept both their native provider and OLE DB, and a source with
            // no case gets an empty array.
            switch (sourceType)
            {
                case ConnectionStringDataSourceType.AccessDataSource:
                    return new[]
                    {
                        ConnectionStringDataProviderType.OleDbProvider,
                    };

                case ConnectionStringDataSourceType.OdbcDataSource:
                    return new[]
                    {
                        ConnectionStringDataProviderType.OdbcProvider,
                    };

                case ConnectionStringDataSourceType.OracleDataSource:
                    return new[]
                    {
                        ConnectionStringDataProviderType.OracleProvider,
                        ConnectionStringDataProviderType.OleDbProvider,
                    };

                case ConnectionStringDataSourceType.SqlDataSource:
                    return new[]
                    {
                        ConnectionStringDataProviderType.SqlProvider,
                        ConnectionStringDataProviderType.OleDbProvider,
                    };

                case ConnectionStringDataSourceType.SqlFileDataSource:
                    return new[]
                    {
                        ConnectionStringDataProviderType.SqlProvider,
                    };

                case ConnectionStringDataSourceType.SqlCeDataSource:
                    return new[]
                    {
                        ConnectionStringDataProviderType.SqlCePrivider,
                    };
            }

            return new ConnectionStringDataProviderType[] { };
        }

        public static string[] GetDataProvidersDisplayNamesFromDataSource(ConnectionStringDataSourceType sourceType)
        {
            var providersDisplayNames = new List<string>();

            // For example, OracleDataSource gives the Oracle and OLE DB provider types, which
            // become their two display names in that order; an unhandled source gives an empty
            // array.
            var providers = GetDataProviderTypesFromDataSource(sourceType);
            providers.ForEach(provider => providersDisplayNames.Add(GetDataProviderDisplayNameFromType(provider)));

            return providersDisplayNames.ToArray();
        }

        public static string GetDataSourceDisplayNameFromType(ConnectionStringDataSourceType sourceType)
        {
            switch (sourceType)
            {
                case ConnectionStringDataSourceType.AccessDataSource:
                    return DataSourceAccessDataSourceDisplayName;

                case ConnectionStringDataSourceType.OdbcDataSource:
                    return DataSourceOdbcDataSourceDisplayName;

                case ConnectionStringDataSourceType.OracleDataSource:
                    return DataSourceOracleDataSourceDisplayName;

                case ConnectionStringDataSourceType.SqlDataSource:
                    return DataSourceSqlDataSourceDisplayName;

                case ConnectionStringDataSourceType.SqlFileDataSource:
                    return DataSourceSqlFileDataSourceDisplayName;

                case ConnectionStringDataSourceType.SqlCeDataSource:
                    return SqlCeDataSourceDisplayName;
            }

            return string.Empty;
        }

        public static ConnectionStringDataSourceType GetDataSourceTypeFromDisplayName(string displayName)
        {
            // Uses the same fallback rule as the provider lookup: any unmatched display name maps
            // to SqlDataSource.
            if (DataSourceOracleDataSourceDisplayName == displayName)
            {
                return ConnectionStringDataSourceType.OracleDataSource;
            }

            if (DataSourceSqlDataSourceDisplayName == displayName)
            {
                return ConnectionStringDataSourceType.SqlDataSource;
            }

            if (DataSourceSqlFileDataSourceDisplayName == displayName)
            {
                return ConnectionStringDataSourceType.SqlFileDataSource;
            }

            if (DataSourceOdbcDataSourceDisplayName == displayName)
            {
                return ConnectionStringDataSourceType.OdbcDataSource;
            }

            if (DataSourceAccessDataSourceDisplayName == displayName)
            {
                return ConnectionStringDataSourceType.AccessDataSource;
            }

            if (SqlCeDataSourceDisplayName == displayName)
            {
                return ConnectionStringDataSourceType.SqlCeDataSource;
            }

            return ConnectionStringDataSourceType.SqlDataSource;
        }

        public static string GetParamValueFromConnectionString(string connectionString, IEnumerable<string> paramNames)
        {
            // Null or empty input returns empty without parsing.
            if (string.IsNullOrEmpty(connectionString))
            {
                return string.Empty;
            }

            try
            {
                // The SQL Server builder parses strings for every provider. A keyword it does not
                // accept makes the constructor throw, and the catch turns that into an empty
                // result, so an ODBC string with a Dsn key yields empty.
                var builder = new SqlConnectionStringBuilder(connectionString);

                // Names are tried in list order and the first one the builder resolves wins; the
                // builder maps its own synonyms, such as server or addr for Data Source, to one
                // keyword.
                foreach (var paramName in paramNames)
                {
                    if (builder.TryGetValue(paramName, out object paramValue))
                    {
                        return paramValue.ToString();
                    }
                }

                return string.Empty;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        public static bool SupportConnectionString(Connection connection)
        {
            // Null connections and any connection type without a case below are unsupported.
            if (connection == null)
            {
                return false;
            }

            switch (connection.ConnectionType)
            {
                case ConnectionType.CredentialConnection:
                    // Credential and group entries qualify only for their specific
                    // connection-string sub-type, while SQL driver entries always qualify.
                    return connection.Credentials.CredentialType == CredentialResolverConnectionType.ValidateConnectionStringCredentialType;

                case ConnectionType.Group:
                    return connection.GroupDetails.GroupType == GroupConnectionType.ValidateConnectionStringGroup;

                case ConnectionType.SQLDriver:
                    return true;

                default:
                    return false;
            }
        }

        public static string UpdateConnectionStringToNewValue(string connectionString, string[] paramNames, string newValue, ConnectionStringDataProviderType providerType)
        {
            // When both the string and the value are empty there is nothing to write, so empty is
            // returned. An empty string with a value carries on and creates the key from scratch:
            // an empty string, PasswordParamNames, value x and SqlProvider resolve to Password and
            // produce Password=x.
            if (string.IsNullOrEmpty(connectionString))
            {
                if (string.IsNullOrEmpty(newValue))
                {
                    return string.Empty;
                }
            }

            // Reuses the alias already found in the string, so the existing key is replaced
            // instead of a second spelling being added.
            var oldValueParamName = GetParamNameFromConnectionString(connectionString, paramNames);

            if (string.IsNullOrEmpty(oldValueParamName))
            {
                // paramNames must be non-empty here, because its first element selects the host,
                // user id or password default; a list whose first element is none of those gives
                // an empty name.
                oldValueParamName = GetDefaultParamNameFromProvider(providerType, paramNames[0]);
            }

            // No key name could be found, for example a user id for SQL Compact, so empty is
            // returned and the string is not rewritten.
            if (string.IsNullOrEmpty(oldValueParamName))
            {
                return string.Empty;
            }

            return UpdateConnectionStringToNewValue(connectionString, oldValueParamName, newValue);
        }

        /// <summary>
        /// SQL Server, Oracle and SQL Compact use Address; OLE DB and ODBC use Data Source; any
        /// other value uses Address.
        /// </summary>
        private static string GetDefaultHostParamName(ConnectionStringDataProviderType providerType)
        {
            switch (providerType)
            {
                case ConnectionStringDataProviderType.SqlProvider:
                case ConnectionStringDataProviderType.OracleProvider:
                case ConnectionStringDataProviderType.SqlCePrivider:
                    return "Address";

                case ConnectionStringDataProviderType.OleDbProvider:
                case ConnectionStringDataProviderType.OdbcProvider:
                    return "Data Source";

                default:
                    return "Address";
            }
        }

        /// <summary>
        /// Dispatches on the first entry of a known alias list, so callers must pass
        /// HostParamNames, UserIdParamNames or PasswordParamNames, or a list with the same first
        /// element, to get a default.
        /// </summary>
        private static string GetDefaultParamNameFromProvider(ConnectionStringDataProviderType providerType, string paramName)
        {
            if (paramName == HostParamNames[0])
            {
                return GetDefaultHostParamName(providerType);
            }

            if (paramName == UserIdParamNames[0])
            {
                return GetDefaultUserIdParamName(providerType);
            }

            if (paramName == PasswordParamNames[0])
            {
                return GetDefaultPasswordParamName(providerType);
            }

            return string.Empty;
        }

        /// <summary>
        /// OLE DB and ODBC get Pwd, and every other provider value gets Password.
        /// </summary>
        private static string GetDefaultPasswordParamName(ConnectionStringDataProviderType providerType)
        {
            switch (providerType)
            {
                case ConnectionStringDataProviderType.SqlProvider:
                case ConnectionStringDataProviderType.OracleProvider:
                case ConnectionStringDataProviderType.SqlCePrivider:
                    return "Password";

                case ConnectionStringDataProviderType.OleDbProvider:
                case ConnectionStringDataProviderType.OdbcProvider:
                    return "Pwd";

                default:
                    return "Password";
            }
        }

        /// <summary>
        /// SQL Compact has no default user key and returns empty, so the public update returns
        /// empty when such a string has no user alias the builder reports.
        /// </summary>
        private static string GetDefaultUserIdParamName(ConnectionStringDataProviderType providerType)
        {
            switch (providerType)
            {
                case ConnectionStringDataProviderType.SqlProvider:
                case ConnectionStringDataProviderType.OracleProvider:
                    return "User";

                case ConnectionStringDataProviderType.SqlCePrivider:
                    return string.Empty;

                case ConnectionStringDataProviderType.OleDbProvider:
                case ConnectionStringDataProviderType.OdbcProvider:
                    return "User ID";

                default:
                    return "User";
            }
        }

        /// <summary>
        /// Works like GetParamValueFromConnectionString but returns the matching alias instead of
        /// its value; a parse failure or no match gives empty, which sends the caller to the
        /// provider default.
        /// </summary>
        private static string GetParamNameFromConnectionString(string connectionString, IEnumerable<string> paramNames)
        {
            if (string.IsNullOrEmpty(connectionString))
            {
                return string.Empty;
            }

            try
            {
                var builder = new SqlConnectionStringBuilder(connectionString);

                foreach (var paramName in paramNames)
                {
                    if (builder.ContainsKey(paramName))
                    {
                        return paramName;
                    }
                }

                return string.Empty;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        private static string UpdateConnectionStringToNewValue(string connectionString, string paramName, string newValue)
        {
            // Same guard as the public overload: an empty string with no value has nothing to
            // write.
            if (string.IsNullOrEmpty(connectionString) && string.IsNullOrEmpty(newValue))
            {
                return string.Empty;
            }

            try
            {
                var builder = new SqlConnectionStringBuilder(connectionString);

                // An existing key is removed first. An empty or null newValue then leaves it
                // removed, so passing no value deletes the key, while a non-empty value is added
                // back under the same name.
                if (builder.ContainsKey(paramName))
                {
                    var result = builder.Remove(paramName);

                    if (!string.IsNullOrEmpty(newValue))
                    {
                        builder.Add(paramName, newValue);
                    }

                    return builder.ConnectionString;
                }

                // When the key is absent it is added only if there is a value; otherwise the
                // string comes back as the builder rebuilds it.
                if (!string.IsNullOrEmpty(newValue))
                {
                    builder.Add(paramName, newValue);
                }

                return builder.ConnectionString;
            }
            catch (Exception)
            {
                // Any parse or Add failure returns empty instead of the input, so the caller gets
                // an empty connection string, not the original one.
                return string.Empty;
            }
        }
    }
}
