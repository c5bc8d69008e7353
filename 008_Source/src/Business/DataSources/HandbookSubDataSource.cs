using Daldevel.RemoteDesktopManager.Business.Results;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.Connections;
using System.Collections.Generic;
using System;
namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public class HandbookSubDataSource : SubDataSource
    {
        public HandbookSubDataSource()
        {
        }

        public HandbookSubDataSource(BaseConnectionDataSource parent) : base(parent)
        {
        }

        public virtual void CreateHandbookPage(ConnectionHandbookPage handbook)
        {
        }

        public virtual void UpdateHandbookPage(ConnectionHandbookPage handbookPage)
        {
        }

        public virtual void DeleteHandbookPage(ConnectionHandbookPage handbook)
        {
        }

        public virtual void DeleteHandbookPageHistory(ConnectionHandbookPageHistory handbookPageHistory)
        {
        }

        public virtual ConnectionHandbookPage[] GetHandbookPages(Connection connection)
        {
            return default(ConnectionHandbookPage[]);
        }

        public virtual ConnectionHandbookPageHistory[] GetHandbookPagesHistory(Connection connection)
        {
            return default(ConnectionHandbookPageHistory[]);
        }
    }
}
