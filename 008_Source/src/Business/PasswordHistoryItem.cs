using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class PasswordHistoryItem
    {
        public string Password { get; set; }

        public DateTime ModifiedDateTime { get; set; }
    }
}
