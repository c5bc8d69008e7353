using System;

namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// Handles the errors of the application: logs them, shows them or takes the data source offline.
    /// </summary>
    public interface IErrorService : IService
    {
        bool HandleError(Exception exception);
    }
}
