using System;
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    /// <summary>What a log-in to the team server gave: the outcome, the user, the session and the server.</summary>
    public class RDMSLoginInfo
    {
        public RDMSLoginInfo()
        {
        }

        public RDMSLoginInfo(ServerLoginResult result)
        {
            Result = result;
        }

        public string ErrorMessage { get; set; }

        public List<string> ProfilerLogs { get; set; }

        public ServerLoginResult Result { get; set; }

        public DateTime? ServerExpiration { get; set; }

        public WebServerInfo ServerInfo { get; set; }

        public string ServerVersion { get; set; }

        public string SessionKey { get; set; }

        public TwoFactorEntity TwoFactorEntity { get; set; }

        public UserEntity User { get; set; }
    }
}
