using System;

namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IReportService : IService
    {
        string GetOptionReportCSS(Guid reportID);

        Business.ReportDescriptor GetReportDescriptor(Guid reportID);
    }
}
