using System.Linq;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The groups a shared template is shared into.
    /// </summary>
    public static class DomainShareManager
    {
        public static string[] GetDomainShareConcatenation(string[] domainShare)
        {
            return (domainShare ?? new string[0]).Where(s => !string.IsNullOrEmpty(s)).Distinct().ToArray();
        }
    }
}
