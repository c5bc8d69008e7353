using System;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    /// <summary>
    /// The answer of the online service to a sign-in: the result, the session, the signed-in user and the account's subscriptions.
    /// </summary>
    public class RDMOLoginInfo
    {
        public RDMOLoginResult Result { get; set; }

        public string SessionID { get; set; }

        public RDMOUserInfo UserInfo { get; set; }

        public DateTime? CustomInstallerSubcriptionExpiration { get; set; }

        public DateTime? OnlineBackupSubscriptionExpiration { get; set; }

        public RDMOOnlineBackupSubscriptionPlan OnlineBackupSubscriptionPlan { get; set; }
    }
}
