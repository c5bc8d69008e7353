using System;
using System.Linq;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class MetaInformationConnection
    {
        public string Domain { get; set; }

        public string GroupName { get; set; }

        public DateTime? Expiration { get; set; }

        public bool IsExpired => Expiration.HasValue && Expiration.Value < DateTime.UtcNow;

        public PasswordHistoryItem[] PasswordHistory { get; set; } = new PasswordHistoryItem[0];

        public void SavePasswordHistory(string password, bool isInitialPassword = false)
        {
            if (string.IsNullOrEmpty(password))
            {
                return;
            }

            var last = PasswordHistory.LastOrDefault();
            if (last != null && last.Password == password)
            {
                return;
            }

            var item = new PasswordHistoryItem { Password = password, ModifiedDateTime = isInitialPassword ? DateTime.MinValue : DateTime.UtcNow };
            PasswordHistory = PasswordHistory.Concat(new[] { item }).ToArray();
        }

        public ContactConnectionType ContactType { get; set; }

        public string ConnectionSubType { get; set; }

        public bool IsJumpHost { get; set; }

        public bool JumpForceNewSession { get; set; }

        public DefaultBoolean AllowMultipleConnections { get; set; }

        public string MAC { get; set; }
    }
}
