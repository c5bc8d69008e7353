using Daldevel.RemoteDesktopManager.Business.Entities;
using System;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public class LogSubDataSource : SubDataSource
    {
        public LogSubDataSource(BaseConnectionDataSource parent) : base(parent)
        {
        }

        public virtual ConnectionLogEntity[] GetOpenedConnectionInfo(Guid connectionID)
        {
            return new ConnectionLogEntity[0];
        }

        public virtual bool IsVersionHistorySupported => false;

        public LogSubDataSource()
        {
        }
    }
}
