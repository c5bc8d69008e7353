using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// One entry row as read from a database data source: its stored text, then the decrypted text and the entry.
    /// </summary>
    public class DatabaseConnectionInformation
    {
        public Guid ConnectionID { get; set; }

        public string Value { get; set; }

        public string Data { get; set; }

        public Guid? SecurityGroup { get; set; }

        public int AttachmentCount { get; set; }

        public int AttachmentPrivateCount { get; set; }

        public int TodoOpenCount { get; set; }

        public int HandbookCount { get; set; }

        public ISecurityProvider SecurityProvider { get; set; }

        public Connection Connection { get; set; }

        public void DecryptData(BaseConnectionDataSource dataSource, bool logError)
        {
            try
            {
                Data = (SecurityProvider ?? (ISecurityProvider)SecurityProviderManager.Provider).Decrypt(dataSource, ConnectionID, Value);
            }
            catch (Exception e)
            {
                Data = null;
                if (logError)
                {
                    LogManager.LogError(e);
                }
            }
        }

        public void DeserializeData(bool logError = false)
        {
            try
            {
                Connection = SerializationManager.LoadObjectFromString<Connection>(Data, false);
                if (Connection != null && SecurityGroup.HasValue)
                {
                    Connection.SecurityGroup = SecurityGroup.Value.ToString();
                }
            }
            catch (Exception e)
            {
                Connection = null;
                if (logError)
                {
                    LogManager.LogError(e);
                }
            }
        }

        public static Connection[] DecryptAndDeserializeData(BaseConnectionDataSource dataSource, List<DatabaseConnectionInformation> list)
        {
            foreach (var information in list)
            {
                information.DecryptData(dataSource, true);
                if (!string.IsNullOrEmpty(information.Data))
                {
                    information.DeserializeData(true);
                }
            }

            return list.Where(i => i.Connection != null).Select(i => i.Connection).ToArray();
        }

        public object Object { get; set; }

        public void Dispose()
        {
            Value = null;
            Data = null;
        }

        /// <summary>
        /// The entries the rows hold: a row holds one entry, or a list of them (the OpenMCDF v2 offline file keeps all
        /// its entries in one); rows without data or whose data can't be read give none.
        /// </summary>
        public static IEnumerable<Connection> DeserializeData(List<DatabaseConnectionInformation> list)
        {
            var connections = new List<Connection>();
            foreach (var information in list)
            {
                if (string.IsNullOrEmpty(information.Data))
                {
                    continue;
                }

                if (information.Data.Contains("<ArrayOfConnection"))
                {
                    try
                    {
                        connections.AddRange(SerializationManager.LoadObjectFromString<List<Connection>>(information.Data, false) ?? new List<Connection>());
                    }
                    catch (Exception e)
                    {
                        LogManager.LogError(e);
                    }

                    continue;
                }

                information.DeserializeData(true);
                if (information.Connection != null)
                {
                    connections.Add(information.Connection);
                }
            }

            return connections;
        }
    }
}
