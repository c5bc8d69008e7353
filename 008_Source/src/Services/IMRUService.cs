using System;

namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// The most recently used entries.
    /// </summary>
    public interface IMRUService : IService
    {
        void AddMRU(Guid connectionID);
    }
}
