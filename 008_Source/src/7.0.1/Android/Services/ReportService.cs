/*
 * Implements IReportService with no report data. Both lookups return null for any report id, so
 * callers must handle a null CSS string and a null descriptor.
 */
using System;

namespace Daldevel.RemoteDesktopManager.Services
{
    public class ReportService : IReportService
    {
        public string ServiceName
        {
            get
            {
                return "ReportService";
            }
        }

        public string GetOptionReportCSS(Guid reportID)
        {
            return null;
        }

        public Business.ReportDescriptor GetReportDescriptor(Guid reportID)
        {
            return null;
        }
    }
}
