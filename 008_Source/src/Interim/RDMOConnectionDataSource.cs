using System;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// The online data source (Services/Android/DataSources/RDMOConnectionDataSource.cs); here, its subscription only.
    /// </summary>
    public abstract class RDMOConnectionDataSource : BaseConnectionDataSource
    {
        public RDMOSubscriptionType SubscriptionType { get; set; }

        public string Server { get; set; }

        public string FileName { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }
    }
}
