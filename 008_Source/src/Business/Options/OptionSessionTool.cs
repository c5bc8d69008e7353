using System;

namespace Daldevel.RemoteDesktopManager.Business.Options
{
    /// <summary>
    /// A session tool kept in the options.
    /// </summary>
    [Serializable]
    public class OptionSessionTool
    {
        public string ID { get; set; }
    }
}
