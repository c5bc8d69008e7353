using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Reads and writes the domain part of a user name (DOMAIN\user or user@domain).
    /// </summary>
    public static class DomainManager
    {
        public static string GetDomain(string userName)
        {
            if (string.IsNullOrEmpty(userName))
            {
                return string.Empty;
            }

            var slash = userName.IndexOf('\\');
            if (slash > 0)
            {
                return userName.Substring(0, slash);
            }

            var at = userName.IndexOf('@');
            return at > 0 ? userName.Substring(at + 1) : string.Empty;
        }

        public static string ReplaceDomain(string userName, string domain, ConnectionUserNameFormat format)
        {
            if (string.IsNullOrEmpty(userName) || string.IsNullOrEmpty(domain) || format == ConnectionUserNameFormat.None)
            {
                return userName;
            }

            var slash = userName.IndexOf('\\');
            if (slash >= 0)
            {
                return domain + "\\" + userName.Substring(slash + 1);
            }

            var at = userName.IndexOf('@');
            if (at >= 0)
            {
                return userName.Substring(0, at) + "@" + domain;
            }

            return domain + "\\" + userName;
        }

        public static bool ContainsDomain(string userName)
        {
            return !string.IsNullOrEmpty(GetDomain(userName));
        }

        public static string TrimDomain(string userName)
        {
            if (string.IsNullOrEmpty(userName))
            {
                return userName;
            }

            var slash = userName.IndexOf('\\');
            if (slash > 0)
            {
                return userName.Substring(slash + 1);
            }

            var at = userName.IndexOf('@');
            return at > 0 ? userName.Substring(0, at) : userName;
        }

        public static string GetUserFullName(string domain, string userName)
        {
            if (string.IsNullOrEmpty(domain) || ContainsDomain(userName))
            {
                return userName;
            }

            return domain + "\\" + userName;
        }

        /// <summary>
        /// The user name with the domain put in front when it has none.
        /// </summary>
        public static string EnsureDomain(string userName, string domain)
        {
            return GetUserFullName(domain, userName);
        }

        /// <summary>
        /// Splits DOMAIN\user or user@domain into its two parts; false when the name has no domain.
        /// </summary>
        public static bool SplitDomainAndUserName(string fullUserName, out string userName, out string domain)
        {
            domain = GetDomain(fullUserName);
            userName = TrimDomain(fullUserName);
            return !string.IsNullOrEmpty(domain);
        }
    }
}
