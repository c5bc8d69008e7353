using System;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    /// <summary>
    /// The per-user security settings kept as XML with a user (UserInfo.CustomSecurity).
    /// </summary>
    [Serializable]
    public class CustomSecurity
    {
        public bool IntegratedSecurity { get; set; }
    }
}
