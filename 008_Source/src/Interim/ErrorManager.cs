using System;
using System.Linq;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The member of ErrorManager (RemoteDesktopManager.Android/Services.Android/Utils/ErrorManager.cs) that the database state sub data source calls.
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
    }
}
