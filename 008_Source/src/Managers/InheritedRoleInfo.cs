namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Whether the user has a right on an entry, and the security group the answer comes from.
    /// </summary>
    public class InheritedRoleInfo
    {
        public SecurityRoleRight Right { get; set; }

        public bool HasAccess { get; set; }

        public string SecurityGroup { get; set; }
    }
}
