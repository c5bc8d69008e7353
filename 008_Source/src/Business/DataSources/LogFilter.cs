using System;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// A saved filter of the log view.
    /// </summary>
    [Serializable]
    public class LogFilter
    {
    }
}
