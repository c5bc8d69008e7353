using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// One notification for the user: its kind, what it says and the entry it is about (none for the application's own).
    /// </summary>
    public class NotificationInfo
    {
        public NotificationInfo(string descriptorID, string message, Connection connection = null)
        {
            DescriptorID = descriptorID;
            Message = message;
            if (connection != null)
            {
                ConnectionID = connection.ID;
                SourceDestination = ConnectionDataSourceDestination.ConfiguredDataSource;
            }
        }

        public Guid ConnectionID { get; }

        public string DescriptorID { get; }

        public string Message { get; }

        public ConnectionDataSourceDestination SourceDestination { get; }
    }
}
