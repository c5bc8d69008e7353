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
        public string CustomField1Value { get; set; }

        public string CustomField1Title { get; set; }

        public bool CustomField1Hidden { get; set; }

        public string CustomField2Value { get; set; }

        public string CustomField2Title { get; set; }

        public bool CustomField2Hidden { get; set; }

        public string CustomField3Value { get; set; }

        public string CustomField3Title { get; set; }

        public bool CustomField3Hidden { get; set; }

        public string CustomField4Value { get; set; }

        public string CustomField4Title { get; set; }

        public bool CustomField4Hidden { get; set; }

        public string CustomField5Value { get; set; }

        public string CustomField5Title { get; set; }

        public bool CustomField5Hidden { get; set; }

        public string SerialNumber { get; set; }

        public string ServiceTag { get; set; }

        public string Site { get; set; }

        public string SupportServiceLevel { get; set; }

        public string Architecture { get; set; }

        public string Cpu { get; set; }

        public string Memory { get; set; }

        public string Monitors { get; set; }

        public string AssetTag { get; set; }

        public string VirtualMachineName { get; set; }

        public string ServerRemoteManagementUrl { get; set; }

        public bool IsHyperVServer { get; set; }

        public bool IsTerminalServer { get; set; }

        public bool IsVMwareServer { get; set; }

        public bool IsXenServer { get; set; }

        public bool IsVirtualMachine { get; set; }

        public string Keywords { get; set; }

        public DateTime? WarrantyExpirationDate { get; set; }
    }
}
