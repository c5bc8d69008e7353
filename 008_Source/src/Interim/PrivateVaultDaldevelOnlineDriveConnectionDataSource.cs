using System;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;

namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// The private vault kept on the online drive (SessionZeroMobile/Services.Android/PrivateVault/PrivateVaultDaldevelOnlineDriveConnectionDataSource.cs);
    /// here, the settings the data-source service gives it. The online drive itself is not in the build, so its entries cannot be read or written.
    /// </summary>
    public class PrivateVaultDaldevelOnlineDriveConnectionDataSource : DaldevelOnlineDriveConnectionDataSource
    {
        public override string TypeName => "PrivateVaultDaldevelOnlineDrive";

        public string FileName { get; set; }

        public string MasterKeyPassword { get; set; }

        public bool PromptForMasterKeyPassword { get; set; }

        public bool PrivateVaultMode { get; set; }

        public bool UseDefaultDaldevelOnlineCredentials { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }

        public override Connection[] GetConnections()
        {
            throw new NotSupportedException(TypeName);
        }

        public override bool? SaveConnection(Connection connection)
        {
            throw new NotSupportedException(TypeName);
        }

        public override bool DeleteConnection(Connection connection)
        {
            throw new NotSupportedException(TypeName);
        }
    }
}
