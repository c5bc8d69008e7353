using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The root entry of a data source is wrong (e.g. stored twice).
    /// </summary>
    public class RootException : Exception
    {
        public RootException(string message) : base(message)
        {
        }
    }
}
