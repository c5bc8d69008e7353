using System;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    /// <summary>
    /// A user's custom security settings kept as XML with the user: whether the login is a Windows one and the custom roles held.
    /// </summary>
    public class UserCustomSecurity
    {
        public bool IntegratedSecurity { get; set; }

        public Guid[] CustomRoles { get; set; } = new Guid[0];
    }
}
