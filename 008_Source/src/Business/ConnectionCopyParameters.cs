using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// How an entry is copied.
    /// </summary>
    [Serializable]
    public class ConnectionCopyParameters
    {
        public bool ResetGroupName { get; set; }
    }
}
