using System;

namespace Daldevel.RemoteDesktopManager.Business.Options
{
    /// <summary>
    /// A user variable kept in the options.
    /// </summary>
    [Serializable]
    public class OptionVariable
    {
    }
}
