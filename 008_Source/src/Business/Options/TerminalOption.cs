using System;

namespace Daldevel.RemoteDesktopManager.Business.Options
{
    /// <summary>
    /// The terminal settings of the options.
    /// </summary>
    [Serializable]
    public class TerminalOption
    {
        public bool IsEmpty()
        {
            return true;
        }
    }
}
