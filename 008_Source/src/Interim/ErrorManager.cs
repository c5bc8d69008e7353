using System;
using System.Linq;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The members of ErrorManager (RemoteDesktopManager.Android/Services.Android/Utils/ErrorManager.cs) that the database state sub data source and the Dropbox data source call.
    /// </summary>
    public static class ErrorManager
    {
        public static bool IsSQLException(System.Exception exception, params Int32[] errorCodes)
        {
            if (exception == null)
            {
                return false;
            }

            var sqlException = exception as System.Data.SqlClient.SqlException;
            if (sqlException != null)
            {
                if (ArrayUtils.IsNullOrEmpty(errorCodes))
                {
                    return true;
                }
            }

            if (sqlException != null && errorCodes != null)
            {
                if (errorCodes.Any(c => sqlException.Number == c))
                    return true;
            }

            return IsSQLException(exception.InnerException, errorCodes);
        }

        public static bool IsException<T>(System.Exception exception, params string[] messages) where T : System.Exception
        {
            if (exception == null)
            {
                return false;
            }

            var typedException = exception as T;
            if (typedException != null)
            {
                if (ArrayUtils.IsNullOrEmpty(messages))
                {
                    return true;
                }
            }

            if (typedException != null && messages != null)
            {
                if (messages.Any(c => !string.IsNullOrEmpty(c) && typedException.Message.Contains(c)))
                {
                    return true;
                }
            }

            return IsException<T>(exception.InnerException, messages);
        }
    }
}
