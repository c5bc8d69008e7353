using Daldevel.RemoteDesktopManager.Business.Entities;

namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// The answer of the repository choice dialog.
    /// </summary>
    public interface ISelectRepositoryResult
    {
        bool Canceled { get; }

        RepositoryEntity Repository { get; }
    }
}
