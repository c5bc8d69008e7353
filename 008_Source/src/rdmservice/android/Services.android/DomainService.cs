/*
 * Exposes domain and user-name handling as a registered service by forwarding each call unchanged
 * to the static DomainManager; splitting, trimming, checking and adding a domain all happen there.
 */
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Services
{
    public class DomainService : IDomainService
    {
        public DomainService()
        {

        }

        public string ServiceName
        {
            get { return "DomainService"; }
        }

        public bool ContainsDomain(string username)
        {
            return DomainManager.ContainsDomain(username);
        }

        public string EnsureDomain(string userName, string domain)
        {
            return DomainManager.EnsureDomain(userName, domain);
        }

        public string GetDomain(string userName)
        {
            return DomainManager.GetDomain(userName);
        }

        /// <summary>
        /// Note the parameter order: domain comes first and user name second, unlike EnsureDomain.
        /// </summary>
        public string GetUserFullName(string domain, string username)
        {
            return DomainManager.GetUserFullName(domain, username);
        }

        /// <summary>
        /// The boolean result and both out values are whatever DomainManager.SplitDomainAndUserName
        /// produces; this wrapper only passes them through.
        /// </summary>
        public bool SplitDomainAndUserName(string fullUserName, out string userName, out string domain)
        {
            return DomainManager.SplitDomainAndUserName(fullUserName, out userName, out domain);
        }

        public string TrimDomain(string userName)
        {
            return DomainManager.TrimDomain(userName);
        }
    }
}
