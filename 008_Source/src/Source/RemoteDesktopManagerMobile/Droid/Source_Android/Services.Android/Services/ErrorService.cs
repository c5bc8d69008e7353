/*
 * Routes exceptions to the static ErrorManager and returns its boolean result unchanged, keeping
 * no state of its own.
 */
using System;

namespace Daldevel.RemoteDesktopManager.Services
{
    public class ErrorService : IErrorService
    {
        public ErrorService()
        {
        }

        public string ServiceName { get { return "ErrorService"; } }

        public bool HandleError(Exception exception)
        {
            return RemoteDesktopManager.Managers.ErrorManager.HandleError(exception);
        }
    }
}
