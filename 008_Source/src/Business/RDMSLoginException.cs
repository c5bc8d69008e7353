using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>An error of the log-in to a team server.</summary>
    public class RDMSLoginException : Exception
    {
        public RDMSLoginException()
        {
        }

        public RDMSLoginException(string message)
            : base(message)
        {
        }
    }
}
