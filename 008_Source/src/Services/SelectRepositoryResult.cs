using Daldevel.RemoteDesktopManager.Business.Entities;

namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// The answer to the repository picker: the repository chosen, or canceled.
    /// </summary>
    public class SelectRepositoryResult
    {
        public bool Canceled { get; set; }

        public RepositoryEntity Repository { get; set; }
    }
}
