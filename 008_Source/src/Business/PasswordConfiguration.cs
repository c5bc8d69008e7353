using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A password generator template.
    /// </summary>
    [Serializable]
    public class PasswordConfiguration
    {
    }
}
