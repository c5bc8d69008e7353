using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class JumpConnection
    {
        public Guid ConnectionID { get; set; }

        public JumpType JumpType { get; set; }
    }
}
