using Daldevel.RemoteDesktopManager.Business.Results;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.Connections;
using System.Collections.Generic;
using System;
namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public class StateSubDataSource : SubDataSource
    {
        public StateSubDataSource()
        {
        }

        public StateSubDataSource(BaseConnectionDataSource parent) : base(parent)
        {
        }

        public virtual bool LockEdit(Connection connection)
        {
            return default(bool);
        }

        public virtual bool MarkAsClosed(Guid connectionID)
        {
            return default(bool);
        }

        public virtual bool MarkAsClosedRunnings(Guid connectionID)
        {
            return default(bool);
        }

        public virtual bool ReleaseLockEdit(Guid connectionID)
        {
            return default(bool);
        }

        public virtual bool IsSupportedMarkAsClosedRunnings => false;

        public virtual bool CheckIn(Guid connectionID)
        {
            return default(bool);
        }

        public virtual bool CheckOut(Connection connection, string comment, Nullable<DateTime> expirationDate)
        {
            return default(bool);
        }

        public virtual ConnectionStateInformation[] GetAllConnectionStates()
        {
            return default(ConnectionStateInformation[]);
        }

        public virtual ConnectionStateInformationDetail GetCheckOut(string connectionID)
        {
            return default(ConnectionStateInformationDetail);
        }

        public virtual Results.ConnectionStateInformationDetail GetLockEdit(string connectionID)
        {
            return default(Results.ConnectionStateInformationDetail);
        }
    }
}
