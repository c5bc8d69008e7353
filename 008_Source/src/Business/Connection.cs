using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class Connection
    {
        public Guid ID { get; set; }

        public string Name { get; set; }

        public ConnectionType ConnectionType { get; set; }

        public CredentialsConnection Credentials { get; set; } = new CredentialsConnection();

        public GroupDetailsConnection GroupDetails { get; set; } = new GroupDetailsConnection();

        public string Host { get; set; }

        public string Group { get; set; }

        public static ConnectionConstructorType ConnectionConstructorType { get; set; }
    }
}
